/*
 * Describes one PvE stage as the stage list sees it: its index, energy cost, progress text, lock
 * and new-stage flags, a best-time string and the monster attribute records. The constructor
 * starts every stage locked, not new, with the pass-ticket flag off and a best time of 00:00:00.
 * It then resolves the monster ID strings against the shared BaseData attribute table once.
 * Callers can later update the flags and call SetBestTime, while index, cost, progress and
 * monsters stay fixed after construction.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using Zenlebex.Sqs.Common;
using Zenlebex.Framework;
using Zenlebex.Sqs.Common.AttributeDatas;
using Zenlebex.Framework.Logging;

public class BasePveStage
{
    /// <summary>
    /// 建構子Stage
    /// </summary>
    /// <param name="levelIndex">關卡index</param>
    /// <param name="costEnergy">要花的體力</param>
    /// <param name="monsterIDs">關卡中的怪物ids</param>
    public BasePveStage(int levelIndex, int costEnergy, string levelProgress, List<string> monsterIDs) {
        IsLocked = true;
        IsNewStage = false;
        IsPassTicketShow = false;

        LevelIndex = levelIndex;
        CostEnergy = costEnergy;
        LevelProgress = levelProgress;

        SetMonsters(monsterIDs);
        // A zero TimeSpan gives "00:00:00", so BestTime is never null after construction.
        SetBestTime(new TimeSpan(0));
    }

    #region public property
    public bool IsLocked { get; set; }
    public bool IsNewStage { get; set; }

    //匯入usmap時用 而且只能用一次 用後會關閉
    public bool IsPassTicketShow { get; set; } 

    public int LevelIndex { get; private set; }

    public int CostEnergy { get; private set; }

    public string LevelProgress { get; private set; }

    /// <summary>
    /// Filled once by SetMonsters; its order follows monsterIDs, minus any IDs with no attribute
    /// record.
    /// </summary>
    public List<CharactersAttributeData> LevelMonsts {
        get { return _levelMonsters; }
        private set { _levelMonsters = value; } 
    }

    public string BestTime { get; private set; }
    #endregion

    #region Set 
    public void SetBestTime(TimeSpan bestTime) {
        // Only the Hours, Minutes and Seconds fields are printed, each padded to two digits, so 1h
        // 2m 3s becomes "01:02:03".
        BestTime = String.Format("{0:00}:{1:00}:{2:00}", bestTime.Hours, bestTime.Minutes, bestTime.Seconds);
    }
    #endregion

    #region private method
    void SetMonsters(List<string> monsterIDs) {
        var crs = new List<CharactersAttributeData>();
        for (int i = 0; i < monsterIDs.Count; i++) {
            CharactersAttributeData cr;
            // Each ID string must parse as an unsigned 32-bit number for Convert.ToUInt32; the
            // parsed value is the key into the attribute table.
            if (BaseData<uint, CharactersAttributeData>.Data.TryGetValue(Convert.ToUInt32(monsterIDs[i]), out cr)) {
                crs.Add(cr);
            }
            else {
                // A missing record is logged and skipped rather than thrown, so LevelMonsts can
                // hold fewer entries than monsterIDs.
                CommonLogger.Debug("[BasePveStage.SetMonsters] can't find attribute data : " + monsterIDs[i]);
            }
        }
        LevelMonsts = crs;
    }
    #endregion

    #region private member
    List<CharactersAttributeData> _levelMonsters;

    #endregion
}
