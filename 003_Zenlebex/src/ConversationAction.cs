/*
 * Shows a guide conversation in the UI and finishes when the UI reports that the conversation
 * ended. FromXml fills the speaker and pose data and the list of text indices. ProcessAction looks
 * up the speaker name and lines through ConversationAttributeData and hands them to UIManager.
 * OnConversationEnd is the callback registered with EventCenter that completes the action. Reset
 * and Remove deregister that callback if the action had started.
 */
using System;
using System.Xml;
using System.Collections.Generic;
using UnityEngine;
using Zenlebex.Sqs.Common;
using Zenlebex.Sqs.Common.AttributeDatas;

public class ConversationAction : BaseAction
{
    private ConversationActionData _conversationActionData;

    private List<string> _conversations = new List<string>();

    private int _textId;
    /// <summary>
    /// Indices of lines within the text ID, in display order. The first one also selects the
    /// speaker.
    /// </summary>
    private int[] _textIdxs;
    
    public ConversationAction(BaseEvent ownEvent)
        : base(ownEvent)
    {
        // Empty
    }

    public override BaseAction FromXml(XmlNode node)
    {
        foreach (XmlAttribute attribute in node.Attributes)
        {
            switch (attribute.Name)
            {
                case "SpeakerID":
                    _conversationActionData.SpeakerID = attribute.Value;
                    break;
                case "PoseName":
                    _conversationActionData.PoseName = attribute.Value;
                    break;
                case "FaceType":
                    _conversationActionData.FaceType = (GuideNPCPose.FaceType)Enum.Parse(typeof(GuideNPCPose.FaceType), attribute.Value);
                    break;
                case "ActionID":
                    _conversationActionData.ActionID = int.Parse(attribute.Value);
                    break;
                case "ActionParameter":
                    _conversationActionData.ActionParameter = attribute.Value;
                    break;
                case "SpecialParameter":
                    _conversationActionData.SpecialParameter = attribute.Value;
                    break;
                case "TextID":
                    _textId = int.Parse(attribute.Value);
                    break;
                case "TextIndex":
                    // The comma list drops empty entries, so "3,,5" gives [3, 5]. If nothing
                    // remains, the previous array is kept.
                    string[] textIds = attribute.Value.Split(",".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
                    if (textIds != null && textIds.Length > 0)
                    {
                        _textIdxs = new int[textIds.Length];
                        for (int i = 0; i < _textIdxs.Length; ++i)
                        {
                            _textIdxs[i] = int.Parse(textIds[i]);
                        }
                    }
                    break;
                case "CanSkip":
                    _canSkip = bool.Parse(attribute.Value);
                    break;
                default:
                    break;
            }
        }

        return base.FromXml(node);
    }

    public override void ProcessAction()
    {
        // A skipped conversation finishes at once, without registering the end callback or
        // touching the UI.
        if (_isSkip)
        {
            IsFinish = true;
            return;
        }

        // Registered before the UI is told to start, so the callback is in place by the time the
        // conversation begins.
        EventCenter.RegisterConversationEndEvent(OnConversationEnd);

        _isProcessing = true;

        // Set speaker name
        _conversationActionData.SpeakerName = ConversationAttributeData.GetSpeaker(_textId, _textIdxs[0]);

        // Get conversations
        if (_conversations.Count > 0)
        {
            _conversations.Clear();
        }
        
        string conversation = string.Empty;
        for (int i = 0; i < _textIdxs.Length; ++i)
        {
            conversation = ConversationAttributeData.GetConversation(_textId, _textIdxs[i]);
            // Indices whose lookup gives null or empty text are dropped, so the UI may receive
            // fewer lines than there are indices.
            if (!string.IsNullOrEmpty(conversation))
            {
                _conversations.Add(conversation);
            }
        }

        // Send Conversation start EVENT.
        UIManager.Instance.SetGuideConversationStatus(_conversationActionData, _conversations);
    }

    public override void Reset()
    {
        if (_isProcessing)
        {
            EventCenter.DeregisterConversationEndEvent(OnConversationEnd);
        }

        IsFinish = false;
    }

    public override void Remove()
    {
        if (_isProcessing)
        {
            EventCenter.DeregisterConversationEndEvent(OnConversationEnd);
        }

        base.Remove();
    }

    /// <summary>
    /// Callback when conversation is finished.
    /// </summary>
    private void OnConversationEnd()
    {
        // Deregisters itself so the callback completes the action once per run, even if more end
        // events follow.
        EventCenter.DeregisterConversationEndEvent(OnConversationEnd);

        IsFinish = true;
    }
}
