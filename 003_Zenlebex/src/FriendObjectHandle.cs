/*
 * Fills one reusable scroll-list entry from either a friend's data or a recommended player's data,
 * and forwards clicks on its two buttons to shared static callbacks. Init stores the shown
 * player's ID in _friendID. A click passes that ID to whichever delegate the screen has assigned
 * to Function1OnClickCallback or Function2OnClickCallback at the moment of the click.
 */
using System;
using UnityEngine;
using Zenlebex.Framework;
using Zenlebex.Sqs.Common;
using Zenlebex.Sqs.Common.AttributeDatas;

/// <summary>
/// One entry of the friend screen's list with up to two buttons. Their meaning depends on the
/// list shown, so they raise the static callbacks the friend screen subscribes with the entry's
/// friend ID.
/// </summary>
public class FriendObjectHandle : UILoopScrollItem
{
    /// <summary>
    /// These start as empty lambdas, so a click before any screen assigns them calls a no-op
    /// instead of a null delegate.
    /// </summary>
    public static Action<ulong> Function1OnClickCallback = (friendID) => { };
    public static Action<ulong> Function2OnClickCallback = (friendID) => { };

    public SimpleIconCardHandle IconHandle;
    public UILabel NameLabel;
    public UILabel LevelLabel;
    public UILabel PVPRankLabel;
    public UILabel WBRatingLabel;
    public GameObject Function1Button;
    public GameObject Function2Button;

    private ulong _friendID;

    public override void Init(object data)
    {
        // The entry is activated whatever data comes in; for data of neither type, the labels,
        // buttons and _friendID keep whatever an earlier Init left.
        GameObject.SetActive(true);
        if (data is FriendInfoData)
        {
            FriendInfoData friend = (FriendInfoData)data;
            _friendID = friend.FriendID;
            NameLabel.text = friend.Nickname;
            PVPRankLabel.text = friend.PVPRank.ToString();
            WBRatingLabel.text = friend.WBRating.ToString();
            CharactersAttributeData charData;
            // If the character type is missing from the table, the icon and level label keep their
            // earlier values. Otherwise the level is derived from the character's star count and
            // experience.
            if (BaseData<uint, CharactersAttributeData>.Data.TryGetValue(friend.CharData.CharTypeID, out charData))
            {
                IconHandle.SetCharData(charData);
                LevelLabel.text = UICommon.Instance.String_Level + CharacterLevelAttributeData.FindLevel(charData.Stars, friend.CharData.Exp);
            }
            Function1Button.SetActive(true);
            Function2Button.SetActive(true);
        }
        else if (data is RecommendPlayerInfoData)
        {
            // A recommendation offers one button, the invite.
            _friendID = ((RecommendPlayerInfoData)data).MemberID;
            NameLabel.text = ((RecommendPlayerInfoData)data).Nickname;
            Function1Button.SetActive(true);
            Function2Button.SetActive(false);
        }
    }

    void Start()
    {
        UIEventListener.Get(Function1Button).onClick += Function1ButtonOnClick;
        UIEventListener.Get(Function2Button).onClick += Function2ButtonOnClick;
    }

    void OnDestroy()
    {
        UIEventListener.Get(Function1Button).onClick -= Function1ButtonOnClick;
        UIEventListener.Get(Function2Button).onClick -= Function2ButtonOnClick;
    }

    private void Function1ButtonOnClick(GameObject go)
    {
        Function1OnClickCallback(_friendID);
    }

    private void Function2ButtonOnClick(GameObject go)
    {
        Function2OnClickCallback(_friendID);
    }
}
