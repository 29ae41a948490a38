// Stand-in for the Fast Shadows asset's simple projected shadow (FS_ShadowSimple): a renderer,
// so it only keeps the settings the game gives it and draws nothing.
using UnityEngine;

public class FS_ShadowSimple : MonoBehaviour
{
    public float shadowHoverHeight;
    public float girth;
    public float maxProjectionDistance;
    public LayerMask layerMask;
}
