/*
 * Shows one message with an optional confirm button. OpenWindow sets both texts, hides the button
 * when its text is empty or "0", stores the callback and activates the window. A click closes the
 * window and runs the callback at most once. CloseWindow also runs whenever UpdateVersion raises
 * CloseUIHandle; it blanks the texts and shows the button again for the next opening.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using Zenlebex.Framework;

public class UpdateVersionWindow : MonoBehaviour {

	[SerializeField]
	private Text    _description;
	[SerializeField]
	private Button  _confirmBtn;
	[SerializeField]
	private Text    _confirmBtnText;

	private Action  OnClickConfirmHandler;

	public void OpenWindow(string description, string btnText, Action clickBtnCallback = null)
	{
        _description.text   = description;
        _confirmBtnText.text= btnText;
        _confirmBtn.gameObject.SetActive(!string.IsNullOrEmpty(btnText) && btnText != "0");
		OnClickConfirmHandler = clickBtnCallback;
		
		this.gameObject.SetActive(true);
	}

	protected void Awake()
	{
		UpdateVersion.CloseUIHandle += CloseWindow;
		_confirmBtn.onClick.AddListener(OnClickBtn);
	}

	protected void OnDestroy()
	{
		UpdateVersion.CloseUIHandle -= CloseWindow;
		_confirmBtn.onClick.RemoveListener(OnClickBtn);
	}

	private void OnClickBtn()
	{
        Debug.Log(string.Format("<color=lime>[OnClickButton]</color>"));

		// Closing first lets a callback that reopens the window, such as a retry, leave it open.
		CloseWindow();

		if(OnClickConfirmHandler != null)
		{
			Action handler = OnClickConfirmHandler;
			// The handler is cleared before it fires, so each opening of the window invokes it at
			// most once.
			OnClickConfirmHandler = null;
			handler();
		}
	}

	private void CloseWindow()
	{
		_confirmBtnText.text = string.Empty;
		_description.text = string.Empty;
		_confirmBtn.gameObject.SetActive(true);
		this.gameObject.SetActive(false);
	}
}
