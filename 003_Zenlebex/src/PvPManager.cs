/*
 * Keeps the PvP defence troop index in a lazily created singleton. Requests go out through
 * GameNetwork.InitRetry, and the Agent responses subscribed in the constructor commit the index,
 * then run and reset the queued callbacks.
 */
using System;
using Zenlebex.Framework.Logging;
using static Server;

public class PvPManager {
    private static PvPManager _instance;

    /// <summary>
    /// -1 means the bound index is not yet known, and GetBindPveIndexFromServer only asks the
    /// server in that state.
    /// </summary>
    private int _bindPveIndex = -1;
    /// <summary>
    /// Holds the requested index until the set response reports success, after which it goes back
    /// to -1.
    /// </summary>
    private int _tmpIndex = -1;

    public PvPManager() {
        if (_instance != null) {
            throw new Exception("PvPManager is singleton. Do not create it directly.");
        }

        Agent.OnResSetPvPTroop += SetBindInexCallback;
        Agent.OnResGetPvPTroop += OnBindIndexChange;
    }

    private static Action _setBindIndexCallback = () => {};
    private static Action _onPvpBindPveIndexChange = () => {};

    public static PvPManager Instance {
        get {
            if (_instance == null) {
                _instance = new PvPManager();
            }

            return _instance;
        }
    }

    public bool BeRankChallenge { get; set; }

    public static int PvpBindPveIndex {
        get {
            return Instance._bindPveIndex;
        }
        private set {
            Instance._bindPveIndex = value;
        }
    }

    public static void SetPvpBindPveIndex(int index, Action callback) {
        // Accepts 0 through DefaultTeamNum - 1; with DefaultTeamNum 3, indexes 0 to 2 pass and 3
        // is only logged.
        if (index >= 0 && index <= PvEManager.DefaultTeamNum - 1) {
            if (callback != null) {
                _setBindIndexCallback += callback;
            }

            Instance._tmpIndex = index;

            GameNetwork.InitRetry(() => {
                Agent.ReqSetPvPTroop((byte) index);
            });
        } else {
            CommonLogger.Warn("[PvPManager.SetPvpBindPveIndex] troop index can't over range.");
        }
    }

    public static void GetBindPveIndexFromServer(Action callback) {
        // A known index skips the request and runs the callback at once.
        if (PvpBindPveIndex == -1) {
            if (callback != null) {
                _onPvpBindPveIndexChange += callback;
            }

            GameNetwork.InitRetry(() => {
                Agent.ReqGetPvPTroop();
            });
        } else if (callback != null) {
            callback();
        }
    }

    private void SetBindInexCallback(bool isSuccess) {
        GameNetwork.DeInit();

        // On failure the bound index and the queued callbacks stay as they are, so those callbacks
        // run after a later successful set.
        if (isSuccess) {
            PvpBindPveIndex = _tmpIndex;
            _tmpIndex = -1;

            _setBindIndexCallback();
            // Replacing the delegate with an empty one keeps callbacks already run from being
            // invoked by the next response.
            _setBindIndexCallback = () => {};
        } else {
            CommonLogger.Warn("[PvPManager.SetBindInexCallback] bind pvp def troop fail!");
        }
    }

    private void OnBindIndexChange(bool isSuccess, byte index) {
        GameNetwork.DeInit();

        if (isSuccess) {
            PvpBindPveIndex = index;

            _onPvpBindPveIndexChange();
            _onPvpBindPveIndexChange = () => {};
        } else {
            CommonLogger.Warn("[PvPManager.SetBindInexCallback] receive bind pvp def troop fail!");
        }
    }
}
