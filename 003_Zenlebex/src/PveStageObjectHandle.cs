/*
 * Fills one list entry from a BasePveStage and forwards its enter and pass-ticket clicks to the
 * PveStageHandle singleton, along with the stage stored by the last Init. Init has to run before a
 * click, because both handlers pass _stage as stored. Data that is not a BasePveStage only
 * activates the entry and leaves the previous labels and stage in place.
 */
using UnityEngine;

/// <summary>
/// One level of the stage select list: progress name, energy cost, best time, lock and new marks,
/// an enter button and, when the level offers it, a pass-ticket button.
/// </summary>
public class PveStageObjectHandle : UILoopScrollItem
{
    public UILabel LevelProgressLabel;
    public UILabel CostEnergyLabel;
    public UILabel BestTimeLabel;
    public GameObject LockMask;
    public GameObject NewMark;
    public GameObject EnterButton;
    public GameObject PassTicketButton;

    /// <summary>
    /// Replaced by each Init that receives a BasePveStage; both click handlers read it.
    /// </summary>
    private BasePveStage _stage;

    public override void Init(object data)
    {
        GameObject.SetActive(true);
        if (data is BasePveStage)
        {
            _stage = (BasePveStage)data;
            LevelProgressLabel.text = _stage.LevelProgress;
            CostEnergyLabel.text = _stage.CostEnergy.ToString();
            BestTimeLabel.text = _stage.BestTime;
            LockMask.SetActive(_stage.IsLocked);
            NewMark.SetActive(_stage.IsNewStage);
            EnterButton.SetActive(!_stage.IsLocked);
            // The pass-ticket button needs both an unlocked level and the stage's own flag, while
            // a locked level hides both buttons and shows the lock mask.
            PassTicketButton.SetActive(!_stage.IsLocked && _stage.IsPassTicketShow);
        }
    }

    void Start()
    {
        UIEventListener.Get(EnterButton).onClick += EnterButtonOnClick;
        UIEventListener.Get(PassTicketButton).onClick += PassTicketButtonOnClick;
    }

    void OnDestroy()
    {
        UIEventListener.Get(EnterButton).onClick -= EnterButtonOnClick;
        UIEventListener.Get(PassTicketButton).onClick -= PassTicketButtonOnClick;
    }

    private void EnterButtonOnClick(GameObject go)
    {
        PveStageHandle.Instance.EnterStage(_stage);
    }

    private void PassTicketButtonOnClick(GameObject go)
    {
        PveStageHandle.Instance.UsePassTicket(_stage);
    }
}
