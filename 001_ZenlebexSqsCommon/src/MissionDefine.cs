namespace Zenlebex.Sqs.Common
{
    public enum MissionFailedUpdate
    {
        None = -1,
        /// <summary>
        /// These four entries line up with MissionNoStartReason at 0 to 3, as do the first four of
        /// MissionNoFinishedReason. A cast between the three enums keeps its meaning only while
        /// that order holds in all of them.
        /// </summary>
        MissionNoStartBeFinished,
        MissionNoStartPreMissionNotFinished,
        MissionNoStartNotInTime,
        MissionNoStartCannotFoundMission,

        /// <summary>
        /// Values from 4 onward have no counterpart in MissionNoStartReason.
        /// </summary>
        NotFoundMissionID,
        WrongConditionLength,
        NotFoundConditionValueOrID,
        ResetTimesNotSame
    }

    public enum MissionNoFinishedReason
    {
        None = -1,
        MissionNotStartBeFinished,
        MissionNotStartPreMissionNotFinished,
        MissionNotStartNotInTime,
        MissionNotStartCannotFoundMission,
        NotFoundCondiIDValue,
        NotFoundMission,
        UnSatisfiedCondiCount,
    }

    public enum MissionNoStartReason
    {
        None = -1,
        BeFinished,
        PreMissionNotFinished,
        NotInTime,
        CannotFoundMission
    }

    /// <summary>
    /// Mission type.
    /// </summary>
    public enum MissionType
    {
        /// <summary>
        /// Unknown type.
        /// </summary>
        None = 0,
        /// <summary>
        /// Permanent. Keep all events after mission is finished.
        /// </summary>
        Achievement,
        /// <summary>
        /// Permanent by period tiem. Keep all events after mission is finished.
        /// </summary>
        Activity,
        /// <summary>
        /// Once per day. Reset data when new day.
        /// </summary>
        Daily,
        /// <summary>
        /// Once per week. Reset data when new week.
        /// </summary>
        Weekly,
        /// <summary>
        /// Not to use currently.
        /// </summary>
        RepeatedCompetition,
        /// <summary>
        /// Not to use currently.
        /// </summary>
        Competition,
        /// <summary>
        /// Permanent, about the characters owned; listed with the achievements.
        /// </summary>
        Character,
    }
}
