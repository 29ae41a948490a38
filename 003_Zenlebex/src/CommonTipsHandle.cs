/*
 * Shows one shared tooltip panel. A caller gets the component through Instance, which asks
 * UIManager to create the panel if none is in the scene. The caller then calls an InitTip overload
 * that fills a title and up to four top lines, plus four bottom lines for suits, and makes the
 * panel visible. The SetInfoToTopLabel overloads cut the text into lines and set
 * _skillSpriteHeight from the line count, so the sprite resize that follows must come after them.
 * Any left mouse press hides the panel, and disabling it runs DeInit, which empties and hides the
 * labels and both groups for the next tip.
 */
using UnityEngine;
using Zenlebex.Sqs.Common.AttributeDatas;
using Zenlebex.Framework;

public class CommonTipsHandle : MonoBehaviour
{
    /// <summary>
    /// Background sprite resized for each tip: 640 wide with a line-dependent height for
    /// single-text tips, and a fixed 480 by 360 for suit tips.
    /// </summary>
    public UISprite TipSprite;
    public UILabel TopTitle;
    public UILabel TopTipInfoLabel1;
    public UILabel TopTipInfoLabel2;
    public UILabel TopTipInfoLabel3;
    public UILabel TopTipInfoLabel4;
    public UILabel BottomTitle;
    public UILabel BottomTipInfoLabel1;
    public UILabel BottomTipInfoLabel2;
    public UILabel BottomTipInfoLabel3;
    public UILabel BottomTipInfoLabel4;
    public GameObject TopGroup;
    public GameObject BottomGroup;

    /// <summary>
    /// Selects which attribute table InitTip reads and which field supplies the text.
    /// </summary>
    public enum CommonTipTypes
    {
        Skill,
        Item,
        Equip,
        Suit,
        SimpleItem
    }

    public enum TipInfoType
    {
        Top,
        Bottom
    }

    /// <summary>
    /// Cached instance, set either by Awake or by the scene search in Instance.
    /// </summary>
    private static CommonTipsHandle _instance;

    private Color32 _skillInfoColor = new Color32(167, 89, 26, 255);
    private Color32 _equipInfoColor = new Color32(210, 118, 0, 255);
    private Color32 _equipFunctionColor = new Color32(51, 150, 51, 255);
    /// <summary>
    /// Width and height applied to TipSprite for every tip except suits. The height starts at 180,
    /// but each SetInfoToTopLabel call overwrites it with 60 plus 30 per line, capped at 180. It
    /// therefore keeps the value from the last tip shown.
    /// </summary>
    private int _skillSpriteWidth = 640;
    private int _skillSpriteHeight = 180;
    private Vector2 _equipSpriteSize = new Vector2(480, 360);
    
    public static CommonTipsHandle Instance
    {
        get
        {
            // Searches the scene first. Only when nothing is found is the Common_Tips panel
            // created and searched for again.
            if (_instance == null)
            {
                _instance = FindObjectOfType(typeof (CommonTipsHandle)) as CommonTipsHandle;
            }
            if (_instance == null)
            {
                UIManager.Instance.CreatePanel(UIManager.UIPanelType.Common_Tips);
                _instance = FindObjectOfType(typeof (CommonTipsHandle)) as CommonTipsHandle;
            }
            return _instance;
        }
    }

    /// <summary>
    /// id is the key into the table chosen by type. For Suit it is an equipment id whose SuitID
    /// selects the suit. Item and SimpleItem read the same item record but show Comment and
    /// StuffTip respectively.
    /// </summary>
    public void InitTip(CommonTipsHandle.CommonTipTypes type, int id)
    {
        if (type == CommonTipTypes.Skill)
        {
            SkillAttributeData attribute = BaseData<int, SkillAttributeData>.Data[id];
            TopTitle.text = attribute.Name;
            // Must run before SetDimensions below, because it sets _skillSpriteHeight from the
            // number of lines. For example, a comment cut into two lines gives a 640 by 120
            // sprite.
            SetInfoToTopLabel(attribute.Comment);
            TopTipInfoLabel1.color = _skillInfoColor;
            TopTipInfoLabel2.color = _skillInfoColor;
            TopTipInfoLabel3.color = _skillInfoColor;
            TipSprite.SetDimensions(_skillSpriteWidth, _skillSpriteHeight);
            TopGroup.SetActive(true);
        }
        else if (type == CommonTipTypes.Item)
        {
            ItemAttributeData attribute = BaseData<uint, ItemAttributeData>.Data[(uint) id];
            TopTitle.text = attribute.Name;
            SetInfoToTopLabel(attribute.Comment);
            TopTipInfoLabel1.color = _skillInfoColor;
            TopTipInfoLabel2.color = _skillInfoColor;
            TopTipInfoLabel3.color = _skillInfoColor;
            TipSprite.SetDimensions(_skillSpriteWidth, _skillSpriteHeight);
            TopGroup.SetActive(true);
        }
        else if (type == CommonTipTypes.SimpleItem)
        {
            ItemAttributeData attribute = BaseData<uint, ItemAttributeData>.Data[(uint)id];
            TopTitle.text = attribute.Name;
            SetInfoToTopLabel(attribute.StuffTip);
            TopTipInfoLabel1.color = _skillInfoColor;
            TopTipInfoLabel2.color = _skillInfoColor;
            TopTipInfoLabel3.color = _skillInfoColor;
            TipSprite.SetDimensions(_skillSpriteWidth, _skillSpriteHeight);
            TopGroup.SetActive(true);
        }
        else if (type == CommonTipTypes.Equip)
        {
            EquipAttributeData attribute = BaseData<uint, EquipAttributeData>.Data[(uint) id];
            TopTitle.text = attribute.Name;
            SetInfoToTopLabel(attribute.Comment);
            TopTipInfoLabel1.color = _skillInfoColor;
            TopTipInfoLabel2.color = _skillInfoColor;
            TopTipInfoLabel3.color = _skillInfoColor;
            TipSprite.SetDimensions(_skillSpriteWidth, _skillSpriteHeight);
            TopGroup.SetActive(true);
        }
        else if (type == CommonTipTypes.Suit)
        {
            // The id names an equipment piece, and its SuitID is the key into the suit table.
            uint suitID = BaseData<uint, EquipAttributeData>.Data[(uint)id].SuitID;
            SuitAttributeData attribute = BaseData<uint, SuitAttributeData>.Data[suitID];
            TopTitle.text = attribute.Name;
            BottomTitle.text = UIUtil.GetUILocalizeMsg(9983);

            // One name per top label, in Equipments order. Slots past Equipments.Count stay null,
            // so their labels stay hidden. With only four slots, Equipments is expected to hold at
            // most four entries.
            string[] topComments = new string[4];
            for (int i = 0; i < attribute.Equipments.Count; i++)
            {
                topComments[i] = BaseData<uint, EquipAttributeData>.Data[attribute.Equipments[i]].Name;
            }
            // This overload only shows non-empty lines and never hides any. It relies on DeInit
            // having hidden all labels when the panel was last disabled.
            SetInfoToTopLabel(topComments[0], topComments[1], topComments[2], topComments[3]);

            string[] bottomInfos = new string[4];
            // Suit_Buffs keys 2 through 5 map to bottom slots 0 through 3, and each key's value is
            // the id looked up in the buff table. For example, keys 2 and 4 fill slots 0 and 2,
            // leaving slots 1 and 3 null, and SetInfoToBottomLabel hides those two labels.
            for (int i = 2; i < bottomInfos.Length + 2; i++)
            {
                if (attribute.Suit_Buffs.ContainsKey(i))
                {
                    bottomInfos[i - 2] = BaseData<int, BuffsAttributeData>.Data[attribute.Suit_Buffs[i]].Comment;
                }
            }
            SetInfoToBottomLabel(bottomInfos[0], bottomInfos[1], bottomInfos[2], bottomInfos[3]);

            // Suits use the fixed 480 by 360 size and ignore _skillSpriteHeight.
            TipSprite.SetDimensions((int)_equipSpriteSize.x, (int)_equipSpriteSize.y);
            TopTipInfoLabel1.color = _equipInfoColor;
            TopTipInfoLabel2.color = _equipInfoColor;
            TopTipInfoLabel3.color = _equipInfoColor;
            TopTipInfoLabel4.color = _equipInfoColor;
            BottomTipInfoLabel1.color = _equipFunctionColor;
            BottomTipInfoLabel2.color = _equipFunctionColor;
            BottomTipInfoLabel3.color = _equipFunctionColor;
            BottomTipInfoLabel4.color = _equipFunctionColor;
            TopGroup.SetActive(true);
            BottomGroup.SetActive(true);
        }
        UIManager.Instance.SetPanelVisible(UIManager.UIPanelType.Common_Tips, true);
    }

    /// <summary>
    /// Shows caller-supplied text the same way as the non-suit InitTip branches, without any table
    /// lookup.
    /// </summary>
    public void InitTip(string title, string content)
    {
        TopTitle.text = title;
        SetInfoToTopLabel(content);
        TopTipInfoLabel1.color = _skillInfoColor;
        TopTipInfoLabel2.color = _skillInfoColor;
        TopTipInfoLabel3.color = _skillInfoColor;
        TipSprite.SetDimensions(_skillSpriteWidth, _skillSpriteHeight);
        TopGroup.SetActive(true);
        UIManager.Instance.SetPanelVisible(UIManager.UIPanelType.Common_Tips, true);
    }

    /// <summary>
    /// Same as InitTip(string, string), except content is cut only at newline characters, so each
    /// line of content becomes one label, up to four.
    /// </summary>
    public void InitBounsTip(string title, string content)
    {
        TopTitle.text = title;
        SetInfoToTopLabel(content,"\n".ToCharArray());
        TopTipInfoLabel1.color = _skillInfoColor;
        TopTipInfoLabel2.color = _skillInfoColor;
        TopTipInfoLabel3.color = _skillInfoColor;
        TipSprite.SetDimensions(_skillSpriteWidth, _skillSpriteHeight);
        TopGroup.SetActive(true);
        UIManager.Instance.SetPanelVisible(UIManager.UIPanelType.Common_Tips, true);
    }

    private void Awake()
    {
        // Claims the singleton slot and starts from a blank, hidden layout.
        _instance = this;
        DeInit();
    }

    private void Update()
    {
        // Any left mouse press, wherever it lands, asks UIManager to hide the panel.
        if (Input.GetMouseButtonDown(0))
        {
            UIManager.Instance.SetPanelVisible(UIManager.UIPanelType.Common_Tips, false);
        }
    }

    /// <summary>
    /// Empties the titles and top lines and deactivates every label and both groups. Bottom line
    /// texts keep their values, but their objects are hidden.
    /// </summary>
    private void DeInit()
    {
        TopTitle.text = string.Empty;
        TopTipInfoLabel1.text = string.Empty;
        TopTipInfoLabel2.text = string.Empty;
        TopTipInfoLabel3.text = string.Empty;
        TopTipInfoLabel4.text = string.Empty;
        TopTipInfoLabel1.gameObject.SetActive(false);
        TopTipInfoLabel2.gameObject.SetActive(false);
        TopTipInfoLabel3.gameObject.SetActive(false);
        TopTipInfoLabel4.gameObject.SetActive(false);

        BottomTitle.text = string.Empty;
        BottomTipInfoLabel1.gameObject.SetActive(false);
        BottomTipInfoLabel2.gameObject.SetActive(false);
        BottomTipInfoLabel3.gameObject.SetActive(false);
        BottomTipInfoLabel4.gameObject.SetActive(false);

        TopGroup.SetActive(false);
        BottomGroup.SetActive(false);
    }

    private void SetInfoToTopLabel(string str1,string str2,string str3,string str4)
    {
        if (!string.IsNullOrEmpty(str1))
        {
            TopTipInfoLabel1.text = str1;
            TopTipInfoLabel1.gameObject.SetActive(true);
        }
        if (!string.IsNullOrEmpty(str2))
        {
            TopTipInfoLabel2.text = str2;
            TopTipInfoLabel2.gameObject.SetActive(true);
        }
        if (!string.IsNullOrEmpty(str3))
        {
            TopTipInfoLabel3.text = str3;
            TopTipInfoLabel3.gameObject.SetActive(true);
        }
        if (!string.IsNullOrEmpty(str4))
        {
            TopTipInfoLabel4.text = str4;
            TopTipInfoLabel4.gameObject.SetActive(true);
        }        
    }

    /// <summary>
    /// Cuts comment at any of the characters in cutArray. Unlike the single-argument overload, it
    /// never blanks or hides a slot that comes out empty.
    /// </summary>
    private void SetInfoToTopLabel(string comment, char[] cutArray)
    {
        string str1 = string.Empty;
        string str2 = string.Empty;
        string str3 = string.Empty;
        string str4 = string.Empty;
        int cutLength = comment.Length;
        int cutValue;
        cutValue = (ConfigManager.LocalizeVersion == LocalizeVersionType.Chinese_Simple) ? 12 : 24;

        string[] resultInfo = UIUtil.CutString(comment, cutArray);
        // One to four pieces fill that many lines, with a height of 90, 120, 150 or 180. With more
        // pieces, only four lines show and "..." is appended to the fourth. For example, six
        // pieces show pieces 1 to 3 plus piece 4 with the ellipsis, and pieces 5 and 6 are dropped
        // at height 180.
        switch (resultInfo.Length)
        {
            case 1:
                str1 = resultInfo[0];
                _skillSpriteHeight = 90;
                break;
            case 2:
                str1 = resultInfo[0];
                str2 = resultInfo[1];
                _skillSpriteHeight = 120;
                break;
            case 3:
                str1 = resultInfo[0];
                str2 = resultInfo[1];
                str3 = resultInfo[2];
                _skillSpriteHeight = 150;
                break;
            case 4:
                str1 = resultInfo[0];
                str2 = resultInfo[1];
                str3 = resultInfo[2];
                str4 = resultInfo[3];
                _skillSpriteHeight = 180;
                break;
            default:
                str1 = resultInfo[0];
                str2 = resultInfo[1];
                str3 = resultInfo[2];
                str4 = resultInfo[3] + "...";
                _skillSpriteHeight = 180;
                break;
        }

        if (!string.IsNullOrEmpty(str1))
        {
            TopTipInfoLabel1.text = str1;
            TopTipInfoLabel1.gameObject.SetActive(true);
        }
        if (!string.IsNullOrEmpty(str2))
        {
            TopTipInfoLabel2.text = str2;
            TopTipInfoLabel2.gameObject.SetActive(true);
        }
        if (!string.IsNullOrEmpty(str3))
        {
            TopTipInfoLabel3.text = str3;
            TopTipInfoLabel3.gameObject.SetActive(true);
        }
        if (!string.IsNullOrEmpty(str4))
        {
            TopTipInfoLabel4.text = str4;
            TopTipInfoLabel4.gameObject.SetActive(true);
        }
 
    }

    /// <summary>
    /// Cuts comment with UIUtil.CutString, passing a length of 12 for simplified Chinese and 24 for
    /// other localize versions, with a space as separator. The pieces are then laid out with the
    /// same line counts and heights as the two-argument overload.
    /// </summary>
    private void SetInfoToTopLabel(string comment)
    {
        string str1 = string.Empty;
        string str2 = string.Empty;
        string str3 = string.Empty;
        string str4 = string.Empty;
        int cutLength = comment.Length;
        int cutValue;
        cutValue = (ConfigManager.LocalizeVersion == LocalizeVersionType.Chinese_Simple) ? 12 : 24;

        string[] resultInfo = UIUtil.CutString(comment, cutValue," ".ToCharArray());
        switch (resultInfo.Length)
        {
            case 1:
                str1 = resultInfo[0];
                _skillSpriteHeight = 90;
                break;
            case 2:
                str1 = resultInfo[0];
                str2 = resultInfo[1];
                _skillSpriteHeight = 120;
                break;
            case 3:
                str1 = resultInfo[0];
                str2 = resultInfo[1];
                str3 = resultInfo[2];
                _skillSpriteHeight = 150;
                break;
            case 4:
                str1 = resultInfo[0];
                str2 = resultInfo[1];
                str3 = resultInfo[2];
                str4 = resultInfo[3];
                _skillSpriteHeight = 180;
                break;
            default:
                str1 = resultInfo[0];
                str2 = resultInfo[1];
                str3 = resultInfo[2];
                str4 = resultInfo[3] + "...";
                _skillSpriteHeight = 180;
                break;
        }

        // Here an empty slot is reset to a single space and hidden, so a shorter tip clears lines
        // left over from a longer one.
        if (!string.IsNullOrEmpty(str1))
        {
            TopTipInfoLabel1.text = str1;
            TopTipInfoLabel1.gameObject.SetActive(true);
        }
        else
        {
            TopTipInfoLabel1.text = " ";
            TopTipInfoLabel1.gameObject.SetActive(false);
        }
        if (!string.IsNullOrEmpty(str2))
        {
            TopTipInfoLabel2.text = str2;
            TopTipInfoLabel2.gameObject.SetActive(true);
        }
        else
        {
            TopTipInfoLabel2.text = " ";
            TopTipInfoLabel2.gameObject.SetActive(false);
        }
        if (!string.IsNullOrEmpty(str3))
        {
            TopTipInfoLabel3.text = str3;
            TopTipInfoLabel3.gameObject.SetActive(true);
        }
        else
        {
            TopTipInfoLabel3.text = " ";
            TopTipInfoLabel3.gameObject.SetActive(false);
        }
        if (!string.IsNullOrEmpty(str4))
        {
            TopTipInfoLabel4.text = str4;
            TopTipInfoLabel4.gameObject.SetActive(true);
        }
        else
        {
            TopTipInfoLabel4.text = " ";
            TopTipInfoLabel4.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Uses the same show-or-blank-and-hide rule as the single-argument top overload, applied to
    /// the four suit bonus lines.
    /// </summary>
    private void SetInfoToBottomLabel(string label1, string label2, string label3, string label4)
    {
        if (!string.IsNullOrEmpty(label1))
        {
            BottomTipInfoLabel1.text = label1;
            BottomTipInfoLabel1.gameObject.SetActive(true);
        }
        else
        {
            BottomTipInfoLabel1.text = " ";
            BottomTipInfoLabel1.gameObject.SetActive(false);
        }
        if (!string.IsNullOrEmpty(label2))
        {
            BottomTipInfoLabel2.text = label2;
            BottomTipInfoLabel2.gameObject.SetActive(true);
        }
        else
        {
            BottomTipInfoLabel2.text = " ";
            BottomTipInfoLabel2.gameObject.SetActive(false);
        }
        if (!string.IsNullOrEmpty(label3))
        {
            BottomTipInfoLabel3.text = label3;
            BottomTipInfoLabel3.gameObject.SetActive(true);
        }
        else
        {
            BottomTipInfoLabel3.text = " ";
            BottomTipInfoLabel3.gameObject.SetActive(false);
        }
        if (!string.IsNullOrEmpty(label4))
        {
            BottomTipInfoLabel4.text = label4;
            BottomTipInfoLabel4.gameObject.SetActive(true);
        }
        else
        {
            BottomTipInfoLabel4.text = " ";
            BottomTipInfoLabel4.gameObject.SetActive(false);
        }
    }

    void OnDisable()
    {
        // Resets the layout whenever the panel is disabled, so the next InitTip starts from hidden
        // labels.
        this.DeInit();
    }
}
