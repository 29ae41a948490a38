/*
 * Runs the revive prompt during PVE play. Each time the panel is enabled, it compares the player's
 * mall points with a fixed cost of 5, shows the matching confirm button and starts a Timer whose
 * current value is written to a label every frame. The prompt closes in one of three ways: confirm
 * sends a paid revival request, while cancel and the timer's TimeOut callback both hide the panel
 * and end the game.
 */
using UnityEngine;

public class ReviveConfirmHandle : MonoBehaviour
{	
	public UILabel ResurrectionCountingTime_NumberDynamicLabel;
	
	public UILabel MallPoint_Label;
	public UILabel NeedMallPoint_Label;
	
	public GameObject ConfirmSuccess_JellyButton;
	public GameObject ConfirmFail_JellyButton;
	public GameObject Cancel_JellyButton;
	
	private ulong _needMallPoint = 5;
	
	private Timer _timer;
	private Color _defaultColor;
	
	#region Singleton
	private static ReviveConfirmHandle _instance;
	
	public static ReviveConfirmHandle Instance
	{
		get
		{
			// The first access fetches the component from the UI manager's panel and deactivates
			// that panel. Later reads reuse the cached instance.
			if (_instance == null)
			{
				GameObject go = UIManager.Instance.GetPanel(UIManager.UIPanelType.InGame_PVEDrawingBox);
	
	       		_instance = go.GetComponent<ReviveConfirmHandle>();
				go.SetActive(false);
			}		

			return _instance;
		}
	}
	#endregion
	
	private void Awake()
	{
		UIEventListener.Get(ConfirmSuccess_JellyButton).onClick += OnConfirmButtonClick;
		UIEventListener.Get(Cancel_JellyButton).onClick += OnCancelButtonClick;
		
		// Captured before OnEnable can turn the label red, so the colour can be restored when the
		// player later has enough points.
		_defaultColor = MallPoint_Label.color;
	}
	
	private void OnDestroy()
	{
		UIEventListener.Get(ConfirmSuccess_JellyButton).onClick -= OnConfirmButtonClick;
		UIEventListener.Get(Cancel_JellyButton).onClick -= OnCancelButtonClick;
	}
	
	private void OnEnable()
	{
		// A new timer is made on every enable and destroyed in OnDisable, so each opening starts
		// from 10 again.
		_timer = new Timer(Timer.TimerType.Reciprocal, 10, TimeOut);
		
		// Example: with 3 points against a cost of 5, the fail button shows and the count turns
		// red. With 5 or more points, the confirm button shows.
		if (Server.Agent.MallPoint >= _needMallPoint)
		{
			ConfirmSuccess_JellyButton.SetActive(true);
			ConfirmFail_JellyButton.SetActive(false);
			MallPoint_Label.color = _defaultColor;
		}
		else
		{	
			ConfirmSuccess_JellyButton.SetActive(false);
			ConfirmFail_JellyButton.SetActive(true);
			MallPoint_Label.color = Color.red;
		}
		
		MallPoint_Label.text = Server.Agent.MallPoint.ToString();
		NeedMallPoint_Label.text = _needMallPoint.ToString();
		
		_timer.StartTimer();
	}
	
	private void OnDisable()
	{
		_timer.Destroy();
	}
	
	private void OnConfirmButtonClick(GameObject button)
	{
		UIManager.Instance.SetPanelVisible(UIManager.UIPanelType.InGame_PVEResurrection, false);
		// The panel hides before the server replies. Characters revive only on success, and a
		// failure ends the match.
		Server.LobbyView.Agent.ReqRevival(_needMallPoint, (success) => 
		{
			if (success)
			{
				GameNetwork.PVETeam.ReviveAllChar();
			}
			else
			{
				EndGame();
			}
		});
	}
	
	private void OnCancelButtonClick(GameObject button)
	{
		UIManager.Instance.SetPanelVisible(UIManager.UIPanelType.InGame_PVEResurrection, false);
		EndGame();
	}
	
	private void Update()
	{
		ResurrectionCountingTime_NumberDynamicLabel.text = _timer.CurrentTime.ToString();
	}
	
	/// <summary>
	/// Called by the timer when it runs out. It ends the game the same way cancel does.
	/// </summary>
	private void TimeOut(object param)
	{
		UIManager.Instance.SetPanelVisible(UIManager.UIPanelType.InGame_PVEResurrection, false);
		EndGame();
	}
	
	private void EndGame()
	{
		GameNetwork.EndGame();
	}
}
