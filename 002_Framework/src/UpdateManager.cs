using Zenlebex.Sqs.Common;

/// <summary>
/// The game's per-frame tick: LMOGameSystem calls Update each frame, and once Init has run every
/// listener gets the game time's delta. CurrentTime is TimeService's game time.
/// </summary>
public class UpdateManager
{
    public delegate void UpdateHandler(float delta);

    private static UpdateManager _instance;

    public static UpdateManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new UpdateManager();
            }
            return _instance;
        }
    }

    public event UpdateHandler OnUpdateEvent;

    private bool _isInit;

    public float CurrentTime
    {
        get { return TimeService.CurrentGameTime; }
    }

    public void Init()
    {
        _isInit = true;
    }

    public void Update()
    {
        if (_isInit && OnUpdateEvent != null)
        {
            OnUpdateEvent(TimeService.GameDeltaTime);
        }
    }
}
