/*
 * Creates the login center, official website and common confirm window panels on Awake, and keeps
 * the confirm window hidden until it is needed.
 */
using UnityEngine;

public class LoginUIManager : MonoBehaviour 
{
	private void Awake()
	{
		UIManager.Instance.CreatePanel(UIManager.UIPanelType.Login_Center);
		UIManager.Instance.CreatePanel(UIManager.UIPanelType.Login_OfficalWebsite);
		UIManager.Instance.CreatePanel(UIManager.UIPanelType.Common_ConfirmWindows);
		UIManager.Instance.SetPanelVisible(UIManager.UIPanelType.Common_ConfirmWindows, false);
	}

	// Use this for initialization
	void Start()
	{

	}
}
