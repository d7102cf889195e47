/*
 * Writes one event record to info_event. It binds six model fields as string parameters whose
 * names match the columns and passes them to CDBHelp.InsertDataExec, returning its "OK", "Error"
 * or "Exception" status.
 */
using JYDbUtility;
using JYModel;
using System.Data;

namespace JYDAL
{
    /// <summary>
    /// 事件类数据处理
    /// </summary>
    public class sys_EventInfoServices
    {
        /// <summary>
        /// 插入一个设备事件
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public string InsertDataExec(sys_EventInfoModel model)
        {
            CDbInParam[] sp = new CDbInParam[]
            {
                new CDbInParam(DbType.String,model.EventLevel,"EventLevel"),
                new CDbInParam(DbType.String,model.EventType,"EventType"),
                new CDbInParam(DbType.String,model.EventID,"EventID"),
                new CDbInParam(DbType.String,model.EventInfo,"EventInfo"),
                new CDbInParam(DbType.String,model.EventTime,"EventTime"),
                new CDbInParam(DbType.String,model.Remark,"Remark")
            };
            // The column order of the insert follows the order of sp above. An exception from
            // creating CDBHelp is not caught here.
            using (CDBHelp hp = new CDBHelp())
            {
                return hp.InsertDataExec("info_event", sp);
            }
        }
    }
}
