/*
 * Gives a button a jelly-like scale bounce when pressed and a short ease back to its original size
 * when released. It does this by rewriting the TweenScale on the same GameObject for each phase.
 * Start captures the tween's configured target scale and duration, so the inspector values set the
 * pressed size. Start must run before any OnPress, because OnPress uses the tween it fetches.
 * ClickCutScenePlayer fakes a press and then a release after a delay. When IsOnPressed is set,
 * SetPressed and SetNormal also restyle the child title label and the UIButtonHandle.
 */
using UnityEngine;
using System.Collections;

public class UIJellyButtonHandle : MonoBehaviour
{
    /// <summary>
    /// Length in seconds of the ease back to the original scale on release.
    /// </summary>
    public float RecoverDuration = 0.2f;
    /// <summary>
    /// Factor applied by SetPressed to the label's default font size and size; 1.2 turns a 30 font
    /// into 36.
    /// </summary>
    public float PressedLabelScale = 1.2f;
    /// <summary>
    /// Read in Awake to decide whether to cache the label and button references; SetNormal and
    /// SetPressed do nothing while it is false.
    /// </summary>
    public bool IsOnPressed = false;

    public Vector3 PressedLabelPosition;

    TweenScale _jellyTweenScale;
    Vector3 _originalScale = new Vector3();
    Vector3 _jellyScale = new Vector3();
    float _jellyScaleDuration = 0.0f;
    bool _isCutScenePlaying = false;

    UIButtonHandle _nguiButtonHandle;
    UILabel _buttonTitle;
    Vector3 _defaultLabelPosition = new Vector3();
    int _defaultLabelFontSize = 0;
    Vector2 _defaultLabelDimensions = new Vector2();

   public void ClickCutScenePlayer(float seconds)
    {
        // Further calls are ignored while a simulated press is pending. The flag is cleared in
        // OnPress(false), so a real release also re-arms this method.
        if (_isCutScenePlaying)
        {
            return;
        }

        // The flag is raised before OnPress(true), and only the release branch clears it.
        _isCutScenePlaying = true;

        OnPress(true);

        StartCoroutine(CutSceneCoroutine(seconds));
    }
   public void SetNormal()
   {
       if (IsOnPressed)
       {
           if (_nguiButtonHandle != null)
           {
               _nguiButtonHandle.SetNormal();
           }
           if (_buttonTitle != null)
           {
               _buttonTitle.transform.localPosition = _defaultLabelPosition;
               LabelScale(1.0f);
           }
       }       
   }
   public void SetPressed()
   {
       if (IsOnPressed)
       {
           if (_nguiButtonHandle != null)
           {
               _nguiButtonHandle.SetPress();
           }
           if (_buttonTitle != null)
           {
               _buttonTitle.transform.localPosition = PressedLabelPosition;
               LabelScale(PressedLabelScale);
           }
       }
   }

    #region Unity Frame Function

    void Awake()
    {
        if (IsOnPressed)
        {
             _nguiButtonHandle = gameObject.GetComponent<UIButtonHandle>();
            _buttonTitle = gameObject.GetComponentInChildren<UILabel>();
            // Needs a UILabel on this object or a child. Its position, font size and size are
            // saved once as the defaults that SetNormal and LabelScale return to.
            _defaultLabelPosition = _buttonTitle.transform.localPosition;
            _defaultLabelFontSize = _buttonTitle.fontSize;
            _defaultLabelDimensions = new Vector2(_buttonTitle.width, _buttonTitle.height);
        }
    }

    void Start()
    {
        _jellyTweenScale = gameObject.GetComponent<TweenScale>();
        _originalScale = transform.localScale;
        // The tween's inspector target and duration are saved once here, because OnPress
        // overwrites both on the tween each time.
        _jellyScale = _jellyTweenScale.to;
        _jellyScaleDuration = _jellyTweenScale.duration;
    }

    void OnDestroy()
    {
      
    }

    void OnEnable()
    {
      

    }

    void OnDisable()
    {
      
    }

    #endregion

    #region Unity Event Function
    /// <summary>
    /// NGUI press event, also called by ClickCutScenePlayer and by CutSceneCoroutine.
    /// </summary>
    void OnPress(bool isPressed)
    {
        if (isPressed)
        {
            _jellyTweenScale.@from = _originalScale;
            _jellyTweenScale.to = _jellyScale;
            _jellyTweenScale.duration = _jellyScaleDuration;
            // Each curve value is the blend factor from the original scale toward the saved jelly
            // scale. With 1 and 1.1, the button dips to about 0.98 at 10% of the duration,
            // overshoots to about 1.12 at half, and settles at 1.1 by 70%.
            AnimationCurve aniCurve = new AnimationCurve();
            aniCurve.AddKey( new Keyframe( 0f, 0f)  { outTangent = -2.5f} );
            aniCurve.AddKey(new Keyframe(0.1f, -.2f) { inTangent = 0f, outTangent = 0f });
            aniCurve.AddKey(new Keyframe(.5f, 1.2f) { outTangent = 0f });
            aniCurve.AddKey(new Keyframe(.7f, 1f) { inTangent = -1.5f });
            _jellyTweenScale.animationCurve = aniCurve;
            _jellyTweenScale.ResetToBeginning();

            _jellyTweenScale.PlayForward();
        }
        else
        {
            // Starts from the current scale, so a release mid-bounce eases from where it is
            // instead of jumping.
            _jellyTweenScale.@from = transform.localScale;
            _jellyTweenScale.to = _originalScale;
            _jellyTweenScale.duration = RecoverDuration;
            AnimationCurve aniCurve = new AnimationCurve();
            // A straight rise from 0 to 1, so the return is linear over RecoverDuration.
            aniCurve.AddKey(new Keyframe(0f, 0f) { outTangent = 1f });
            aniCurve.AddKey(new Keyframe(1f, 1f) { inTangent = 1f });

            _jellyTweenScale.animationCurve = aniCurve;
            _jellyTweenScale.ResetToBeginning();

            _jellyTweenScale.PlayForward();

            _isCutScenePlaying = false;
        }
    }

    #endregion

    IEnumerator CutSceneCoroutine(float seconds)
    {
        yield return new WaitForSeconds(seconds);

        OnPress(false);
    }


    void LabelScale(float value)
    {
        // Scales from the saved defaults, not the current values, so repeated calls do not
        // compound. (int) truncates: font 25 at 1.2 gives 30, and 15 at 1.3 gives 19.
        _buttonTitle.fontSize = (int)(_defaultLabelFontSize * value);

        _buttonTitle.SetDimensions( (int)(_defaultLabelDimensions.x * value),(int)(_defaultLabelDimensions.y * value));
    }
}
