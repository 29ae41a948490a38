using UnityEngine;

/// <summary>
/// Tints the materials of a character's model for FlashTime when it is hit. Enabling the
/// component starts a flash; it disables itself when the flash ends.
/// </summary>
public class OnHitFlashEffect : MonoBehaviour
{
    public float FlashTime = 0.1f;
    public Color FlashColor = Color.red;

    private Material[] _materials;
    private Color[] _colors;
    private float _endTime;

    void Awake()
    {
        enabled = false;
    }

    void Update()
    {
        if (_materials == null)
        {
            Renderer[] renderers = GetComponentsInChildren<Renderer>();
            _materials = new Material[renderers.Length];
            _colors = new Color[renderers.Length];
            for (int i = 0; i < renderers.Length; i++)
            {
                _materials[i] = renderers[i].material;
                _colors[i] = _materials[i].color;
                _materials[i].color = FlashColor;
            }
            _endTime = Time.time + FlashTime;
        }
        else if (Time.time >= _endTime)
        {
            ClearMaterial();
        }
    }

    /// <summary>
    /// Ends any flash and gives the materials back their colours.
    /// </summary>
    public void ClearMaterial()
    {
        if (_materials != null)
        {
            for (int i = 0; i < _materials.Length; i++)
            {
                _materials[i].color = _colors[i];
            }
            _materials = null;
        }
        enabled = false;
    }
}
