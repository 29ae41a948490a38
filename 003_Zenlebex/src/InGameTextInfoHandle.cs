/*
 * Shows a text banner that fades in, holds, fades out on game time, then runs EndInfoHandler once
 * and deactivates itself. Create spawns the panel under the center designer UI root.
 */
using UnityEngine;
using Zenlebex.Sqs.Common;

public class InGameTextInfoHandle : MonoBehaviour 
{
	public UIPanel TextInfoPanel;
	public UILabel MainTextLabel;
	public UILabel ShadowTextLabel;

	public float FadeInTime = 0.5f;
	public float StayTime = 1.0f;
	public float FadeOutTime = 0.5f;

	private float _fadeInTime;
	private float _stayTime;
	private float _fadeOutTime;

	private float _timer;

	public System.Action EndInfoHandler;

	void Start () 
	{
		_fadeInTime = FadeInTime;
		// Converts durations into cumulative end times. With 0.5, 1.0 and 0.5 seconds, the
		// thresholds are 0.5, 1.5 and 2.0.
		_stayTime = _fadeInTime + StayTime;
		_fadeOutTime = _stayTime + FadeOutTime;

		_timer = 0;
	}
	
	void Update () 
	{
		if(_timer < _fadeInTime)
		{
			float alpha = _timer / _fadeInTime;
			TextInfoPanel.alpha = alpha;
		}
		else if(_timer >= _stayTime)
		{
			if(_timer < _fadeOutTime)
			{
				// Alpha falls linearly toward 0; with the defaults, a timer of 1.75 gives (2.0 −
				// 1.75) / 0.5 = 0.5.
				float alpha = (_fadeOutTime - _timer) / FadeOutTime;
				TextInfoPanel.alpha = alpha;
			}
			else
			{
				if (EndInfoHandler != null)
				{
					EndInfoHandler();
					EndInfoHandler = null;
				}
				this.gameObject.SetActive(false);
			}
		}

		// The timer advances after it is checked, so the first frame shows alpha 0.
		_timer += Zenlebex.Sqs.Common.TimeService.GameDeltaTime;
	}

	public void SetText(string text)
	{
		MainTextLabel.text = text;
		ShadowTextLabel.text = text;
	}

	public static InGameTextInfoHandle Create()
	{
		// create the new item.
		string charPath = "InGame/InGameTextInfo_Panel";
		Vector3 CharPos = Vector3.zero;

		GameObject newObj = UIManager.SpawnUI(charPath);
		if (newObj == null)
		{
			return null;
		}

		UIManager.Instance.SetParent(newObj, UIManager.Instance.Camera1DesignerUIRootCenter, CharPos);

		return newObj.GetComponent<InGameTextInfoHandle>();
	}
}
