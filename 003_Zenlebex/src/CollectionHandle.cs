using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Zenlebex.Sqs.Common.AttributeDatas;

/// <summary>
/// Character book: every character of the table, marked by whether the player has owned it, with
/// the details of the one clicked.
/// </summary>
public class CollectionHandle : MonoBehaviour
{
    public UILoopScrollView LoopSV;
    public SimpleCharacterCardHandle SelectedCharCard;
    public UILabel SelectedNameLabel;
    public UILabel SelectedCommentLabel;

    private static CollectionHandle _instance;
    public static CollectionHandle Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = UIManager.Instance.GetPanel(UIManager.UIPanelType.Lobby_CharacterBook).GetComponent<CollectionHandle>();
            }
            return _instance;
        }
    }

    /// <summary>
    /// Shows the book at once and again when the server's book arrives.
    /// </summary>
    public void OpenCollectionUI()
    {
        GameNetwork.LocalPlayer.OnCharBookChanged -= RefreshList;
        GameNetwork.LocalPlayer.OnCharBookChanged += RefreshList;
        RefreshList();
        GameNetwork.LocalPlayer.RefreshCharBook();
    }

    public void SetChar(CharactersAttributeData data)
    {
        SelectedCharCard.SetSimpleCharacterCardData(data);
        SelectedNameLabel.text = data.Name;
        SelectedCommentLabel.text = data.Comment;
    }

    void Awake()
    {
        _instance = this;
    }

    void OnDestroy()
    {
        GameNetwork.LocalPlayer.OnCharBookChanged -= RefreshList;
    }

    private void RefreshList()
    {
        List<CharactersAttributeData> list = new List<CharactersAttributeData>(CharactersAttributeData.Data.Values);
        list.Sort((a, b) => a.UID.CompareTo(b.UID));
        LoopSV.SetDatas(new ArrayList(list));
    }
}
