/*
 * Service contract for the database endpoint: each Execute operation takes SQL text, an inparam
 * string and a mima, and returns a string result. AllEquipInfoNow repeats the control contract's
 * operation, so clients of this endpoint can read unit state too.
 */
using System.Collections.Generic;
using System.ServiceModel;

namespace JYWCFServer
{
    // 注意: 使用“重构”菜单上的“重命名”命令，可以同时更改代码和配置文件中的接口名“IJYDBService”。
    [ServiceContract]
    public interface IJYDBService
    {
        [OperationContract]
        string DoWork();

        [OperationContract]
        string DBExecuteDataSet(string sql, string inparam, string mima);

        [OperationContract]
        string DBExecuteDataTable(string sql, string inparam, string mima);

        [OperationContract]
        string DBExecuteNonQuery(string sql, string inparam, string mima);

        [OperationContract]
        string ExecuteScalar(string sql, string inparam, string mima);

        /// <summary>
        /// 返回当前通信单元信息
        /// </summary>
        /// <returns></returns>
        [OperationContract]
        List<CEquipNowInfo> AllEquipInfoNow(string mima);
    }

}
