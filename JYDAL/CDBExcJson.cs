/*
 * Runs SQL that arrives as a JSON message and sends the result back as JSON text. Execute decodes
 * a byte range into a two-element string array holding SQL text and then a JSON array of
 * CDbInParam. It routes the pair by codetype to ExecuteDataSet, ExecuteDataTable or
 * ExecuteNonQuery. Each of these, like ExecuteScalar, deserializes the parameters, runs the SQL on
 * a new CDBHelp that is disposed when its using block ends, and serializes the result with
 * Json.NET. Every failure, whether thrown or detected, comes back as the literal string "Error".
 */
using JYDbUtility;
using System.Data;
using System.Text;

namespace JYDAL
{
    /// <summary>
    /// 外部可调用查询SQL语句函数 基于通讯传输调用原型
    /// </summary>
    public static class CDBExcJson
    {
        /// <summary>
        /// 数据库比较细节命令判断调用
        /// </summary>
        /// <param name="codetype"></param>
        /// <param name="info"></param>
        /// <param name="index"></param>
        /// <param name="count"></param>
        /// <returns></returns>
        public static string Execute(string codetype, byte[] info, int index, int count)
        {
            try
            {
                // Only the count bytes starting at index are decoded. For example, the UTF-8 bytes
                // of ["SELECT * FROM t WHERE SN=@SN","[...]"] put the SQL in msg[0] and the
                // parameter JSON in msg[1]. JSON that is not a string array throws and is caught
                // below.
                string[] msg = Newtonsoft.Json.JsonConvert.DeserializeObject<string[]>(Encoding.UTF8.GetString(info, index, count));
                // A body of JSON null leaves msg null, so this check throws and the catch returns
                // "Error". Arrays of one or three strings are rejected here.
                if (msg.Length != 2)
                {
                    return "Error";
                }
                // Codetype is matched exactly and case-sensitively. Any other value leaves the
                // switch and reaches the final return of "Error".
                switch (codetype)
                {
                    case "DBExecuteDataSet":    return ExecuteDataSet(msg[0], msg[1]);
                    case "DBExecuteDataTable":  return ExecuteDataTable(msg[0], msg[1]);
                    case "DBExecuteNonQuery":   return ExecuteNonQuery(msg[0], msg[1]);
                }
            }
            catch
            {
                
            }
            return "Error";
        }


        /// <summary>
        /// 运行指定SQL 类型返回DataSet
        /// </summary>
        /// <param name="sql"></param>
        /// <param name="inparam"></param>
        /// <returns></returns>
        public static string ExecuteDataSet(string sql,string inparam)
        {
            try
            {
                // The parameter text must be a JSON array whose items map onto CDbInParam.
                // Malformed text throws, and the method returns "Error".
                CDbInParam[] ip = Newtonsoft.Json.JsonConvert.DeserializeObject<CDbInParam[]>(inparam);
                using (CDBHelp hp = new CDBHelp())
                {
                    DataSet ds = hp.ExecuteDataSet(sql, ip);
                    // Json.NET writes a DataSet as an object keyed by table name, and each table
                    // as an array of row objects.
                    return Newtonsoft.Json.JsonConvert.SerializeObject(ds);
                }
            }
            catch
            {
               
            }
            return "Error";
        }

        /// <summary>
        /// 运行指定SQL 类型返回DataTable
        /// </summary>
        /// <param name="sql"></param>
        /// <param name="inparam"></param>
        /// <returns></returns>
        public static string ExecuteDataTable(string sql, string inparam)
        {
            try
            {
                CDbInParam[] ip = Newtonsoft.Json.JsonConvert.DeserializeObject<CDbInParam[]>(inparam);
                using (CDBHelp hp = new CDBHelp())
                {
                    DataTable dt = hp.ExecuteDataTable(sql, ip);
                    // The table becomes a JSON array with one object per row, keyed by column
                    // name.
                    return Newtonsoft.Json.JsonConvert.SerializeObject(dt);
                }
            }
            catch
            {

            }
            return "Error";
        }

        
        /// <summary>
        /// 执行增删该SQL语句，返回影响的行数
        /// </summary>
        /// <param name="sql"></param>
        /// <param name="inparam"></param>
        /// <returns></returns>
        public static string ExecuteNonQuery(string sql,string inparam)
        {
            try
            {
                CDbInParam[] ip = Newtonsoft.Json.JsonConvert.DeserializeObject<CDbInParam[]>(inparam);
                using (CDBHelp hp = new CDBHelp())
                {
                    int count = hp.ExecuteNonQuery(sql, ip);
                    // The affected row count is returned as a bare JSON number, so 3 becomes the
                    // text "3".
                    return Newtonsoft.Json.JsonConvert.SerializeObject(count);
                }
            }
            catch 
            {

            }
            return "Error";
        }

        /// <summary>
        /// 返回的结果集中第一行的第一列
        /// </summary>
        /// <param name="sql"></param>
        /// <param name="inparam"></param>
        /// <returns></returns>
        public static string ExecuteScalar(string sql,string inparam)
        {
            try
            {
                CDbInParam[] ip = Newtonsoft.Json.JsonConvert.DeserializeObject<CDbInParam[]>(inparam);
                using (CDBHelp hp = new CDBHelp())
                {
                    object scalar = hp.ExecuteScalar(sql, ip);
                    // A null scalar serializes as the text "null", which is distinct from the
                    // "Error" failure string.
                    return Newtonsoft.Json.JsonConvert.SerializeObject(scalar);
                }
            }
            catch
            {

            }
            return "Error";
        }

    }
}
