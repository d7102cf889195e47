/*
 * Stores a device's current state in equip_now. It flattens the model into 38 named parameters and
 * sends them through CDBHelp.ReplaceDataExec, which returns "OK", "Error" or "Exception".
 */
using JYDbUtility;
using JYModel;
using System;
using System.Data;

namespace JYDAL
{
    /// <summary>
    /// 设备当前数据 查询与更新
    /// </summary>
    public class sys_EquipNowServices
    {
        public string ReplaceDataExec(sys_EquipNowModel model)
        {
            // The 38 slots hold 14 scalar fields, 4 regdi values, 4 regdo values and 16 regai
            // values, in that order.
            CDbInParam[] sp = new CDbInParam[38];
            sp[0] = new CDbInParam(DbType.String, model.SN, "SN");
            sp[1] = new CDbInParam(DbType.DateTime, model.AITime, "AITime");
            sp[2] = new CDbInParam(DbType.DateTime, model.DITime, "DITime");
            sp[3] = new CDbInParam(DbType.DateTime, model.DOTime, "DOTime");
            sp[4] = new CDbInParam(DbType.DateTime, model.AOTime, "AOTime");
            sp[5] = new CDbInParam(DbType.String, model.ip, "IP");
            sp[6] = new CDbInParam(DbType.String, model.mbInfo, "mbInfo");
            // The fields from ainum through IsInverse are bound as Int16.
            sp[7] = new CDbInParam(DbType.Int16, model.ainum, "ainum");
            sp[8] = new CDbInParam(DbType.Int16, model.dinum, "dinum");
            sp[9] = new CDbInParam(DbType.Int16, model.donum, "donum");
            sp[10] = new CDbInParam(DbType.Int16, model.aonum, "aonum");
            sp[11] = new CDbInParam(DbType.Int16, model.aimode, "aimode");
            sp[12] = new CDbInParam(DbType.Int16, model.IsInverse, "IsInverse");
            sp[13] = new CDbInParam(DbType.String, model.equiptype, "EquipType");
            for (int i = 0; i < 4; i++)
            {
                // For example, i = 0 fills sp[14] with regdi1 and sp[18] with regdo1, and i = 3
                // fills sp[17] and sp[21]. These offsets sit 7 above those in the history insert
                // because of the seven extra scalar fields.
                sp[i + 14] = new CDbInParam(DbType.Int32, model.regdi[i], string.Format("regdi{0}", i + 1));
                sp[i + 18] = new CDbInParam(DbType.Int32, model.regdo[i], string.Format("regdo{0}", i + 1));
            }
            for (int i = 0; i < 16; i++)
           {
                // This fills sp[22] (regai1) through sp[37] (regai16), the last slot, so regai
                // must hold at least 16 values.
                sp[i + 22] = new CDbInParam(DbType.Double, model.regai[i], string.Format("regai{0}", i + 1));
           }

            using (CDBHelp hp = new CDBHelp())
            {
                return hp.ReplaceDataExec("equip_now", sp);
            }
        }
    }
}
