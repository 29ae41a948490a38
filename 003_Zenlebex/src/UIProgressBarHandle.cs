/*
 * Wraps an NGUI progress bar. It swaps background and foreground sprites, moves every ColorSlider
 * to a fraction, and writes either a percentage or caller-supplied text into ValueLabel. The
 * SetRatio overloads also hide the sliders at zero and show them otherwise, through
 * SetSliderVisible.
 */
using UnityEngine;

public class UIProgressBarHandle : MonoBehaviour
{
    public UISprite BackgroundSprite;
    public UISprite ForegroundSprite;
    public UILabel ValueLabel;
	public GameObject ValueLabelGameObject;
     /// <summary>
     /// Every setter writes the same value to all entries, while Value reads only the first.
     /// </summary>
     public UISlider[] ColorSlider = new UISlider[2];

     public float Value { get { return ColorSlider[0].value; } }

    public void SetProgressBarBackground(string spriteName)
    {
        BackgroundSprite.spriteName = spriteName;
    }

    public void SetProgressBarBackground(UIAtlas atlas, string spriteName)
    {
        BackgroundSprite.atlas = atlas;
        BackgroundSprite.spriteName = spriteName;
    }

    public void SetProgressBarForeground(string spriteName)
    {
        ForegroundSprite.spriteName = spriteName;
    }

    public void SetProgressBarForeground(UIAtlas atlas, string spriteName)
    {
        ForegroundSprite.atlas = atlas;
        ForegroundSprite.spriteName = spriteName;
    }

    public void SetProgressBarTexture(string backgroundSpriteName, string foregroundSpriteName)
    {
        BackgroundSprite.spriteName = backgroundSpriteName;
        ForegroundSprite.spriteName = foregroundSpriteName;
    }

    public void SetProgressBarTexture(UIAtlas atlas, string backgroundSpriteName, string foregroundSpriteName)
    {
        BackgroundSprite.atlas = atlas;
        BackgroundSprite.spriteName = backgroundSpriteName;
        ForegroundSprite.atlas = atlas;
        ForegroundSprite.spriteName = foregroundSpriteName;
    }

    public void SetSliderVisible(bool isVisible)
    {
        for (int i = 0; i < ColorSlider.Length; i++)
        {
            float targetValue = ColorSlider[i].alpha;
            // Alpha is written only when it differs from the target, which is either fully shown
            // or fully hidden.
            if (isVisible && targetValue != 1)
            {
                ColorSlider[i].alpha = 1;
            }
            else if (isVisible == false && targetValue != 0)
            {
                ColorSlider[i].alpha = 0;
            }
        }
    }

    /// <summary>
    /// Label text is truncated, not rounded, to two decimals: 0.12345f gives "12.34%", 0.5f gives
    /// "50.00%", in every culture.
    /// </summary>
    public void SetPercentage(float value)
    {
        for (int i = 0; i < ColorSlider.Length; i++)
        {
            ColorSlider[i].value = value;
        }

        // Worked: 0.5f gives 50, which formats with no point, so the first branch appends .00.
        // 0.125f gives 12.5, and the one-digit branch pads it to 12.50.
        double percentage = value * 100;
        string percentageStr = "";
        // The custom format never uses exponent notation, and the invariant culture guarantees the
        // '.' separator that the split relies on.
        string[] percentageStrSplit = percentage.ToString("0.##########", System.Globalization.CultureInfo.InvariantCulture).Split('.');

        if (percentageStrSplit.Length == 1)
        {
            percentageStr = percentageStrSplit[0] + ".00";
        }
        else
        {
            char[] tmpStr = percentageStrSplit[1].ToCharArray();
            if (tmpStr.Length >= 2)
            {
                percentageStr = percentageStrSplit[0] + "." + tmpStr[0] + tmpStr[1];
            }
            else if (tmpStr.Length == 1)
            {
                percentageStr = percentageStrSplit[0] + "." + tmpStr[0] + "0";
            }
            else
            {
                percentageStr = percentageStrSplit[0] + ".00";
            }
        }
        ValueLabel.text = percentageStr + "%";
    }

    public void SetPercentage(float nowValue, float maxValue)
    {
        // The fraction is nowValue over maxValue: 30 of 120 gives 0.25 and shows 25.00%.
        float value = nowValue / maxValue;
        SetPercentage(value);
    }

    public void SetRatio(float nowValue, float maxValue)
    {
        float value = nowValue / maxValue;
        for (int i = 0; i < ColorSlider.Length; i++)
        {
            ColorSlider[i].value = value;
        }

        // Only an exact zero hides the sliders. Any other value shows them.
        if (nowValue == 0.0f)
        {
            SetSliderVisible(false);
        }
		else
        {
            SetSliderVisible(true);
        }
    }

    public void SetRatio(float nowValue, float maxValue, string valueText)
    {
        float value = nowValue / maxValue;

        for (int i = 0; i < ColorSlider.Length; i++)
        {
            ColorSlider[i].value = value;
        }

        // Same as the overload above, but the label shows valueText instead of being left
        // unchanged.
        ValueLabel.text = valueText;

        if (nowValue == 0.0f)
        {
            SetSliderVisible(false);
        }
        else
        {
            SetSliderVisible(true);
        }
    }

    public void SetText(string text)
    {
        ValueLabel.text = text;
    }

	public void SetLabelVisible(bool visible)
	{
		// Toggles the label's GameObject rather than clearing its text.
		ValueLabelGameObject.SetActive(visible);
	}
}
