/*
 * Debug panel that lets a tester enter or end a game, move to the next scene, change time scale
 * and camera preset, set or clear event flags, and revive or kill the local player. Awake hooks
 * each button's NGUI click to one handler. Each handler reads its numeric input from a label as
 * text and forwards it to GameNetwork, StageManager, Time or the local player's CameraController.
 * None of the handlers keep state of their own.
 */
using UnityEngine;

public class DebugUIHandle : MonoBehaviour {

    public UILabel LevelModeIDLabel;
    public GameObject EnterGameButtonGameObject;
    public GameObject NextGameButtonGameObject;
    public GameObject EndGameButtonGameObject;
    public UILabel SpeedLabel;
    public GameObject SetSpeedButtonGameObject;
    public UILabel CameraLabel;
    public GameObject SetCameraButtonGameObject;
    public UILabel FlagIDLabel;
    public UIToggle FlagValueToggle;
    public GameObject SetFlagButtonGameObject;
    public GameObject ResetFlagButtonGameObject;
    public GameObject ReviveButtonGameObject;
    public GameObject DeathButtonGameObject;

    // Use this for initialization
    void Awake () {
        // These handlers are registered in Awake, so all button fields must be assigned in the
        // inspector before the object wakes.
        UIEventListener.Get(EnterGameButtonGameObject).onClick += EnterGameButtonClick;
        UIEventListener.Get(NextGameButtonGameObject).onClick += NextGameButtonClick;
        UIEventListener.Get(EndGameButtonGameObject).onClick += EndGameButtonClick;
        UIEventListener.Get(SetSpeedButtonGameObject).onClick += SetSpeedButtonClick;
        UIEventListener.Get(SetCameraButtonGameObject).onClick += SetCameraButtonClick;
        UIEventListener.Get(SetFlagButtonGameObject).onClick += SetFlagButtonClick;
        UIEventListener.Get(ResetFlagButtonGameObject).onClick += ResetFlagButtonClick;
        UIEventListener.Get(ReviveButtonGameObject).onClick += ReviveButtonClick;
        UIEventListener.Get(DeathButtonGameObject).onClick += DeathButtonClick;
        // Shows the current time scale so the speed label starts from the value that is really in
        // effect.
        SpeedLabel.text = Time.timeScale.ToString();
    }

    /// <summary>
    /// EnterGameButton按下
    /// </summary>
    void EnterGameButtonClick(GameObject gameObject) {
        uint teamSlot = 0;
        // The label text must be a plain integer; int.Parse throws otherwise. The team slot and
        // the last argument are fixed at zero.
        GameNetwork.EnterGame(int.Parse(LevelModeIDLabel.text), teamSlot, 0);
    }

    /// <summary>
    /// NextGameButton按下
    /// </summary>
    void NextGameButtonClick(GameObject gameObject) {
        StageManager.NextScene();
    }

    /// <summary>
    /// EndGameButton按下
    /// </summary>
    void EndGameButtonClick(GameObject gameObject) {
        GameNetwork.EndGame();
    }

    /// <summary>
    /// SetSpeed按下
    /// </summary>
    void SetSpeedButtonClick(GameObject gameObject) {
        // float.Parse reads the label, so "0.5" halves game speed and "0" stops scaled time.
        Time.timeScale = float.Parse(SpeedLabel.text);
    }

    /// <summary>
    /// SetCamera按下
    /// </summary>
    void SetCameraButtonClick(GameObject gameObject) {
        // The camera script is looked up on the local player's object; if it has none, the click
        // does nothing.
        CameraController cameraController = GameNetwork.LocalPlayerComponent.GetComponent<CameraController>();
        if(cameraController != null){
            cameraController.CameraSetNum = int.Parse(CameraLabel.text);
        }
    }

    /// <summary>
    /// 設置Flag
    /// </summary>
    void SetFlagButtonClick(GameObject gameObject) {
        // The flag ID comes from the label and its new value from the toggle's current state.
        GameNetwork.LocalPlayer.SetEventFlag(int.Parse(FlagIDLabel.text), FlagValueToggle.value);
    }

    /// <summary>
    /// 功能按鈕：角色復活
    /// </summary>
    void ReviveButtonClick(GameObject gameObject) {
        GameNetwork.LocalPlayer.OnRevive();
    }

    /// <summary>
    /// 功能按鈕：角色死亡
    /// </summary>
    /// <param name="gameObject">Game object.</param>
    void DeathButtonClick(GameObject gameObject) {
        // Setting HP straight to zero makes the local player die without any damage being dealt.
        GameNetwork.LocalPlayer.HP = 0;
    }

    /// <summary>
    /// 功能按鈕：清除全部事件旗標
    /// </summary>
    /// <param name="gameObject">Game object.</param>
    void ResetFlagButtonClick(GameObject gameObject) {
        GameNetwork.LocalPlayer.ResetEventFlag();
    }
}
