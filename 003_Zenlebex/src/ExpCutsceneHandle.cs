/*
 * Animates an experience bar from a start level and fraction to an end level and fraction, then
 * runs a callback. Before PlayCutscene, callers set the stars, the start percentage (which also
 * draws the bar at once), the end percentage and the levels, because Fill reads those fields when
 * it starts. Fill then advances the bar a frame at a time and updates the level label at each
 * wrap.
 */
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Enhance experience cutscene: fills the bar from the start percentage to the end percentage,
/// wrapping once per gained level, then calls back.
/// </summary>
public class ExpCutsceneHandle : MonoBehaviour
{
    public UIProgressBarHandle ExpBar;
    public UILabel LevelLabel;
    public GameObject[] StarGameObject = new GameObject[5];
    /// <summary>
    /// Seconds for one full bar.
    /// </summary>
    public float FillDuration = 0.5f;

    private Vector3 _starStartPos = new Vector3(-1, -48, 0);
    private const float _starsXPerStep = -10.0f;
    private float _startPercentage;
    private float _endPercentage;
    private int _startLv;
    private int _endLv;

    public void SetStar(int stars)
    {
        UIUtil.SetStarNumber(stars, _starStartPos, _starsXPerStep, ref StarGameObject);
    }

    public void SetStartPercentage(float value)
    {
        _startPercentage = value;
        ExpBar.SetPercentage(value);
    }

    public void SetEndPercentage(float value)
    {
        _endPercentage = value;
    }

    public void SetLvData(int startLv, int endLv)
    {
        _startLv = startLv;
        _endLv = endLv;
        LevelLabel.text = UICommon.Instance.String_Level + startLv.ToString();
    }

    public void PlayCutscene(Action onFinished)
    {
        StartCoroutine(Fill(onFinished));
    }

    private IEnumerator Fill(Action onFinished)
    {
        int level = _startLv;
        float value = _startPercentage;
        // With FillDuration 0.5, going from level 3 at 0.8 to level 4 at 0.25, the bar reaches 1
        // after about 0.1 s, resets to 0 and shows level 4, then stops at 0.25 about 0.125 s
        // later.
        while (level < _endLv || value < _endPercentage)
        {
            value += Time.deltaTime / FillDuration;
            if (level < _endLv && value >= 1f)
            {
                value = 0f;
                level++;
                LevelLabel.text = UICommon.Instance.String_Level + level.ToString();
            }
            else if (level == _endLv && value > _endPercentage)
            {
                value = _endPercentage;
            }
            ExpBar.SetPercentage(value);
            yield return null;
        }
        onFinished();
    }
}
