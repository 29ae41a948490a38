/*
 * Opens the equipment screen for one character. OpenEquip stores the character, places and fills
 * the 3D character info panel in final-data mode, and opens the equipment bag. Because _isTrigger
 * is never set here, each later enable with a stored character reopens the screen. Instance only
 * searches the scene and returns null if no EquipHandle exists.
 */
using Zenlebex.Sqs.Common.Class;
using UnityEngine;

public class EquipHandle : MonoBehaviour
{
    private static EquipHandle _instance;
    private bool _isTrigger;

    public static EquipHandle Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType(typeof (EquipHandle)) as EquipHandle;
            }
            return _instance;
        }
    }

    public PlayerCharacter PlayerChar { get; set; }

    void Awake()
    {
        _instance = this;
    }

    void Start()
    {
        
    }

    void OnEnable()
    {
        if (PlayerChar != null&&!_isTrigger)
        {
            OpenEquip(PlayerChar);
        }
    }

    void OnDestroy()
    {
        
    }

    public void OpenEquip(PlayerCharacter player)
    {
        PlayerChar = player;

        GameObject panel3DCharInfo = UIManager.Instance.GetPanel(UIManager.UIPanelType.Lobby_3DCharacterInfo);
        panel3DCharInfo.transform.localPosition = new Vector3(-225.0f, -95.0f, 0.0f);
        Simple3DCharacterInfoHandle.Instance.SetDataType(Simple3DCharacterInfoHandle.DataType.FinalData);
        Simple3DCharacterInfoHandle.Instance.DisplayCharInfo(player);
        CommonBagHandle.Instance.OpenCommonBagUI(CommonBagHandle.BagType.EquipBag, CommonBagHandle.BagFunctionType.Equip);
    }

}
