/*
 * Database endpoint. Each Execute method checks mima with JYCtrlService.CheckMima, so both
 * services accept the same appSettings value. It then forwards sql and inparam unchanged to the
 * matching CDBExcJson method and returns that method's string.
 */
using JYDAL;
using System;
using System.Collections.Generic;

namespace JYWCFServer
{
    /// <summary>
    /// 后台数据实时显示服务
    /// </summary>
    public class JYDBService : IJYDBService
    {
        public string DoWork()
        {
            return "JYDBService" + System.DateTime.Now;
        }

        public string DBExecuteDataSet(string sql, string inparam, string mima)
        {
            // A failed check returns null before CDBExcJson is reached, so no SQL runs.
            if (!JYCtrlService.CheckMima(mima))
            {
                return null;
            }
            return CDBExcJson.ExecuteDataSet(sql, inparam);
        }

        public string DBExecuteDataTable(string sql, string inparam, string mima)
        {
            if (!JYCtrlService.CheckMima(mima))
            {
                return null;
            }
            return CDBExcJson.ExecuteDataTable(sql, inparam);
        }

        public string DBExecuteNonQuery(string sql, string inparam, string mima)
        {
            if (!JYCtrlService.CheckMima(mima))
            {
                return null;
            }
            return CDBExcJson.ExecuteNonQuery(sql, inparam);
        }

        /// <summary>
        /// Unlike the other three methods, this one has no DB prefix in its name, so callers must
        /// use ExecuteScalar as the operation name.
        /// </summary>
        public string ExecuteScalar(string sql, string inparam, string mima)
        {
            if (!JYCtrlService.CheckMima(mima))
            {
                return null;
            }
            return CDBExcJson.ExecuteScalar(sql, inparam);
        }

        public List<CEquipNowInfo> AllEquipInfoNow(string mima)
        {
            // 与控制服务同一访问码、同一列表
            return new JYCtrlService().AllEquipInfoNow(mima);
        }
    }
}
