/*
 * A history row filled from the current-data model. Copy copies the array contents into this
 * object's own arrays, so later changes to the source do not alter the row.
 */
using System;

namespace JYModel
{
    /// <summary>
    /// 设备历史数据，对应equip_history表
    /// </summary>
    public class sys_EquipHistoryModel
    {
        public string SN = "";
        /// <summary>
        /// The timestamps default to the time the object is created.
        /// </summary>
        public DateTime AITime = DateTime.Now;
        public DateTime DITime = DateTime.Now;
        public DateTime DOTime = DateTime.Now;
        public DateTime AOTime = DateTime.Now;
        public string ip = "";
        public string mbInfo = "";
        public int[] regdi = new int[4];
        public int[] regdo = new int[4];
        public double[] regai = new double[16];

        /// <summary>
        /// 复制当前数据
        /// </summary>
        public void Copy(sys_EquipNowModel model)
        {
            SN = model.SN;
            AITime = model.AITime;
            DITime = model.DITime;
            DOTime = model.DOTime;
            AOTime = model.AOTime;
            ip = model.ip;
            mbInfo = model.mbInfo;
            // Fixed counts: a source array shorter than 4, 4 or 16 elements makes Array.Copy throw
            // ArgumentException.
            Array.Copy(model.regdi, regdi, 4);
            Array.Copy(model.regdo, regdo, 4);
            Array.Copy(model.regai, regai, 16);
        }

        public void Clear()
        {
            // Resets by copying a fresh model, so the times become the current time and the
            // strings become empty.
            Copy(new sys_EquipNowModel());
        }
    }
}
