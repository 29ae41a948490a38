/*
 * Waits for a first touch that begins or moves, then requests one scene change to the login or
 * standalone controller, chosen by ConfigManager.IsStandalone.
 */
using UnityEngine;
using Zenlebex.Framework;

public class Openning : MonoBehaviour {
	private bool _isChanging;

	private void Start() {
	}

	private void Update() {
		if (Input.touchCount <= 0) {
			return;
		}
		Touch touch = Input.GetTouch(0);
		if (touch.phase == TouchPhase.Moved || touch.phase == TouchPhase.Began) {
			// _isChanging is never cleared, so later touches request no further scene change.
			if (!_isChanging) {
				_isChanging = true;
				ChangeScene();
			}
		}
	}

	private void OnGUI() {
		GUI.color = Color.red;
		GUILayout.Label("Press Esc to Continue.");
	}

	private void ChangeScene() {
		if (!ConfigManager.IsStandalone) {
			SceneManager.ChangeScene("LoginScene_Controller", ConfigManager.Scene, "Loading");
		} else {
			SceneManager.ChangeScene("Standalone_Controller", ConfigManager.Scene, "Loading");
		}
	}
}
