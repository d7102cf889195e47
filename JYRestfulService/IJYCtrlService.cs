/*
 * Declares the REST endpoints of the control service: every operation is an HTTP GET whose
 * UriTemplate binds query-string values to the parameters, and whose result is written as JSON.
 * Three operations submit a device command and differ only in which of cnt, time1 and time2 the
 * URI supplies; the others read current device state. All but DoWork carry mima for the password
 * check made in the implementation.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.ServiceModel.Web;

namespace JYRestfulService
{
    // 注意: 使用“重构”菜单上的“重命名”命令，可以同时更改代码和配置文件中的接口名“IJYCtrlService”。
    [ServiceContract]
    public interface IJYCtrlService
    {
        /// <summary>
        /// Takes no query string and no mima, so it answers without the password check.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "GET", ResponseFormat = WebMessageFormat.Json, UriTemplate = "DoWork")]
        string DoWork();

        [OperationContract]
        [WebInvoke(Method = "GET", ResponseFormat = WebMessageFormat.Json
            , UriTemplate = "EquipOprBasic?oprtype={oprtype}&unid={unid}&io={io}&mima={mima}")]
        string EquipOprBasic(string oprtype, string unid, int io, string mima);

        // http://127.0.0.1:8080/JYCtrlService.svc/EquipOprOne?oprtype=DOONTime&unid={unid}&io=1&time1=5&mima={mima}
        // 主要是针对DOONTime的缺省情况
        [OperationContract]
        [WebInvoke(Method = "GET", ResponseFormat = WebMessageFormat.Json
            , UriTemplate = "EquipOprOne?oprtype={oprtype}&unid={unid}&io={io}&time1={time1}&mima={mima}")]
        string EquipOprOne(string oprtype, string unid, int io, int time1, string mima);

        /// <summary>
        /// This is the only command route where cnt and time2 come from the caller; io, cnt, time1
        /// and time2 must parse as int for the call to bind.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "GET", ResponseFormat = WebMessageFormat.Json
            , UriTemplate = "EquipServerMore?oprtype={oprtype}&unid={unid}&io={io}&cnt={cnt}&time1={time1}&time2={time2}&mima={mima}")]
        string EquipServerMore(string oprtype, string unid, int io, int cnt, int time1, int time2, string mima);

        // 查寻所有设备情况
        [OperationContract]
        [WebInvoke(Method = "GET", ResponseFormat = WebMessageFormat.Json
            , UriTemplate = "AllEquipInfoNow?mima={mima}")]
        List<CEquipNowInfo> AllEquipInfoNow(string mima);

        [OperationContract]
        [WebInvoke(Method = "GET", ResponseFormat = WebMessageFormat.Json
            , UriTemplate = "AllEquipSNNow?mima={mima}")]
        List<string> AllEquipSNNow(string mima);


        // 查寻某一台设备情况
        [OperationContract]
        [WebInvoke(Method = "GET", ResponseFormat = WebMessageFormat.Json
            , UriTemplate = "EquipInfoNow?unid={unid}&mima={mima}")]
        CEquipNowInfo EquipInfoNow(string unid, string mima);
    }
}
