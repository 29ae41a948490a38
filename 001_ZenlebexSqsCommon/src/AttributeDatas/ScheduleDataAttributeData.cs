/*
 * Holds schedule rows loaded from XML and decides which of them are active at a given moment.
 * FileParser reads each row and drops any whose SCHEDULE_ID is missing, non-positive or repeated.
 * For Date-type rows it also precomputes start and end DateTime values in BuildDate. TryGetSatisfy
 * scans every loaded row and keeps those whose target type matches and whose TargetID names a
 * FunctionAttributeData entry of one of the requested function types. It then tests the current
 * time against the row's window according to its ScheduleType, using SatisyTime for the
 * hour-and-minute check shared by the Everyday, Monthly and Weekly cases.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using Zenlebex.Framework;
using Zenlebex.Framework.Logging;

namespace Zenlebex.Sqs.Common.AttributeDatas
{
    public class ScheduleDataAttributeData : BaseData<int, ScheduleDataAttributeData>
    {
        /// <summary>
        /// Collects every matching active row into value, which stays null when nothing matches, so
        /// the return value equals value != null. All matches are returned in Data's enumeration
        /// order, not just the first.
        /// </summary>
        public static bool TryGetSatisfy(DateTime now, TargetTypes target, FunctionAttributeData.FunctionTypes[] funcTypes, out List<ScheduleDataAttributeData> value)
        {
            value = null;
            // A null or empty type list can match nothing, so the scan is skipped.
            if (funcTypes == null || funcTypes.Length == 0)
            {
                return false;
            }

            bool result = false;
            // Walks all rows on every call; nothing is cached between calls.
            var it = Data.GetEnumerator();
            while (it.MoveNext())
            {
                var data = it.Current.Value;
                if (data.TargetType == target)
                {
                    FunctionAttributeData funcAttr;
                    // A TargetID with no FunctionAttributeData entry is skipped without logging.
                    if (!FunctionAttributeData.Data.TryGetValue(data.TargetID, out funcAttr))
                    {
                        continue;
                    }

                    if (Array.IndexOf(funcTypes, funcAttr.Type) < 0)
                    {
                        continue;
                    }

                    // Times are split as hour:minute, so "09:30" gives two parts. Every case
                    // except Date requires exactly two parts on both sides.
                    string[] startTime = data.StartTime.Split(':');
                    string[] endTime = data.EndTime.Split(':');

                    bool add = false;
                    // A ScheduleType outside these four cases leaves add false, so such a row
                    // never matches.
                    switch (it.Current.Value.ScheduleType)
                    {
                        case Schedule_Types.Date:
                            // Both bounds are inclusive and were built at load time. If BuildDate
                            // could not parse the end, it stays at DateTime's default minimum
                            // value, and no later moment passes this check.
                            if (now >= data.StartDateDateTime && now <= data.EndDateDateTime)
                            {
                                add = true;
                                result = true;
                            }
                            break;
                        case Schedule_Types.Everyday:
                            // Malformed time text is logged on every call that reaches the row,
                            // not once at load.
                            if (startTime.Length == 2 && endTime.Length == 2)
                            {
                                if (SatisyTime(now, startTime, endTime))
                                {
                                    add = true;
                                    result = true;
                                }
                            }
                            else
                            {
                                CommonLogger.Error("[ScheduleDataAttributeData.TryGetSatisfy] failed to parse Schedule_Types.Everyday");
                            }
                            break;
                        case Schedule_Types.Monthly:
                            // Dates are split as year/month/day and only the day part is used, so
                            // the window repeats each month. With days 5 to 10 and 09:00 to 18:00,
                            // the 7th at 12:00 matches and the 11th does not. A start day later
                            // than the end day matches no day.
                            string[] startDate = data.StartDate.Split('/');
                            string[] endDate = data.EndDate.Split('/');
                            if (startDate.Length == 3 && endDate.Length == 3 && startTime.Length == 2 && endTime.Length == 2)
                            {
                                if (now.Day >= int.Parse(startDate[2]) && now.Day <= int.Parse(endDate[2]))
                                {
                                    if (SatisyTime(now, startTime, endTime))
                                    {
                                        add = true;
                                        result = true;
                                    }
                                }
                            }
                            else
                            {
                                CommonLogger.Error("[ScheduleDataAttributeData.TryGetSatisfy] failed to parse Schedule_Types.Monthly");
                            }
                            break;
                        case Schedule_Types.Weekly:
                            if (startTime.Length == 2 && endTime.Length == 2)
                            {
                                // DayOfWeek runs from Sunday as 0 to Saturday as 6, so Monday to
                                // Friday works. A range whose StartWeek comes after EndWeek, such
                                // as Friday to Monday, matches no day.
                                if (now.DayOfWeek >= data.StartWeek && now.DayOfWeek <= data.EndWeek)
                                {
                                    if (SatisyTime(now, startTime, endTime))
                                    {
                                        add = true;
                                        result = true;
                                    }
                                }
                            }
                            else
                            {
                                CommonLogger.Error("[ScheduleDataAttributeData.TryGetSatisfy] failed to parse Schedule_Types.Weekly");
                            }
                            break;
                    }

                    // The flag makes each row go into the list at most once.
                    if (add)
                    {
                        if (value == null)
                        {
                            value = new List<ScheduleDataAttributeData>();
                        }
                        value.Add(it.Current.Value);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Converts both bounds and the current time to minutes since midnight and compares
        /// inclusively, ignoring seconds. Start 09:30 and end 18:00 give 570 and 1080, so 18:00
        /// (1080) matches and 18:01 (1081) does not. A window whose end is before its start, such
        /// as 22:00 to 02:00, matches no minute. int.Parse throws on parts that are not numbers.
        /// </summary>
        private static bool SatisyTime(DateTime now, string[] start, string[] end)
        {
            int sHour = int.Parse(start[0]);
            int sMin = int.Parse(start[1]);
            int eHour = int.Parse(end[0]);
            int eMin = int.Parse(end[1]);

            int nowMinutes = now.Hour * 60 + now.Minute;
            if (nowMinutes >= sHour * 60 + sMin && nowMinutes <= eHour * 60 + eMin)
            {
                return true;
            }

            return false;
        }

        public int ScheduleID { get; private set; }
        public Schedule_Types ScheduleType { get; private set; }
        public DayOfWeek StartWeek { get; private set; }
        public DayOfWeek EndWeek { get; private set; }

        /// <summary>
        /// Raw year/month/day text. Monthly rows read only its day part, and Date rows combine it
        /// with StartTime in BuildDate.
        /// </summary>
        public string StartDate { get; private set; }

        /// <summary>
        /// Raw hour:minute text, split again on every TryGetSatisfy call.
        /// </summary>
        public string StartTime { get; private set; }

        public string EndDate { get; private set; }

        public string EndTime { get; private set; }

        public string TimeExplain { get; private set; }

        public TargetTypes TargetType { get; private set; }

        public int TargetID { get; private set; }

        public string PostTitle { get; private set; }

        public string PostExplain { get; private set; }

        public int PostPreDay { get; private set; }

        public int MarqueeTip { get; private set; }

        public string MarqueeExplain { get; private set; }

        public string ButtonName { get; private set; }

        public string ButtonTarget { get; private set; }

        /// <summary>
        /// Filled only for Date-type rows by BuildDate; other rows keep the default DateTime.
        /// </summary>
        public DateTime StartDateDateTime { get; private set; }
        public DateTime EndDateDateTime { get; private set; }

        protected override void FileParser(System.IO.Stream streamData)
        {
            XmlDocument xml = new XmlDocument();
            xml.Load(streamData);
            XmlNode root = xml.DocumentElement;
            foreach (XmlNode node in root.ChildNodes)
            {
                ScheduleDataAttributeData data = new ScheduleDataAttributeData();

                foreach (XmlNode childNode in node.ChildNodes)
                {
                    if (childNode.Name == "SCHEDULE_ID")
                    {
                        var id = Int32.Parse(childNode.InnerText);
                        // The check sees only rows already stored, so the first row with an ID
                        // wins. A later repeat is logged and its ScheduleID is left unset, which
                        // makes the check after the loop discard the whole row.
                        if (Data.ContainsKey(id))
                        {
                            CommonLogger.Error("ScheduleDataAttributeData have the same key. UID: " + id);
                        }
                        else
                        {
                            data.ScheduleID = id;
                        }
                    }
                    else if (childNode.Name == "SCHEDULE_TYPE")
                    {
                        // Enum.Parse accepts a member name or its numeric value and throws on
                        // anything else, as do the Int32.Parse calls below.
                        data.ScheduleType = (Schedule_Types) Enum.Parse(typeof(Schedule_Types), childNode.InnerText);
                    }
                    else if (childNode.Name == "START_WEEK")
                    {
                        data.StartWeek = (DayOfWeek) Enum.Parse(typeof(DayOfWeek), childNode.InnerText);
                    }
                    else if (childNode.Name == "END_WEEK")
                    {
                        data.EndWeek = (DayOfWeek) Enum.Parse(typeof(DayOfWeek), childNode.InnerText);
                    }
                    else if (childNode.Name == "START_DATE")
                    {
                        data.StartDate = childNode.InnerText;
                    }
                    else if (childNode.Name == "START_TIME")
                    {
                        data.StartTime = childNode.InnerText;
                    }
                    else if (childNode.Name == "END_DATE")
                    {
                        data.EndDate = childNode.InnerText;
                    }
                    else if (childNode.Name == "END_TIME")
                    {
                        data.EndTime = childNode.InnerText;
                    }
                    else if (childNode.Name == "TIME_EXPLAIN")
                    {
                        data.TimeExplain = childNode.InnerText;
                    }
                    else if (childNode.Name == "TARGET_TYPE")
                    {
                        data.TargetType = (TargetTypes) Enum.Parse(typeof(TargetTypes), childNode.InnerText);
                    }
                    else if (childNode.Name == "TARGET_ID")
                    {
                        data.TargetID = Int32.Parse(childNode.InnerText);
                    }
                    else if (childNode.Name == "POST_TITLE")
                    {
                        data.PostTitle = childNode.InnerText;
                    }
                    else if (childNode.Name == "POST_EXPLAIN")
                    {
                        data.PostExplain = childNode.InnerText;
                    }
                    else if (childNode.Name == "POST_PRE_DAY")
                    {
                        data.PostPreDay = Int32.Parse(childNode.InnerText);
                    }
                    else if (childNode.Name == "MARQUEE_TIP")
                    {
                        data.MarqueeTip = Int32.Parse(childNode.InnerText);
                    }
                    else if (childNode.Name == "MARQUEE_EXPLAIN")
                    {
                        data.MarqueeExplain = childNode.InnerText;
                    }
                    else if (childNode.Name == "BUTTON_NAME")
                    {
                        data.ButtonName = childNode.InnerText;
                    }
                    else if (childNode.Name == "BUTTON_TARGET")
                    {
                        data.ButtonTarget = childNode.InnerText;
                    }
                }

                // Rows whose ScheduleID is still 0 or negative are not stored. BuildDate runs
                // before the add so that Date rows are stored with their DateTime bounds already
                // set.
                if (data.ScheduleID > 0)
                {
                    BuildDate(ref data);
                    Data.Add(data.ScheduleID, data);
                }
            }
        }

        /// <summary>
        /// For Date rows only, combines START_DATE (year/month/day) with START_TIME (hour:minute)
        /// into StartDateDateTime, and END_DATE with END_TIME into EndDateDateTime, with seconds 0.
        /// A part count other than three and two is logged and leaves that bound at the default. A
        /// value out of range makes the DateTime constructor throw.
        /// </summary>
        private void BuildDate(ref ScheduleDataAttributeData data)
        {
            if (data.ScheduleType == Schedule_Types.Date)
            {
                var src = data.StartDate.Split('/');
                var dest = data.StartTime.Split(':');
                if (src.Length == 3 && dest.Length == 2)
                {
                    data.StartDateDateTime = new DateTime(int.Parse(src[0]), int.Parse(src[1]), int.Parse(src[2]), int.Parse(dest[0]), int.Parse(dest[1]), 0);
                }
                else
                {
                    CommonLogger.Error("[ScheduleDataAttributeData.BuildDate] failed to parse Schedule_Types.Date");
                }

                src = data.EndDate.Split('/');
                dest = data.EndTime.Split(':');
                if (src.Length == 3 && dest.Length == 2)
                {
                    data.EndDateDateTime = new DateTime(int.Parse(src[0]), int.Parse(src[1]), int.Parse(src[2]), int.Parse(dest[0]), int.Parse(dest[1]), 0);
                }
                else
                {
                    CommonLogger.Error("[ScheduleDataAttributeData.BuildDate] failed to parse Schedule_Types.Date");
                }
            }
        }
    }
}
