/*
 * One icon in the character book list. Init passes a CharactersAttributeData to SetIcon, which
 * draws the element background, portrait and stars. It also checks the local player's CharBook: a
 * true value shows the max-level medal, and a character missing from the book is masked. Start
 * sets the level label to the maximum level once and wires the click, which hands the stored data
 * to CollectionHandle.
 */
using UnityEngine;
using Zenlebex.Sqs.Common.AttributeDatas;

/// <summary>
/// CollectionObjectHandle.cs
/// </summary>
/// <remarks>
/// NGUI 図鑑面板的一个图标对象
/// </remarks>
public class CollectionObjectHandle : UILoopScrollItem
{
    #region // attribute
    // Component    
    public UISprite ElementBG;
    public GameObject OnClickCollider;
    public UISprite CardIcon;    
    public GameObject Medal;
    public UILabel Level;
    public UIWidget StarAreaWidget;
    /// <summary>
    /// Layout inputs passed unchanged to UIUtil.SetStarNumber.
    /// </summary>
    public Vector3 StarCountIconPosition;
    public UILabel StarCountValue;
    public GameObject Mask;
    public float CenterPositionXOfStars = 12.6f;
    public GameObject[] StarGameObject = new GameObject[5];

    /// <summary>
    /// Kept so a click can pass the shown character on.
    /// </summary>
    private CharactersAttributeData _data;

    /// <summary>
    /// The CharBook value for this character; false when it is absent.
    /// </summary>
    private bool _isMaxLevel;
    /// <summary>
    /// The star count last laid out. It starts at 0, so a first count of 0 skips layout.
    /// </summary>
    private int _stats;
	#endregion // attribute


    #region // MonoBehaviour

    public override void Init(object data)
    {
        this.GameObject.SetActive(true);
        if (data is CharactersAttributeData)
        {
            SetIcon((CharactersAttributeData)data);
        }

    }

    void Awake()
    {
    }

    void Start()
    {
        UIEventListener.Get(OnClickCollider).onClick += IconOnClick;   
        Level.text = CharacterLevelAttributeData.MaxLevel.ToString();           
    }

    // Update is called once per frame
    void Update()
    {
    }

    void OnDestroy()
    {
    }
    #endregion // MonoBehaviour

    #region // function

  

    /// <param name="data"></param>
    private void SetIcon(CharactersAttributeData data)
    {
        _data = data;

        SetElementBG(data.Element);
        SetIcon(data.IconAtlas, data.IconSprite);
        SetStarNumber(data.Stars);

        // TryGetValue leaves false for a missing key, so unowned characters show no medal.
        GameNetwork.LocalPlayer.CharBook.TryGetValue(data.UID, out _isMaxLevel);
        Medal.SetActive(_isMaxLevel);

        //查看是否有可使用的角色
        if (GameNetwork.LocalPlayer.CharBook.ContainsKey(data.UID))
        {
            Mask.SetActive(false);
        }
        else
        {
            Mask.SetActive(true);
        }
    }

    /// <param name="elementType"></param>
    private void SetElementBG(int elementType)
    {
        UIManager.Instance.SetCharacterElementBGSprite(ElementBG, elementType);
    }

    /// <param name="atlas"></param>
    /// <param name="spriteName"></param>
    private void SetIcon(string atlas, string spriteName)
    {
        if (atlas != null)
        {
            // Loads the atlas only when the name differs from the current one, so reused icons
            // skip reloading. CardIcon.atlas must already be non-null here.
            if (CardIcon.atlas.name != atlas)
            {

                UIAtlas a = UIManager.Instance.LoadAtlas(atlas);

                // On a failed load the icon is hidden and the old atlas kept.
                if (a == null)
                {
                    Zenlebex.Framework.Logging.CommonLogger.Warn("[IconCardHandle : SetIcon] Can't find atlas data.");
                    CardIcon.gameObject.SetActive(false);
                    return;
                }

                CardIcon.atlas = a;
            }
            CardIcon.spriteName = spriteName;
            CardIcon.gameObject.SetActive(true);
        }
        else
        {
            Zenlebex.Framework.Logging.CommonLogger.Warn("[IconCardHandle : SetIcon] Atlas can't be null.");
            CardIcon.gameObject.SetActive(false);

        }
    }
    /// <param name="number"></param>
    private void SetStarNumber(int number)
    {
        // An unchanged count skips the layout work.
        if(_stats == number)
        {
            return;
        }      

        UIUtil.SetStarNumber(number, StarAreaWidget, StarCountIconPosition, StarCountValue, CenterPositionXOfStars, ref StarGameObject);
        _stats = number;
    }
        
    public void IconOnClick(GameObject go)
    {
        // Sends this icon's character to the book panel's shared instance.
        CollectionHandle.Instance.SetChar(_data);
    }

	#endregion // function
}
