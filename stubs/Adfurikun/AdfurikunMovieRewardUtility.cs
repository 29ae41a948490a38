// Stand-in for the Adfurikun video-ad SDK (movie reward): a movie is always ready, plays nothing,
// and is reported watched to its end at once.
public class AdfurikunMovieRewardUtility
{
    private static AdfurikunMovieRewardUtility _instance;

    public static AdfurikunMovieRewardUtility instance
    {
        get { return _instance ?? (_instance = new AdfurikunMovieRewardUtility()); }
    }

    /// <summary>The last playback state: "PrepareSuccess" when ready, "FinishedPlaying" after a movie.</summary>
    public string SState { get; private set; }

    private AdfurikunMovieRewardUtility()
    {
        SState = "PrepareSuccess";
    }

    public bool isPreparedMovieReward()
    {
        return true;
    }

    public void playMovieReward()
    {
        SState = "FinishedPlaying";
    }

    public void reloadMovieReward()
    {
        SState = "PrepareSuccess";
    }
}
