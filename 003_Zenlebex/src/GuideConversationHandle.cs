/*
 * Runs a guide dialogue. SetConversationData finds or creates the speaker's NPC, starts its
 * action, and shows the first line. Each press of the next button puts the next line in the label
 * with a fresh typewriter effect. After the last line, a coroutine waits for the NPC's tween,
 * plays its end action, resets the index, and raises the conversation-end event. NPCs are cached
 * in a static dictionary keyed by object name, and they ask this handle for anchor positions
 * through a static event.
 */
using Zenlebex.Sqs.Common;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GuideConversationHandle : MonoBehaviour
{
    private const string _guideNPCPath = "Prefabs/GuideConversation/";
    /// <summary>
    /// Static, so it is shared by all instances; OnDestroy clears it.
    /// </summary>
    private static Dictionary<string, GuideNPC> _guidNPCs = new Dictionary<string, GuideNPC>();
    private const string _guideNPCObjPrefixName = "GuideConversation_";

    public UILabel ConversationLabel;

    public UISprite BackgroundSprite;

    public GameObject[] ShowPositionAnchors = new GameObject[5];

    public GameObject NextStepButtonGameObject;

    public GameObject ShowPositionGroup;

    private GuideNPC _currentGuideNPC;

    private List<string> _conversations;

    private int _currentIndex = 0;

    private bool _isEnding = false;

    void Awake()
    {
        // Subscriptions to the static event and to the button are removed again in OnDestroy.
        GuideNPC.GetTweenPositionHandler += OnGetShowPosition;
        UIEventListener.Get(NextStepButtonGameObject).onClick += NextStepButtonOnClick;
        gameObject.transform.localPosition = new Vector3(0f, 25f, 0f);
        ConversationLabel.supportEncoding = true;
    }

    void OnDisable()
    {
        // Coroutines stop when disabled, so the next press may start the ending again.
        _isEnding = false;
    }

    void OnDestroy()
    {
        GuideNPC.GetTweenPositionHandler -= OnGetShowPosition;
        UIEventListener.Get(NextStepButtonGameObject).onClick -= NextStepButtonOnClick;
        _guidNPCs.Clear();
    }

    private void NextStepButtonOnClick(GameObject gameObject)
    {
        // The old typewriter is removed so the newly added one restarts on the new line.
        var typewriterEffectComponent = ConversationLabel.gameObject.GetComponent<TypewriterEffect>();
        if (typewriterEffectComponent != null)
        {
            Destroy(typewriterEffectComponent);
        }

        if (_currentIndex < _conversations.Count)
        {
            // The index advances after the read, so it always points to the next line to show.
            ConversationLabel.text = _conversations[_currentIndex++];
            ConversationLabel.gameObject.AddComponent<TypewriterEffect>();
        }
        else
        {
            // Guards against repeated presses starting more than one ending coroutine.
            if (!_isEnding)
            {
                _isEnding = true;
                StartCoroutine(CheckEndConversation());
            }
        }
    }

    private IEnumerator CheckEndConversation()
    {
        if (_currentGuideNPC != null)
        {
            // Polls once per frame until the NPC's tween finishes, so the end action does not cut
            // it short.
            while (_currentGuideNPC.IsTweening)
                yield return null;

            _currentGuideNPC.PlayActionEnd();
        }
        ConversationLabel.text = string.Empty;
        _currentIndex = 0;
        _isEnding = false;
        EventCenter.InvokeConversationEndEvent();
    }

    private Vector3 OnGetShowPosition(int posIndex)
    {
        // An index at or past the anchor count returns the zero vector.
        return (ShowPositionAnchors.Length > posIndex) ? ShowPositionAnchors[posIndex].transform.localPosition : Vector3.zero;
    }

    public void SetConversationData(ConversationActionData actionData, List<string> conversations)
    {
        _currentGuideNPC = GetGuideNPC(actionData.SpeakerID);
        if (_currentGuideNPC != null)
        {
            _currentGuideNPC.PlayActionStart(actionData);
        }

        // A null list keeps the previous conversation and shows no line.
        if (conversations != null) { SetConversations(conversations); }
    }

    private void SetConversations(List<string> conversations)
    {
        _conversations = conversations;
        // Called with a null sender to act as the first press, so the first line appears at once;
        // the index is reset only at the end of CheckEndConversation.
        NextStepButtonOnClick(null);
    }

    private GuideNPC GetGuideNPC(string speakerID)
    {
        GuideNPC guideNPC;
        // For example, speaker "A" gives the object name GuideConversation_A and the asset path
        // Prefabs/GuideConversation/GuideConversation_A.
        string npcObjName = string.Format("{0}{1}", _guideNPCObjPrefixName, speakerID);
        if (!_guidNPCs.TryGetValue(npcObjName, out guideNPC))
        {
            var assetPrefab = Zenlebex.Framework.ResourceManager.GetAsset(string.Format("{0}{1}", _guideNPCPath, npcObjName), typeof(GameObject)) as GameObject;
            // Instantiated under ShowPositionGroup and cached only if it has a GuideNPC; otherwise
            // null is returned and the next call loads it again.
            assetPrefab = NGUITools.AddChild(ShowPositionGroup, assetPrefab);
            if (assetPrefab != null)
            {
                assetPrefab.SetActive(true);                
                guideNPC = assetPrefab.GetComponent<GuideNPC>();
                if (guideNPC != null)
                {                    
                    guideNPC.Init();
                    _guidNPCs.Add(npcObjName, guideNPC);
                }
            }
        }

        return guideNPC;
    }
}
