/*
 * Reads and writes rows of the equip_history table. TimeExec selects every column for one device
 * serial between two times through SelectDataTableExec and returns null on failure. InsertDataExec
 * flattens a history model into 31 named parameters and inserts them with CDBHelp.InsertDataExec.
 */
using JYDbUtility;
using JYModel;
using System;
using System.Data;

namespace JYDAL
{
    /// <summary>
    /// 设备历史 查询与更新
    /// </summary>
    public class sys_EquipHistoryServices
    {
        /// <summary>
        /// 查询指定时间段的设备历史数据
        /// </summary>
        /// <param name="SN"></param>
        /// <param name="BeginTime"></param>
        /// <param name="EndTime"></param>
        /// <returns></returns>
        public DataTable TimeExec(string SN, DateTime BeginTime, DateTime EndTime)
        {
            try
            {
                CDbInParam[] sp = new CDbInParam[]
                {
                    new CDbInParam(DbType.String,SN,"SN"),
                    new CDbInParam(DbType.DateTime,BeginTime,"BeginTime"),
                    new CDbInParam(DbType.DateTime,EndTime,"EndTime")
                };
                using (CDBHelp hp = new CDBHelp())
                {
                    // The where clause binds SN, BeginTime and EndTime by name from sp. The empty
                    // column list becomes *.
                    return hp.SelectDataTableExec("equip_history", "", "SN=@SN AND CreateDate BETWEEN @BeginTime AND @EndTime", sp);
                }
            }
            catch
            {

            }
            return null;
        }

        /// <summary>
        /// 通用数据插入
        /// </summary>
        /// <param name="model">数据模型</param>
        /// <returns></returns>
        public string InsertDataExec(sys_EquipHistoryModel model)
        {
            // The 31 slots hold, in column order, 7 scalar fields, 4 regdi values, 4 regdo values
            // and 16 regai values.
            CDbInParam[] sp = new CDbInParam[31];
            sp[0] = new CDbInParam(DbType.String, model.SN, "SN");
            sp[1] = new CDbInParam(DbType.DateTime, model.AITime, "AITime");
            sp[2] = new CDbInParam(DbType.DateTime, model.DITime, "DITime");
            sp[3] = new CDbInParam(DbType.DateTime, model.DOTime, "DOTime");
            sp[4] = new CDbInParam(DbType.DateTime, model.AOTime, "AOTime");
            sp[5] = new CDbInParam(DbType.String, model.ip, "IP");
            sp[6] = new CDbInParam(DbType.String, model.mbInfo, "mbInfo");
            for (int i = 0; i < 4; i++)
            {
                // For example, i = 2 fills sp[9] with regdi3 and sp[13] with regdo3. regdi and
                // regdo must each hold at least 4 values, or indexing throws with no catch in this
                // method.
                sp[i + 7] = new CDbInParam(DbType.Int32, model.regdi[i], string.Format("regdi{0}", i + 1));
                sp[i + 11] = new CDbInParam(DbType.Int32, model.regdo[i], string.Format("regdo{0}", i + 1));
            }
            for (int i = 0; i < 16; i++)
            {
                // This fills sp[15] (regai1) through sp[30] (regai16), the last slot, so regai
                // must hold at least 16 values.
                sp[i + 15] = new CDbInParam(DbType.Double, model.regai[i], string.Format("regai{0}", i + 1));
            }
            using (CDBHelp hp = new CDBHelp())
            {
                return hp.InsertDataExec("equip_history", sp);
            }
        }
    }
}
