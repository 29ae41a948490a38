/*
 * Drives the battle HUD's three character cards at the top left. It fills each card from the PVE
 * team and refreshes HP, level and last-skill cooldown on every UI update tick. A card click
 * enables that character's last skill. _posCharacteIndex records which card sits in which
 * on-screen slot. RunCharacterInformationTween moves the active character's card into slot 0 with
 * position and scale tweens, then rewrites that mapping, so the tweens and the mapping must stay
 * in step. Start wires the click, update and character-changed handlers, and OnDestroy removes the
 * two event subscriptions.
 */
using UnityEngine;
using Zenlebex.Framework.ProtocolContract;
using Zenlebex.Framework.SyncEntityFramework;
using Zenlebex.Framework.Logging;
using Zenlebex.Sqs.Common;
using Zenlebex.Sqs.Common.Class;

public class InGameTopLeftHandle : MonoBehaviour
{
    /// <summary>
    /// Number of cards, slots and tweens; every per-card array here is sized by it and each loop
    /// assumes three entries.
    /// </summary>
    private const int CHAR_HEADUI_NUM = 3;

    /// <summary>
    /// Indexed by team seat, the same index used for GameNetwork.PVETeam.ClientPlayers and
    /// PlayerComps.
    /// </summary>
    public CharacterBattleInformationHandle[] CharacterInformation = new CharacterBattleInformationHandle[CHAR_HEADUI_NUM];
    public GameObject BloodWarning;
    /// <summary>
    /// One position tween and one scale tween per card, indexed like CharacterInformation, not by
    /// slot.
    /// </summary>
    public TweenPosition[] TweenPosUI = new TweenPosition[CHAR_HEADUI_NUM];
    public TweenScale[] TweenScaleUI = new TweenScale[CHAR_HEADUI_NUM];
    public float WaringValue = 0.5f;

    /// <summary>
    /// Local positions of the three slots; slot 0 is where the active character's card is moved,
    /// and slots 1 and 2 hold the others.
    /// </summary>
    private Vector3[] _chracterInformationPosition = new Vector3[CHAR_HEADUI_NUM] { new Vector3(33, 0, 0), new Vector3(13, -160, 0), new Vector3(13, -292, 0) };
    /// <summary>
    /// Scale of the card in slot 0; a card leaving slot 0 tweens down to the normal scale. Only x
    /// and y are tweened, z is left as it is.
    /// </summary>
    private float _characeterSelectedScale = 1.1f;
    private float _characeterNormalScale = 0.8f;

    /// <summary>
    /// Per-card flags; while one is set, SwitchCharacter refuses to switch to that index.
    /// </summary>
    private bool[] _characterCDFlag = new bool[CHAR_HEADUI_NUM];
    /// <summary>
    /// Maps slot to card: _posCharacteIndex[slot] is the card index shown in that slot. It starts
    /// as identity and is permuted after each animated move.
    /// </summary>
    private int[] _posCharacteIndex = new int[CHAR_HEADUI_NUM] { 0, 1, 2 };

    private void Start()
    {
        UIEventListener.Get(CharacterInformation[0].gameObject).onClick += CharacterOnClick;
        UIEventListener.Get(CharacterInformation[1].gameObject).onClick += CharacterOnClick;
        UIEventListener.Get(CharacterInformation[2].gameObject).onClick += CharacterOnClick;

        // An empty team seat hides its card; an occupied seat gets its battle info and is shown.
        for (int i = 0; i < CharacterInformation.Length; i++)
        {
            if (GameNetwork.PVETeam.ClientPlayers[i] != null)
            {
                SetCharacterInformation(i, GameNetwork.PVETeam.ClientPlayers[i].CharInfo);
            }
            else
            {
                CharacterInformation[i].gameObject.SetActive(false);
            }
        }

        // All tweens are disabled so none plays by itself; RunCharacterInformationTween enables
        // only the ones it needs.
        for (int i = 0; i < CHAR_HEADUI_NUM; i++)
        {
            TweenPosUI[i].enabled = false;
            TweenScaleUI[i].enabled = false;
        }

        // Shows the HP label on the current character's card; with a current index of 0 this call
        // returns early. The card is then moved into slot 0, which needs no animation for index 0
        // with the identity mapping.
        SetHPBarLabel(0, GameNetwork.LocalPlayer.CurrentCharIndex);
        RunCharacterInformationTween(GameNetwork.LocalPlayer.CurrentCharIndex);

        // Both subscriptions are undone in OnDestroy.
        UIManager.UpdateEvent += Updating;
        GameNetwork.LocalPlayer.OnCharacterChanged += CharacterChanged;
    }

    private void OnDestroy()
    {
        ClientPlayer p = GameNetwork.LocalPlayer;
        p.OnCharacterChanged -= CharacterChanged;
        UIManager.UpdateEvent -= Updating;
    }

    /// <summary>
    /// Runs on each UIManager update event. For every occupied seat it refreshes HP and level. For
    /// living characters it also shows the cooldown of the last skill, falling back to skill 0 when
    /// GetCharaLastSkill returns -1. A dead character's cooldown display is left as it was.
    /// </summary>
    private void Updating(GameObject dispatcher)
    {
        for (int i = 0; i < CharacterInformation.Length; i++)
        {
            if (GameNetwork.PVETeam.ClientPlayers[i] != null)
            {
                CharacterInformation[i].SetHPProgressBar(GameNetwork.PVETeam.ClientPlayers[i].HP, GameNetwork.PVETeam.ClientPlayers[i].MaxHP);
                CharacterInformation[i].characterCardHandle.SetLevel(GameNetwork.PVETeam.ClientPlayers[i].LV);

                if (!GameNetwork.PVETeam.ClientPlayers[i].IsDead)
                {
                    var charSkId = Utility.GetCharaLastSkill(GameNetwork.PVETeam.PlayerComps[i].Character);
                    var cdTimeState = GameNetwork.PVETeam.ClientPlayers[i].GetSkillCDTime(
                        GameNetwork.PVETeam.ClientPlayers[i].CharInfo.Skills[charSkId == -1 ? 0 : charSkId]);
                    if (cdTimeState.CD > 0)
                    {
                        // The countdown is rounded up to whole seconds, e.g. 2.3 s left shows 3,
                        // so it never shows 0 while CD is above zero; at zero HideCDCountDown
                        // takes over.
                        CharacterInformation[i].SetCDTime(
                            cdTimeState.CDRatio,
                            Mathf.Ceil(
                                cdTimeState.CD)
                        );
                    }
                    else
                    {
                        CharacterInformation[i].HideCDCountDown();
                    }
                }
            }
        }
    }

    private void CharacterOnClick(GameObject go)
    {
        // While the team controller freezes team updates, clicks are ignored entirely, including
        // the click event below.
        if (GameNetwork.PVETeam.TeamController.FreezeTeamUpdate) return;
        for (int i = 0; i < CharacterInformation.Length; i++)
        {
            if (go == CharacterInformation[i].gameObject)
            {
                // A result of -1 is mapped to skill 0, the same fallback Updating uses.
                var charSkId = Utility.GetCharaLastSkill(GameNetwork.PVETeam.PlayerComps[i].Character);
                charSkId = charSkId > -1 ? charSkId : 0;
                // The skill is enabled only if the character is alive, its cooldown has run out
                // and it is not already the enabled skill. The running skill is stopped before
                // EnabledSkill changes.
                if (!GameNetwork.PVETeam.ClientPlayers[i].IsDead
                    && GameNetwork.PVETeam.ClientPlayers[i].GetSkillCDTime(
                        GameNetwork.PVETeam.ClientPlayers[i].CharInfo.Skills[charSkId]).CD <= 0
                    && (int)GameNetwork.PVETeam.ClientPlayers[i].EnabledSkill != charSkId)
                {
                    GameNetwork.PVETeam.ClientPlayers[i].StopSkill();
                    GameNetwork.PVETeam.ClientPlayers[i].EnabledSkill = (Character.AttackType)charSkId;
                }
                // Reported for every click on a card, whether or not a skill was enabled.
                EventCenter.InvokeButtonClickEvent(NGUITools.GetHierarchy(go));
                break;
            }
        }
    }

    private void SetCharacterInformation(int index, PlayerCharacter character)
    {
        CharacterInformation[index].SetBattleInformation(character);
        CharacterInformation[index].gameObject.SetActive(true);
    }

    /// <summary>
    /// Acts only in PVE, world boss and challenge modes. It finds the old and new IDs in the
    /// current troop's CharList to get their indexes. An ID that is not found leaves its index at
    /// 0, and because of the else-if, an entry equal to both IDs counts as the old one. The slot
    /// tween then uses CurrentCharIndex, not the index found here.
    /// </summary>
    private void CharacterChanged(ulong oldCharacterID, ulong nowCharacterID)
    {
        if (GameNetwork.ConnectionStatus == GameNetwork.ConnectStatus.PVE || 
            GameNetwork.ConnectionStatus == GameNetwork.ConnectStatus.WordBoss ||
            GameNetwork.ConnectionStatus == GameNetwork.ConnectStatus.Challenge)
        {
            int oldCharIndex = 0, newCharIndex = 0;

            for (int i = 0; i < GameNetwork.LocalPlayer.CurrentTroopInfo.CharList.Length; i++)
            {
                if (oldCharacterID == GameNetwork.LocalPlayer.CurrentTroopInfo.CharList[i])
                {
                    oldCharIndex = i;
                }
                else if (nowCharacterID == GameNetwork.LocalPlayer.CurrentTroopInfo.CharList[i])
                {
                    newCharIndex = i;
                }
            }

            SetHPBarLabel(oldCharIndex, newCharIndex);
            RunCharacterInformationTween(GameNetwork.LocalPlayer.CurrentCharIndex);
        }
    }

    /// <summary>
    /// Guards run in this order: same character, world boss not yet initialised, index outside 0..2
    /// (logged), cooldown flag set. Any of them makes the call do nothing.
    /// </summary>
    private void SwitchCharacter(int index)
    {
        if (GameNetwork.LocalPlayer.CurrentCharIndex == index) return;

        if (GameNetwork.ConnectionStatus == GameNetwork.ConnectStatus.WordBoss &&
            !StageManager.Instance.WorldBossInited)
        {
            return;
        }

        if (index < 0 || _characterCDFlag.Length <= index)
        {
            CommonLogger.Warn("UI SwitchCharacter wrong index:" + index);
            return;
        }

        if (_characterCDFlag[index])
        {
            return;
        }

        // Must run before ChangeCharacterByIndex, because it reads CurrentCharIndex as the old
        // index.
        SetHPBarLabel(GameNetwork.LocalPlayer.CurrentCharIndex, index);
        GameNetwork.LocalPlayer.ChangeCharacterByIndex(index);

        RunCharacterInformationTween(index);
    }

    /// <summary>
    /// Moves the HP text from the old card to the new one; equal indexes leave both untouched.
    /// </summary>
    private void SetHPBarLabel(int oldCharIndex, int newCharIndex)
    {
        if (oldCharIndex == newCharIndex) return;

        CharacterInformation[oldCharIndex].SetHPBarLabelVisible(false);
        CharacterInformation[newCharIndex].SetHPBarLabelVisible(true);
    }

    /// <summary>
    /// Finds the slot holding the given card, then tweens the cards so that card ends in slot 0.
    /// The local tweenPos and tweenScale arrays are ordered by slot, so tweenPos[i] belongs to the
    /// card now in slot i. A card already in slot 0, or one not found (-1), matches no case and
    /// leaves the HUD unchanged.
    /// </summary>
    private void RunCharacterInformationTween(int index)
    {
        int tweenIndex = -1;
        for (int i = 0; i < CHAR_HEADUI_NUM; i++)
        {
            if (_posCharacteIndex[i] == index)
            {
                tweenIndex = i;
                break;
            }
        }

        TweenPosition[] tweenPos = new TweenPosition[CHAR_HEADUI_NUM];
        TweenScale[] tweenScale = new TweenScale[CHAR_HEADUI_NUM];

        for (int i = 0; i < CHAR_HEADUI_NUM; i++)
        {
            tweenPos[i] = TweenPosUI[_posCharacteIndex[i]];
            tweenScale[i] = TweenScaleUI[_posCharacteIndex[i]];
        }

        switch (tweenIndex)
        {
            // Swaps slots 0 and 1: the front card moves to slot 1 and shrinks, and the slot-1 card
            // moves to the front and grows. Example: mapping {0,1,2} with index 1 becomes {1,0,2}.
            case 1:
                // If a needed tween is missing, the move is dropped with a warning and the mapping
                // stays unchanged.
                if (tweenPos[0] == null || tweenPos[1] == null || tweenScale[0] == null || tweenScale[1] == null)
                {
                    CommonLogger.Warn("case1 switch error!!" + index);
                    return;
                }
                tweenPos[0].from = _chracterInformationPosition[0];
                tweenPos[0].to = _chracterInformationPosition[1];
                tweenPos[1].from = _chracterInformationPosition[1];
                tweenPos[1].to = _chracterInformationPosition[0];

                tweenScale[0].from.x = _characeterSelectedScale;
                tweenScale[0].from.y = _characeterSelectedScale;
                tweenScale[0].to.x = _characeterNormalScale;
                tweenScale[0].to.y = _characeterNormalScale;

                tweenScale[1].from.x = _characeterNormalScale;
                tweenScale[1].from.y = _characeterNormalScale;
                tweenScale[1].to.x = _characeterSelectedScale;
                tweenScale[1].to.y = _characeterSelectedScale;

                // Each tween is rewound to its new from value before it is enabled and played, so
                // a tween that played before starts from the slot its card is in now.
                tweenPos[0].ResetToBeginning();
                tweenPos[1].ResetToBeginning();
                tweenPos[0].enabled = true;
                tweenPos[1].enabled = true;
                tweenPos[0].PlayForward();
                tweenPos[1].PlayForward();

                tweenScale[0].ResetToBeginning();
                tweenScale[1].ResetToBeginning();
                tweenScale[0].enabled = true;
                tweenScale[1].enabled = true;
                tweenScale[0].PlayForward();
                tweenScale[1].PlayForward();

                // Updates the mapping to match the swap just animated; later moves rely on it
                // being current.
                int temp = _posCharacteIndex[0];
                _posCharacteIndex[0] = _posCharacteIndex[1];
                _posCharacteIndex[1] = temp;
                break;
            // Rotates the slots: slot 0 goes to 1, slot 1 to 2 and slot 2 to 0. Example: mapping
            // {0,1,2} with index 2 becomes {2,0,1}; from there, index 1 sits in slot 2 and gives
            // {1,2,0}.
            case 2:
                if (tweenPos[0] == null || tweenPos[1] == null || tweenPos[2] == null || tweenScale[0] == null || tweenScale[1] == null || tweenScale[2] == null)
                {
                    CommonLogger.Warn("case2 switch error!!" + index);
                    return;
                }
                tweenPos[0].from = _chracterInformationPosition[0];
                tweenPos[0].to = _chracterInformationPosition[1];
                tweenPos[1].from = _chracterInformationPosition[1];
                tweenPos[1].to = _chracterInformationPosition[2];
                tweenPos[2].from = _chracterInformationPosition[2];
                tweenPos[2].to = _chracterInformationPosition[0];

                tweenScale[0].from.x = _characeterSelectedScale;
                tweenScale[0].from.y = _characeterSelectedScale;
                tweenScale[0].to.x = _characeterNormalScale;
                tweenScale[0].to.y = _characeterNormalScale;

                tweenScale[1].from.x = _characeterNormalScale;
                tweenScale[1].from.y = _characeterNormalScale;
                tweenScale[1].to.x = _characeterNormalScale;
                tweenScale[1].to.y = _characeterNormalScale;

                tweenScale[2].from.x = _characeterNormalScale;
                tweenScale[2].from.y = _characeterNormalScale;
                tweenScale[2].to.x = _characeterSelectedScale;
                tweenScale[2].to.y = _characeterSelectedScale;

                tweenPos[0].ResetToBeginning();
                tweenPos[1].ResetToBeginning();
                tweenPos[2].ResetToBeginning();
                tweenPos[0].enabled = true;
                tweenPos[1].enabled = true;
                tweenPos[2].enabled = true;
                tweenPos[0].PlayForward();
                tweenPos[1].PlayForward();
                tweenPos[2].PlayForward();

                // The card moving from slot 1 to slot 2 keeps the normal scale, so only the scale
                // tweens of slots 0 and 2 are rewound and played.
                tweenScale[0].ResetToBeginning();
                tweenScale[2].ResetToBeginning();
                tweenScale[0].enabled = true;
                tweenScale[2].enabled = true;
                tweenScale[0].PlayForward();
                tweenScale[2].PlayForward();

                // The new mapping is old[2] in slot 0, old[0] in slot 1 and old[1] in slot 2,
                // matching the rotation above.
                int temp2 = _posCharacteIndex[0];
                _posCharacteIndex[0] = _posCharacteIndex[2];
                _posCharacteIndex[2] = _posCharacteIndex[1];
                _posCharacteIndex[1] = temp2;
                break;
        }
    }
}
