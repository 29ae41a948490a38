/*
 * Pushes scene-wide rendering values into global shader properties and holds the shadow prefab set
 * that shadow-casting objects read. On Start it builds the low, medium and high prefab arrays,
 * writes wind, toon, outline, texture and fake-light globals, registers itself with
 * GameSettingManager.Instance, and then optionally adds a SceneGlowTime component. SwitchQuality
 * sets the shader LOD ceiling and copies one prefab array into the static Shadow_Now, alongside
 * the static ShadowQuality. ShadowCreator reads both statics in its own Start, so shadows only
 * appear for objects that start after a quality has been chosen.
 */
using UnityEngine;
using Zenlebex.Framework;

public class ScenePropertiesManager : MonoBehaviour {
    public static float OutlineWidth = 0.002f;
    public static Color OutlineColor = new Color(0.0f, 0.0f, 0.0f, 1.0f);
    /// <summary>
    /// Zero means no shadow set has been chosen yet; SetupNowShadow stores 1 to 3 here.
    /// </summary>
    public static int ShadowQuality = 0;

    public Texture2D ToonFilterMap;
    public Cubemap GlobalCubeMap;
    public Light SpecularLight;

    public GameObject ShadowLow_Blob;
    public GameObject ShadowLow_Rect2L;
    public GameObject ShadowLow_Rect4L;
    public GameObject ShadowLow_Square;

    public GameObject ShadowMedium_Blob;
    public GameObject ShadowMedium_Rect2L;
    public GameObject ShadowMedium_Rect4L;
    public GameObject ShadowMedium_Square;

    public GameObject ShadowHigh_Blob;
    public GameObject ShadowHigh_Rect2L;
    public GameObject ShadowHigh_Rect4L;
    public GameObject ShadowHigh_Square;

    public Vector3 WindForceDirection = new Vector3(1.0f, 0.0f, 1.0f);
    public float WindForceScale = 0.5f;

    public float WindFrequency = 1.0f;
    public float WindVertVariantRatio = 0.05f;
    public float WindVertReturnRatio = 0.2f;

    public bool UseGlobalGlow = true;
    public float GlowFrequency = 3.0f;

    public Color ToonShadeColor = new Color(1.0f, 0.33f, 0.0f, 1.0f);
    public float ProbeBrightAdd = 0.115f;
    public Color CharacterAmbient = new Color(0.0f, 0.0f, 0.0f, 1.0f);

    /// <summary>
    /// These start as four null slots and only get the inspector prefabs once SetupShadowArray
    /// runs.
    /// </summary>
    GameObject[] Shadow_Low = new GameObject[4];
    GameObject[] Shadow_Medium = new GameObject[4];
    GameObject[] Shadow_High = new GameObject[4];

    /// <summary>
    /// Shared across all instances and indexed by ShadowCreator.ShadowShapeType: 0 blob, 1 Rect2L,
    /// 2 Rect4L, 3 square.
    /// </summary>
    public static GameObject[] Shadow_Now = new GameObject[4];

    /// <summary>
    /// Copies element by element into the existing array, so the static Shadow_Now keeps its
    /// identity; arrayOut must be at least as long as arrayIn (both are length 4 here).
    /// </summary>
    void Sync2Array(GameObject[] arrayOut, GameObject[] arrayIn)
    {
        for (int i = 0; i < arrayIn.Length; ++i)
        {
            arrayOut[i] = arrayIn[i];
        }
    }
    void SetupShadowArray()
    {
        Shadow_Low = new GameObject[] { ShadowLow_Blob, ShadowLow_Rect2L, ShadowLow_Rect4L, ShadowLow_Square };
        Shadow_Medium = new GameObject[] { ShadowMedium_Blob, ShadowMedium_Rect2L, ShadowMedium_Rect4L, ShadowMedium_Square };
        Shadow_High = new GameObject[] { ShadowHigh_Blob, ShadowHigh_Rect2L, ShadowHigh_Rect4L, ShadowHigh_Square };
    }
    /// <summary>
    /// The value is stored even when it matches no case, so 0 or 4 updates ShadowQuality but leaves
    /// Shadow_Now unchanged.
    /// </summary>
    void SetupNowShadow(int intQuality)
    {
        ShadowQuality = intQuality;
        switch (intQuality)
        {
            case 1:
                Sync2Array(Shadow_Now, Shadow_Low);
                break;
            case 2:
                Sync2Array(Shadow_Now, Shadow_Medium);
                break;
            case 3:
                Sync2Array(Shadow_Now, Shadow_High);
                break;
            default:
                break;
        }
    }


    #region SpecSetting
    /// <summary>
    /// test for eye light
    /// </summary>
    void SetFakeLightPos(Light specLight)
    {
        Vector3 lightPos = specLight.transform.position;
        float intType = 0.0f;

        // A directional light has no meaningful position, so the vector toward the light (negated
        // forward) is sent with w = 0; other lights send their world position with w = 1.
        if (specLight.type == LightType.Directional)
        {
            lightPos = -specLight.transform.forward;
        }
        else
        {
            intType = 1.0f;
        }
        Vector4 globalLightPos = new Vector4(lightPos.x, lightPos.y, lightPos.z, intType);
        Shader.SetGlobalVector("_FakeLightPos", globalLightPos);
    }
    void SetFakeLightColor(Light specLight)
    {
        // The very large range stands in for infinite reach; any light type other than point or
        // spot keeps it.
        float lightRange = 1000000.0f; // use for directional light
        if (specLight.type == LightType.Point || specLight.type == LightType.Spot)
        {
            lightRange = specLight.range;
        }

        // Colour is doubled and scaled by intensity, e.g. white at intensity 0.5 gives (1, 1, 1);
        // the range rides in the w component.
        Color lightColor = 2.0f * specLight.color * specLight.intensity;
        Vector4 globalLightColor = new Vector4(lightColor.r, lightColor.g, lightColor.b, lightRange);
        Shader.SetGlobalVector("_FakeLightColor", globalLightColor);
    }
    #endregion



    /// <summary>
    /// Set Shader Value
    /// </summary>
    void SetShaderGlobalValue()
    {
        // Normalizing keeps the scale solely in w, e.g. (1, 0, 1) becomes about (0.707, 0, 0.707)
        // with w = 0.5.
        Vector3 tmpWindDir = WindForceDirection.normalized;
        Vector4 globalWindForceDirection = new Vector4(tmpWindDir.x, tmpWindDir.y, tmpWindDir.z, WindForceScale);
        Shader.SetGlobalVector("_WindVector", globalWindForceDirection);

        Vector3 globalWindData = new Vector3(WindFrequency, WindVertVariantRatio, WindVertReturnRatio);
        // The Vector3 converts implicitly to a Vector4 with w = 0.
        Shader.SetGlobalVector("_WindData", globalWindData);

        Shader.SetGlobalColor("_ShadeColor", ToonShadeColor);
        Shader.SetGlobalFloat("_ProbeBrightAdd", ProbeBrightAdd);
        Shader.SetGlobalColor("_CharacterAmbient", CharacterAmbient);
        Shader.SetGlobalFloat("_OutlineWidth", OutlineWidth);
        Shader.SetGlobalColor("_OutlineColor", OutlineColor);
        
        // Unassigned textures are skipped, so any global texture already set stays in place.
        if (ToonFilterMap != null)
        {
            Shader.SetGlobalTexture("_RampTex", ToonFilterMap);
        }

        if (GlobalCubeMap != null)
        {
            Shader.SetGlobalTexture("_CubeTex", GlobalCubeMap);
        }

        // Eye Shader
        if (SpecularLight != null)
        {
            SetFakeLightPos(SpecularLight);
            SetFakeLightColor(SpecularLight);
        }
    }

    void SetShaderGlobalValue_Act()
    {
        if (UseGlobalGlow)
        {
            // Adds the component by type name; SceneGlowTime then writes _GlobalGlowWt each frame,
            // cycling between 0 and 1 at GlowFrequency.
            var glow = gameObject.AddComponent("SceneGlowTime") as SceneGlowTime;
            glow.GlobalGlowFreq = GlowFrequency;
        }
    }

    /// <summary>
    /// Set LOD
    /// </summary>
    public void SwitchQuality(QualityType userQuality)
    {
        // Each listed tier raises Shader.globalMaximumLOD from 200 up to 500 and calls
        // SetupNowShadow(1), which copies the low prefab set into Shadow_Now; an unlisted value
        // changes nothing.
        switch (userQuality)
        {
            case QualityType.Low:
                Shader.globalMaximumLOD = 200;
                SetupNowShadow(1);
                break;
            case QualityType.Medium:
                Shader.globalMaximumLOD = 300;
                SetupNowShadow(1);
                break;
            case QualityType.High:
                Shader.globalMaximumLOD = 400;
                SetupNowShadow(1);
                break;
            case QualityType.Best:
                Shader.globalMaximumLOD = 500;
                SetupNowShadow(1);
                break;
            case QualityType.Best_RealShadow:
                Shader.globalMaximumLOD = 500;
                SetupNowShadow(1);
                break;
            default:
                break;
        }
    }

	// Use this for initialization
	void Start () {
        // The arrays are built first so any quality switch made after this copies the assigned
        // prefabs rather than empty slots.
        SetupShadowArray();
        SetShaderGlobalValue();
        GameSettingManager.Instance.SetManager(this);

        // Runs after registration, so the glow component is added last.
        SetShaderGlobalValue_Act();
	}
}
