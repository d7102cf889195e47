/*
 * Service contract for the control endpoint: callers send an output operation for one
 * communication unit or read the live state of the units held by the equipment server. Every
 * operation except DoWork carries a mima string, which JYCtrlService checks first; it answers null
 * when the string does not match.
 */
using System.Collections.Generic;
using System.ServiceModel;

namespace JYWCFServer
{
    // 注意: 使用“重构”菜单上的“重命名”命令，可以同时更改代码和配置文件中的接口名“IJYCtrlService”。
    [ServiceContract]
    public interface IJYCtrlService
    {
        [OperationContract]
        string DoWork();

        [OperationContract]
        string EquipServerEvent(string oprtype,  string unid, int io, int cnt, int time1, int time2, string mima);

        [OperationContract]
        string EquipOprDO(COprDOParam opr, string mima);

        /// <summary>
        /// 返回当前通信单元信息
        /// </summary>
        /// <returns></returns>
        [OperationContract]
        List<CEquipNowInfo> AllEquipInfoNow(string mima);

        /// <summary>
        /// 返回当前通信单元信息
        /// </summary>
        /// <returns></returns>
        [OperationContract]
        List<string> AllEquipSNNow(string mima);

        [OperationContract]
        CEquipNowInfo EquipInfoNow(string unid,string mima);
    }
}
