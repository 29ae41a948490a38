using UnityEngine;

public class SceneGlowTime : MonoBehaviour
{
    public float GlobalGlowFreq;

    void SetShaderGlow()
    {
        // Stays in 0..1 and starts at 1; one cycle lasts 2π / GlobalGlowFreq seconds.
        float sinGlow = 0.5f + 0.5f * Mathf.Cos(Time.time * GlobalGlowFreq);
        Shader.SetGlobalFloat("_GlobalGlowWt", sinGlow);
    }

	// Use this for initialization
	void Start () {
	    
	}
	
	// Update is called once per frame
	void Update () {
        SetShaderGlow();
	}
}
