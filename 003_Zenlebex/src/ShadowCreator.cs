/*
 * Spawns one shadow object under this transform when it starts, using the prefab in
 * ScenePropertiesManager.Shadow_Now at ShadowShapeType. The static ShadowQuality picks how the
 * copy is set up: a scaled decal just above the object, or a projector source whose
 * FS_ShadowSimple settings are filled in. Any other quality value spawns nothing.
 */
using UnityEngine;

public class ShadowCreator : MonoBehaviour
{
    public int ShadowShapeType;
    /// <summary>
    /// -1 sets every bit, so all layers are included.
    /// </summary>
    int ShadowLayerMask = -1;

    float ShadowHover = 0.01f;
    float ShadowMaxProjection = 1.0f;
    float ProjectorSourceHeight = 0.5f;
    public float ShadowSize = 1.0f;

    void RunShadow()
    {
        // This is read once, so a later quality change does not affect shadows already made.
        int intQuality = ScenePropertiesManager.ShadowQuality;
        switch (intQuality)
        {
            case 1:
                // ShadowShapeType must be 0 to 3; the slot is null until a set has been copied in.
                if (ScenePropertiesManager.Shadow_Now[ShadowShapeType] != null)
                {
                    GameObject newShadow = Instantiate(ScenePropertiesManager.Shadow_Now[ShadowShapeType]) as GameObject;
                    Vector3 shadowPos = this.transform.position;
                    shadowPos.y += ShadowHover;
                    newShadow.transform.position = shadowPos;
                    newShadow.transform.rotation = this.transform.rotation;
                    newShadow.transform.localScale = new Vector3(ShadowSize, ShadowSize, ShadowSize);
                    // Parenting makes the shadow follow this object.
                    newShadow.transform.parent = this.transform;
                }
                break;
            case 2:
                if (ScenePropertiesManager.Shadow_Now[ShadowShapeType] != null)
                {
                    GameObject newShadow = Instantiate(ScenePropertiesManager.Shadow_Now[ShadowShapeType]) as GameObject;
                    Vector3 shadowPos = this.transform.position;
                    // The source sits above the object and projects downward, so the hover offset
                    // goes to FS_ShadowSimple instead.
                    shadowPos.y += ProjectorSourceHeight;
                    newShadow.transform.position = shadowPos;

                    newShadow.transform.rotation = this.transform.rotation;
                    newShadow.transform.parent = this.transform;

                    FS_ShadowSimple Simplesh = newShadow.GetComponent<FS_ShadowSimple>();
                    if (Simplesh != null)
                    {
                        Simplesh.shadowHoverHeight = ShadowHover;
                        // Girth is half the size, e.g. a ShadowSize of 1 gives 0.5.
                        Simplesh.girth = 0.5f * ShadowSize;
                        Simplesh.maxProjectionDistance = ShadowMaxProjection;
                        Simplesh.layerMask = ShadowLayerMask;
                    }
                }
                break;
            default:
                break;
        }

    }

    // Use this for initialization
    void Start()
    {
        RunShadow();
    }
}
