/*
 * Once PvEManager is initialised, fetches the player's PvE record from the server, opens the stage
 * list on the stage that holds the chosen level and scrolls to that level; a level of -1 means the
 * best record.
 */
using Zenlebex.Framework;
using Zenlebex.Sqs.Common;

public class PveStageController
{
    private static PveStageController _instance;

    private static PveStageController Instance
    {
        get
        {
            if (_instance == null)
                _instance = new PveStageController();
            return _instance;
        }
    }

    public static void OpenPveStageUI(int levelIndex = -1)
    {
        if (PvEManager.IsInit)
        {
            // The tab handler is assigned and the jump made only inside the server callback, after
            // BestRecord is available.
            PvEManager.GetPveRecordFromServer(() => {
                if (levelIndex == -1) //for client loading
                {
                    levelIndex = PvEManager.BestRecord;
                }

                PveStageHandle.Instance.TabOnClick = Instance.TabOnClick;
                JumpToSpecifyPve(levelIndex);
            });
        }
    }

    private void TabOnClick(int i)
    {
        // Tabs count from 0 but stage lists from 1, hence i + 1.
        PveStageHandle.Instance.SetScrollViewData(PvEManager.GetPvEStageList(i + 1));
    }

    // 根据阶段跳转至正确页数
    private static void JumpToSpecifyPve(int levelIndex)
    {
        //获取关卡所属阶
        int stageIndex = PvEManager.GetStageIndex(levelIndex);

        //隐藏除了此阶之外的阶
        PveStageHandle.Instance.OpenStageListUI(stageIndex - 1);

        //阶内关卡，定位
        int i = levelIndex % PvEManager.GetPvEStageList(stageIndex).Count;
        // Example: with 10 levels in the stage, levelIndex 23 gives position 3.
        PveStageHandle.Instance.JumpToSpecifyIndex(i);
    }
}
