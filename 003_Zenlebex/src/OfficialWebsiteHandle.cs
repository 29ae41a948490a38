/*
 * Sets the child label to a localized message and wires a button that opens a fixed web page
 * through Application.OpenURL; OnDestroy removes the click handler again.
 */
using UnityEngine;

public class OfficialWebsiteHandle : MonoBehaviour {

	public GameObject OfficialWebsiteButtonGameObject;

	// Use this for initialization
	void Start () {
		UILabel uiLabel = gameObject.GetComponentInChildren<UILabel>();
		uiLabel.text = UIUtil.GetUILocalizeMsg( 110u );
		UIEventListener.Get(OfficialWebsiteButtonGameObject).onClick += OfficialWebsiteButtonOnClick;
	}
    
	void OnDestroy()
	{
		UIEventListener.Get(OfficialWebsiteButtonGameObject).onClick -= OfficialWebsiteButtonOnClick;
	}

	private void OfficialWebsiteButtonOnClick(GameObject gameObject)
	{
		string url = string.Empty;
		url = "http://www.gamestudio.example/app/understory/";
		Application.OpenURL(url);
	}
}
