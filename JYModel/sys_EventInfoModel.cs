/*
 * A public record of one logged event, filled through its only constructor; the parameters share
 * the field names, so the constructor assigns them through this.
 */
using System;

namespace JYModel
{
    /// <summary>
    /// 事件记录，对应info_event表
    /// </summary>
    public class sys_EventInfoModel
    {
        public string EventLevel;
        public string EventType;
        public string EventID;
        public string EventInfo;
        public DateTime EventTime;
        public string Remark;

        public sys_EventInfoModel(string EventLevel, string EventType, string EventID, string EventInfo, DateTime EventTime, string Remark)
        {
            this.EventLevel = EventLevel;
            this.EventType = EventType;
            this.EventID = EventID;
            this.EventInfo = EventInfo;
            this.EventTime = EventTime;
            this.Remark = Remark;
        }
    }
}
