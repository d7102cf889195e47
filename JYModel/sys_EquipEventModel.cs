/*
 * A plain record of one device event; it has no defaults, so its strings start as null.
 */
using System;

namespace JYModel
{
    /// <summary>
    /// 设备事件，对应equip_event表
    /// </summary>
    public class sys_EquipEventModel
    {
        public string SN;
        public string EventType;
        public string EventInfo;
        public DateTime EventTime;
        public string Remark;
    }
}
