/*
 * Settings for one timed effect; Expanded is left out of XML serialization.
 */
using System;
using System.Xml.Serialization;
using UnityEngine;

[Serializable]
public class EffectAttribute
{
    public float DelayTime = 0;
    public string EFPath = string.Empty;
    public string Audio = string.Empty;

//后续添加的属性
    public string Anchor="Root";
    public bool IsAttach=true;
    public Vector3 PositionOffset = Vector3.zero;
    [XmlIgnoreAttribute]
    public bool Expanded=true;


	public EffectAttribute()
	{
	}

    public EffectAttribute Clone()
    {
        // The copy is shallow, but every field is a value type or an immutable string, so the copy
        // changes independently.
        return (EffectAttribute)this.MemberwiseClone();
    }
}
