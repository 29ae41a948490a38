/*
 * Lists characters, equipment or items in a shared loop scroll view and routes clicks on entries
 * by data type and opener mode. OpenCommonBagUI sets the bag type and function mode and clears the
 * highlights. RefreshBagList rebuilds the list from those settings. It runs again when a tab is
 * clicked, when highlights change, and when ItemManager reports an equipment or item refresh.
 * Selling takes two steps: AskSell keeps the entry in _sellingData and opens a confirm window, and
 * SellConfirmCallBack sells it once the player agrees.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Zenlebex.Framework;
using Zenlebex.Sqs.Common;
using Zenlebex.Sqs.Common.AttributeDatas;
using Zenlebex.Sqs.Common.Class;

/// <summary>
/// The shared bag: the player's characters, equipment or items. What a click does depends on the
/// opener: a character goes to the opener's callback (or to the character info), an equipment goes
/// to the equip preview in equip mode, and otherwise equipment and items are offered for sale.
/// </summary>
public class CommonBagHandle : MonoBehaviour
{
    /// <summary>
    /// Chooses the list source. CharacterBag is also what the default branch of RefreshBagList
    /// uses.
    /// </summary>
    public enum BagType
    {
        CharacterBag,
        EquipBag,
        ItemBag,
    }

    /// <summary>
    /// Only Equip changes behaviour in this class, both the equipment list and the click route. Bag
    /// and CharEnhance behave alike here.
    /// </summary>
    public enum BagFunctionType
    {
        Bag,
        Equip,
        CharEnhance,
    }

    /// <summary>
    /// Receives the clicked character's ID instead of the character info screen opening.
    /// </summary>
    public delegate void BagCharacterCardOnClickDelegate(ulong charID);

    public UILoopScrollView LoopSV;
    public GameObject CharacterTab;
    public GameObject EquipTab;
    public GameObject ItemTab;

    /// <summary>
    /// When set, a character click goes here and not to CharacterInfoHandle. Null restores the
    /// default. OpenCommonBagUI does not reset it.
    /// </summary>
    public BagCharacterCardOnClickDelegate BagCharacterCardOnClickCallBack;

    private BagType _bagType;
    private BagFunctionType _functionType;
    /// <summary>
    /// IDs drawn as selected. Each entry asks IsHighLighted while it initialises.
    /// </summary>
    private List<ulong> _highLightIDs = new List<ulong>();
    /// <summary>
    /// The entry waiting for sale confirmation. A later AskSell replaces it.
    /// </summary>
    private object _sellingData;

    private static CommonBagHandle _instance;
    public static CommonBagHandle Instance
    {
        get
        {
            if (_instance == null)
            {
                // First access creates the panel hidden; opening shows it.
                GameObject panel = UIManager.Instance.GetPanel(UIManager.UIPanelType.Lobby_CommonBag);
                _instance = panel.GetComponent<CommonBagHandle>();
                panel.SetActive(false);
            }
            return _instance;
        }
    }

    /// <summary>
    /// Keeps the list at its scroll position on the next refresh.
    /// </summary>
    public bool IsScrollViewStay
    {
        get { return LoopSV.IsStayInCurrentView; }
        set { LoopSV.IsStayInCurrentView = value; }
    }

    public void OpenCommonBagUI(BagType bagType, BagFunctionType functionType)
    {
        _bagType = bagType;
        _functionType = functionType;
        // Highlights left by an earlier opener are dropped.
        _highLightIDs.Clear();
        UIManager.Instance.SetPanelVisible(UIManager.UIPanelType.Lobby_CommonBag, true);
        RefreshBagList();
    }

    public void HideCommonBagUI()
    {
        UIManager.Instance.SetPanelVisible(UIManager.UIPanelType.Lobby_CommonBag, false);
    }

    /// <summary>
    /// Marks the given characters and the main character as selected.
    /// </summary>
    public void HighLightCharacterCard(IEnumerable<ulong> charIDs, ulong mainCharID)
    {
        _highLightIDs.Clear();
        _highLightIDs.AddRange(charIDs);
        // The main character is added after the others, so it is marked even when charIDs leaves
        // it out. A duplicate does not change what Contains returns.
        _highLightIDs.Add(mainCharID);
        // Set before the refresh so the list keeps its position. RefreshBagList sets it back to
        // false afterwards.
        IsScrollViewStay = true;
        RefreshBagList();
    }

    public bool IsHighLighted(ulong charID)
    {
        return _highLightIDs.Contains(charID);
    }

    public void RefreshBagList()
    {
        ArrayList list;
        switch (_bagType)
        {
            case BagType.EquipBag:
                // In equip mode the list is built for the character Simple3DCharacterInfoHandle
                // currently holds.
                if (_functionType == BagFunctionType.Equip)
                {
                    list = new ArrayList(ItemSystemManager.GetEquipsWithoutEquiped(Simple3DCharacterInfoHandle.Instance.PlayerCharacter));
                }
                else
                {
                    list = new ArrayList(ItemSystemManager.GetEquipItems());
                }
                break;
            case BagType.ItemBag:
                list = new ArrayList(ItemSystemManager.GetMaterialItems());
                break;
            default:
                list = new ArrayList(GameNetwork.LocalPlayer.PlayerCharacters.Values);
                break;
        }
        LoopSV.SetDatas(list);
        // Keeping the scroll position applies to one refresh only.
        IsScrollViewStay = false;
    }

    /// <summary>
    /// Called by a bag entry with the data it shows.
    /// </summary>
    public void BagObjectOnClick(object data)
    {
        // Branch order matters. The equip-mode EquipItem test comes before the sale branch, so
        // equipment opened in equip mode goes to the preview and is never offered for sale.
        if (data is PlayerCharacter)
        {
            PlayerCharacter character = (PlayerCharacter)data;
            if (BagCharacterCardOnClickCallBack != null)
            {
                BagCharacterCardOnClickCallBack(character.CharacterID);
            }
            else
            {
                CharacterInfoHandle.Instance.SetCharacterInformation(character);
            }
        }
        else if (data is EquipItem && _functionType == BagFunctionType.Equip)
        {
            UIManager.Instance.OpenUI(UIManager.SystemUIType.EquipPreview, false);
            EquipPreviewHandle.Instance.OpenEquipPreviewUI((EquipItem)data);
        }
        else if (data is EquipItem)
        {
            EquipItem equip = (EquipItem)data;
            // Worn equipment is not sold.
            if (equip.OwnerCharID == 0)
            {
                // Name and price come from the equipment table by type ID. For example, an unworn
                // piece whose type is priced 300 is offered for 300.
                EquipAttributeData equipData = BaseData<uint, EquipAttributeData>.Data[equip.EquipTypeID];
                AskSell(data, equipData.Name, equipData.Price);
            }
        }
        else if (data is MaterialStackItem)
        {
            // Material stacks use the item table the same way, by ItemTypeID.
            ItemAttributeData itemData = BaseData<uint, ItemAttributeData>.Data[((MaterialStackItem)data).ItemTypeID];
            AskSell(data, itemData.Name, itemData.Price);
        }
    }

    void Awake()
    {
        _instance = this;
    }

    void Start()
    {
        // The refresh delegates are on ItemManager, so the shared ItemSystemManager instance is
        // cast to it below. Any reported equipment or item change then redraws the bag.
        UIEventListener.Get(CharacterTab).onClick += TabOnClick;
        UIEventListener.Get(EquipTab).onClick += TabOnClick;
        UIEventListener.Get(ItemTab).onClick += TabOnClick;
        ((ItemManager)ItemSystemManager.Instance).EquipRefreshDelegate += RefreshBagList;
        ((ItemManager)ItemSystemManager.Instance).ItemRefreshDelegate += RefreshBagList;
    }

    void OnDestroy()
    {
        UIEventListener.Get(CharacterTab).onClick -= TabOnClick;
        UIEventListener.Get(EquipTab).onClick -= TabOnClick;
        UIEventListener.Get(ItemTab).onClick -= TabOnClick;
        ((ItemManager)ItemSystemManager.Instance).EquipRefreshDelegate -= RefreshBagList;
        ((ItemManager)ItemSystemManager.Instance).ItemRefreshDelegate -= RefreshBagList;
    }

    /// <summary>
    /// The tabs switch the plain bag between characters, equipment and items.
    /// </summary>
    private void TabOnClick(GameObject go)
    {
        // Any object other than the character or equip tab counts as the item tab.
        if (go == CharacterTab)
        {
            _bagType = BagType.CharacterBag;
        }
        else if (go == EquipTab)
        {
            _bagType = BagType.EquipBag;
        }
        else
        {
            _bagType = BagType.ItemBag;
        }
        RefreshBagList();
    }

    private void AskSell(object data, string name, ulong price)
    {
        _sellingData = data;
        // The name fills the content text and the price fills the consume value.
        ConfirmWindowsHandle.ContentFormat content = new ConfirmWindowsHandle.ContentFormat(UIUtil.GetUILocalizeMsg(9974), name, null, null, null, price.ToString(), null);
        ConfirmWindowsHandle.Instance.OpenConfirmWindowsUI(ConfirmWindowsHandle.ConfirmWindowType.ConsumeTipsType, content, SellConfirmCallBack);
    }

    private void SellConfirmCallBack(bool isSell)
    {
        // Cancelling leaves _sellingData in place until the next AskSell replaces it.
        if (!isSell)
        {
            return;
        }
        // Anything that is not an EquipItem is taken to be a MaterialStackItem, the only other
        // type passed to AskSell.
        if (_sellingData is EquipItem)
        {
            EquipItem equip = (EquipItem)_sellingData;
            // Equipment is sold by its table category and its own ID.
            ItemManager.SellEquip(BaseData<uint, EquipAttributeData>.Data[equip.EquipTypeID].Category, equip.EquipID);
        }
        else
        {
            uint itemTypeID = ((MaterialStackItem)_sellingData).ItemTypeID;
            ulong itemID;
            // A stack has no item ID here, so one is looked up by type. If the lookup fails,
            // nothing is sold.
            if (ItemManager.TryGetItemID(itemTypeID, out itemID))
            {
                ItemManager.SellItem(BaseData<uint, ItemAttributeData>.Data[itemTypeID].Category, itemID);
            }
        }
    }
}
