/*
 * Starts a named effect on a scene object. For looping effects it records the effect in a registry
 * shared by all instances, so a later Reset can stop it. ProcessAction always finishes in the same
 * call, whether the effect was started or skipped, and even if the parent object was missing.
 */
using System.Xml;
using System.Collections.Generic;
using UnityEngine;
using Zenlebex.Sqs.Common;
using Zenlebex.Sqs.Common.AttributeDatas;
using Zenlebex.Framework.Logging;

public class CreateEffectAction : BaseAction
{
    private string _parentName;
    private string _effectName;
    private bool _isLoop;
    private string _loopEffectKey;

    /// <summary>
    /// Keyed by UniqueName. Because the field is static, each key is unique across every
    /// CreateEffectAction.
    /// </summary>
    public static Dictionary<string, EffectController> LoopEffects = new Dictionary<string, EffectController>();    

    public CreateEffectAction(BaseEvent ownEvent)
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
                case "SpawnPoint":
                    _parentName = attribute.Value;
                    break;
                case "EffectName":
                    _effectName = attribute.Value;
                    break;
                case "IsLoop":
                    _isLoop = bool.Parse(attribute.Value);
                    break;
                case "UniqueName":
                    _loopEffectKey = attribute.Value;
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
        if (!_isSkip)
        {
            GameObject parentObject = GameObject.Find(_parentName);
            if (parentObject != null)
            {
                EffectController effectController = EffectManager.Instance.StartEffect(parentObject, _effectName);
                if (_isLoop)
                {
                    // On a duplicate key the new effect still plays but is not recorded. The entry
                    // keeps the earlier effect.
                    if (!LoopEffects.ContainsKey(_loopEffectKey))
                    {
                        LoopEffects.Add(_loopEffectKey, effectController);
                    }
                    else
                    {
                        CommonLogger.Error("[CreateEffectAction.ProcessAction] LoopEffecte " + _loopEffectKey + " is already exist!");
                    }
                }
            }
            else
            {
                CommonLogger.Error("[CreateEffectAction.ProcessAction] GameObject " + _parentName + " is not exist.");
            }
        }

        IsFinish = true;
    }

    public override void Reset()
    {
        // Stops and unregisters the looping effect under this key, freeing the key for the next
        // run. Effects that do not loop are never tracked.
        if (_isLoop)
        {
            EffectController effectController = null;
            if (LoopEffects.TryGetValue(_loopEffectKey, out effectController))
            {
                EffectManager.Instance.StopEffect(effectController);
                LoopEffects.Remove(_loopEffectKey);
            }
        }

        base.Reset();
    }
}
