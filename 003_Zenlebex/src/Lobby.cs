/*
 * Draws a red "Lobby" label on every GUI pass.
 */
using UnityEngine;

public class Lobby : MonoBehaviour {
	private void OnGUI() {
		GUI.color = Color.red;
		GUILayout.Label("Lobby");
	}
}
