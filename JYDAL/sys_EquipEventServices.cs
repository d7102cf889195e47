/*
 * Writes one device event to the equip_event table. It maps five model fields to string parameters
 * named after their columns and passes them to CDBHelp.InsertDataExec, returning that call's "OK",
 * "Error" or "Exception".
 */
using JYDbUtility;
using JYModel;
using System.Data;
using System.Data.SqlClient;

namespace JYDAL
{
    /// <summary>
    /// 设备事件 查询与更新
    /// </summary>
    public  class sys_EquipEventServices
    {
        /// <summary>
        /// 插入一个设备事件
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public string InsertDataExec(sys_EquipEventModel model)
        {
            CDbInParam[] sp = new CDbInParam[]
            {
                new CDbInParam(DbType.String,model.SN,"SN"),
                new CDbInParam(DbType.String,model.EventType,"EventType"),
                new CDbInParam(DbType.String,model.EventInfo,"EventInfo"),
                new CDbInParam(DbType.String,model.EventTime,"EventTime"),
                new CDbInParam(DbType.String,model.Remark,"Remark")
            };
            // There is no try block here, so an exception from creating CDBHelp reaches the
            // caller.
            using (CDBHelp hp = new CDBHelp())
            {
                return hp.InsertDataExec("equip_event", sp); 
            }
        }
    }
}
