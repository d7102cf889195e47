/*
 * The current-data row of one device: its register arrays, sized 4, 4 and 16, the last read times,
 * and the channel layout. Clear zeroes the arrays in place instead of replacing them.
 */
using System;

namespace JYModel
{
    /// <summary>
    /// 设备当前数据，对应equip_now表
    /// </summary>
    public class sys_EquipNowModel
    {
        public int ID;
        public string SN = "";
        public int[] regdi = new int[4];
        public int[] regdo = new int[4];
        public double[] regai = new double[16];
        public DateTime AITime = DateTime.Now;
        public DateTime DITime = DateTime.Now;
        public DateTime DOTime = DateTime.Now;
        public DateTime AOTime = DateTime.Now;
        public string ip = "";
        public string mbInfo = "";
        public int ainum;
        public int dinum;
        public int donum;
        public int aonum;
        public int aimode;
        /// <summary>
        /// An int here, while the heartbeat model keeps IsInverse as a bool.
        /// </summary>
        public int IsInverse;
        public string equiptype = "";

        /// <summary>
        /// 恢复为新记录
        /// </summary>
        public void Clear()
        {
            ID = 0;
            SN = "";
            // The arrays are zeroed in place, so any reference held elsewhere also sees the
            // cleared values.
            Array.Clear(regdi, 0, regdi.Length);
            Array.Clear(regdo, 0, regdo.Length);
            Array.Clear(regai, 0, regai.Length);
            // All four timestamps get the same current time.
            AITime = DITime = DOTime = AOTime = DateTime.Now;
            ip = "";
            mbInfo = "";
            ainum = dinum = donum = aonum = aimode = IsInverse = 0;
            equiptype = "";
        }
    }
}
