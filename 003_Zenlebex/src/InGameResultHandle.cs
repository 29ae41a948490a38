/*
 * Shows the win or lose object on the result panel and keeps a callback that OnCutsceneFinished
 * runs once.
 */
using UnityEngine;

public class InGameResultHandle : MonoBehaviour 
{
	public GameObject Win;
	public GameObject Lose;

	private System.Action _onCutsceneFinished;

	private static InGameResultHandle _instance;
	public static InGameResultHandle Instance
	{
		get
		{
			if(_instance == null)
			{
				// When Awake has not set the instance yet, it is taken from the InGame_ButtonLeft
				// panel, which is then deactivated until PlayResult shows it.
				GameObject panelRootUI = UIManager.Instance.GetPanel(UIManager.UIPanelType.InGame_ButtonLeft);
				_instance = panelRootUI.GetComponent<InGameResultHandle>();
                panelRootUI.SetActive(false);
			}
			return _instance;
		}
	}

	public void PlayResult(bool isWin, System.Action finishCallback)
	{
		// A null callback leaves any earlier callback in place.
		if (finishCallback != null)
		{
			_onCutsceneFinished = finishCallback;
		}

		if ( this.gameObject.activeSelf == false)
		{
			this.gameObject.SetActive(true);
		}

		if ( isWin == true )
		{
			Win.SetActive(true);
		}
		else
		{
			Lose.SetActive(true);
		}
	}

	public void OnCutsceneFinished()
	{
		if (_onCutsceneFinished != null)
		{
			_onCutsceneFinished();
			// Cleared after running, so each stored callback fires at most once.
			_onCutsceneFinished = null;
		}
	}

	void Awake()
	{
		_instance = this;
	}

	// Use this for initialization
	void Start () 
	{
	
	}
	
	// Update is called once per frame
	void Update () 
	{
	
	}
}
