/*
 * Runs character composition: GetMaterialList filters the local player's characters that may serve
 * as material for a given star level, and Compose sends a request for two character IDs. A single
 * lazily created instance holds a one-shot result callback and receives the server's reply.
 * Compose arms a network timeout alongside the request; the reply handler and the timeout each
 * report a result and clear the callback.
 */
using System.Collections.Generic;
using Zenlebex.Framework.Logging;
using Zenlebex.Framework;
using Zenlebex.Sqs.Common;
using Zenlebex.Sqs.Common.Class;
using Zenlebex.Sqs.Common.AttributeDatas;

/// <summary>
/// 角色合成
/// </summary>
public class ComposeManager
{
    /// <summary>
    /// Receives success and the new character's type ID; a timeout gives false and 0.
    /// </summary>
    public delegate void ResutltDelegate(bool isSuccess, uint newCharID);

    /// <summary>
    /// Holds one pending request's callback; a later Compose call with a callback replaces it.
    /// </summary>
    private ResutltDelegate _resultCallback;

    #region Singleton
    static ComposeManager _instance;

    /// <summary>
    /// Subscribing here ties the reply handler to the single instance; constructing a second one
    /// throws.
    /// </summary>
    public ComposeManager()
    {
        if (_instance != null)
            throw new System.Exception("PvEManager is singleton. Do not create it directly.");

        Server.Agent.OnResCharCompose += this.OnResComposeResult;
    }

    /// <summary>
    /// Private and lazy, so the reply subscription exists only once Compose has been called.
    /// </summary>
    static ComposeManager Instance
    {
        get
        {
            if (_instance == null)
                _instance = new ComposeManager();

            return _instance;
        }
    }
    #endregion

    /// <summary>
    /// 取得我的角色可做為材料的角色
    /// </summary>
    /// <returns></returns>
    public static List<PlayerCharacter> GetMaterialList(int inputStar, ulong inputID)
    {
        List<int> startCondiction;
        List<PlayerCharacter> charList = new List<PlayerCharacter>();

        // An unknown star level or missing parameter entry 6 logs a warning and yields an empty
        // list.
        if (ComposeAttributeData.GetStarCondiction(inputStar, out startCondiction))
        {
            ParameterAttributeData param;
            if (ParameterAttributeData.TryGetParameterAttribute(6u, out param))
            {
                int charCount = GameNetwork.LocalPlayer.CharBag.Length;
                // Fewer than two characters in the bag yields an empty list.
                if (charCount >= 2)
                {
                    var charList1 = CharacterSystemManager.GetPlayerCharacters(Server.Agent.MemberID);
                    var charList2 = charList1.GetEnumerator();
                    // A character qualifies only with level at least Parameter1, enhance level at
                    // least Parameter2, a star count in the allowed list, no troop membership, and
                    // an ID different from the input character.
                    while (charList2.MoveNext())
                    {
                        //等級是否合乎條件
                        if (charList2.Current.Value.LV >= param.Parameter1)
                        {
                            //強化等級是否合乎條件
                            if (charList2.Current.Value.EnhanceLevel >= param.Parameter2)
                            {
                                //星級是否合乎條件
                                if (startCondiction.Contains((int)charList2.Current.Value.Stars))
                                {
                                    //不能為隊伍成員
                                    if (GameNetwork.LocalPlayer.CheckCharacterInTroop(charList2.Current.Key) == false)
                                    {
                                        //郤本人礻給做材料
                                        if (charList2.Current.Value.CharacterID != inputID)
                                        {
                                            charList.Add(charList2.Current.Value);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                CommonLogger.Warn("[ComposeManager.GetMaterialList] can't find ParameterAttributeData on ID : " + 6);
            }
        }
        else
        {
            CommonLogger.Warn("[ComposeManager.GetMaterialList] can't find qualify list on input star : " + inputStar);
        }

        return charList;
    }

    public static void Compose(ulong charID1, ulong charID2, ResutltDelegate callback)
    {
        // A null callback leaves any earlier one in place.
        if (callback != null)
        {
            Instance._resultCallback = callback;
        }

        // A zero in either ID logs an error and sends nothing, so the stored callback is not
        // called for this request.
        if (charID1 != 0 && charID2 != 0)
        {
            // On timeout the callback reports failure with type ID 0 and is cleared, so a later
            // reply finds nothing to call.
            GameNetwork.InitTimeOut(() =>
            {
                if (Instance._resultCallback != null)
                {
                    Instance._resultCallback(false, 0);
                }
                Instance._resultCallback = null;
            });

            Server.Agent.ReqCharCompose(charID1, charID2);
        }
        else
        {
            CommonLogger.Error("[ComposeManager.Compose] compose char id can't be 0. charID1 : " + charID1 + " charID2 : " + charID2);
        }
    }

    private void OnResComposeResult(bool success, ulong newCharID, uint newCharTypeID, ulong inputCharID1, ulong inputCharID2)
    {
        // Runs first for every response, successful or not.
        GameNetwork.DeInit();

        // A success asks the server for the refreshed character list, without waiting for it,
        // before the callback runs.
        if (success)
        {
            //更新角色列表
            CharacterManager.GetLocalPlayerCharactersFromServer(null);
        }

        if (_resultCallback != null)
        {
            // Passes newCharTypeID rather than newCharID, matching the uint in ResutltDelegate;
            // the callback is cleared afterwards so each request reports once.
            _resultCallback(success, newCharTypeID);
        }
        _resultCallback = null;
    }
}
