/*
 * Builds SQL for time-range counts and selects, filtered selects, and generic inserts and
 * replaces. It runs that SQL through ExecuteScalar, ExecuteDataTable and ExecuteNonQuery,
 * inherited from DbUtility. Every instance passes the static ConnStr and ProviderType to the base
 * constructor when created, so both must be set before the first instance is made. Table names,
 * column lists and where clauses are formatted into the text, while values travel as CDbInParam
 * entries named like the @ placeholders. The time-range methods expect a CreateDate column, and
 * the sampled select also expects an ID column. Exceptions are caught inside each method and
 * mapped to -1, null or "Exception".
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Data.OleDb;
using System.Data;
using System.Text;
using JYDbUtility;


namespace JYDAL
{
    /// <summary>
    /// 数据库辅助类  继承自 数据库基类
    /// </summary>
    public class CDBHelp : DbUtility
    {
        /// <summary>
        /// 数据库的链接字符串
        /// </summary>
        public static string ConnStr;

        /// <summary>
        /// 数据库的类型
        /// </summary>
        public static DbProviderType ProviderType;


        /// <summary>
        /// 重写带参构造函数
        /// </summary>
        public CDBHelp() : base(ConnStr, ProviderType)
        { }

        /// <summary>
        /// 查询指定时间段的总数据条数
        /// </summary>
        /// <returns>查询成功返回查询到的总数 失败返回-1</returns>
        public int GetDBTableCount(string dbname,string selstr,DateTime  BeginTime, DateTime EndTime)
        {
            try
            {
                string SqlWord = "";
                // Both ends are bound as DateTime parameters, and BETWEEN includes both of them.
                CDbInParam[] ciinfo = new CDbInParam[2]
                {
                    new CDbInParam(DbType.DateTime,BeginTime  , "BeginTime"),
                    new CDbInParam(DbType.DateTime,EndTime          ,"EndTime"),
                };
                // A null or empty selstr counts with count(*). A column name instead counts only
                // rows where that column is not NULL.
                if(selstr=="" || selstr==null)
                {
                    selstr = "*";
                }
                // For example, dbname "equip_history" with an empty selstr gives SELECT count(*)
                // FROM equip_history WHERE CreateDate BETWEEN @BeginTime AND @EndTime;
                SqlWord = string.Format("SELECT count({0}) FROM {1} WHERE CreateDate BETWEEN @BeginTime AND @EndTime;", selstr, dbname);
                // A null scalar makes ToString throw. Like any other failure, this returns -1.
                return Convert.ToInt32(ExecuteScalar(SqlWord, ciinfo).ToString());
            }
            catch
            {
              
            }
            return -1;
        }

        /// <summary>
        /// 查询所有指定时间段的数据内容
        /// </summary>
        /// <param name="dbname">表名字</param>
        /// <param name="selstr">查询列名称，为空默认为全查询  </param>
        /// <param name="BeginTime">起始时间</param>
        /// <param name="EndTime">结束时间</param>
        /// <returns></returns>
        public DataTable SelectAllDataTableBetweenTime(string dbname, string selstr, DateTime BeginTime, DateTime EndTime,bool IsDesc=false)
        {
            try
            {
                string SqlWord = "";
                CDbInParam[] ciinfo = new CDbInParam[2]
                {
                    new CDbInParam(DbType.DateTime,BeginTime  , "BeginTime"),
                    new CDbInParam(DbType.DateTime,EndTime          ,"EndTime"),
                };

                if (selstr == "" || selstr == null)
                {
                    selstr = "*";
                }
                // When IsDesc is false the direction is left empty, which sorts oldest first.
                SqlWord = string.Format(" SELECT {0} FROM {1} WHERE CreateDate BETWEEN @BeginTime AND @EndTime ORDER BY CreateDate {2} ;", selstr, dbname, IsDesc ? "DESC" : "");
                return ExecuteDataTable(SqlWord, ciinfo);
            }
            catch
            {

            }
            return null;
        }

        /// <summary>
        /// 查询所有指定时间段的数据内容，如果超出指定的条数，将进行平均获得当前段内记录
        /// </summary>
        /// <param name="dbname">表名字</param>
        /// <param name="selstr">查询列名称，为空默认为全查询</param>
        /// <param name="MaxCount">单个表格的显示最高条数</param>
        /// <param name="BeginTime">起始时间</param>
        /// <param name="EndTime">结束时间</param>
        /// <param name="IsDesc">是否换向时间从大到小 默认是否</param>
        /// <returns></returns>
        public DataTable SelectDataTableBetweenTime(string dbname, string selstr, int MaxCount, DateTime BeginTime, DateTime EndTime, bool IsDesc = false)
        {

            try
            {
                string SqlWord = "";
                CDbInParam[] ciinfo = new CDbInParam[2]
                {
                    new CDbInParam(DbType.DateTime,BeginTime  , "BeginTime"),
                    new CDbInParam(DbType.DateTime,EndTime          ,"EndTime"),
                };
                if (selstr == "" || selstr == null)
                {
                    selstr = "*";
                }
                // The count always uses *, whatever selstr holds. A failed count comes back as -1.
                int iCount = GetDBTableCount(dbname, "*", BeginTime, EndTime);
                // Integer division gives the sampling step. For example, 2500 rows with MaxCount
                // 1000 give step 2, and 800 rows give 0. A MaxCount of 0 throws, so the method
                // returns null. A count of -1 gives 0 for any MaxCount above 1.
                int index = iCount / MaxCount;
                // A range with fewer rows than MaxCount needs no thinning, so the whole range is
                // returned in the requested order.
                if(index==0)
                {
                    return SelectAllDataTableBetweenTime(dbname, selstr, BeginTime, EndTime, IsDesc);
                }
              
                // Only rows whose ID is a multiple of the step are kept. With step 2 and
                // contiguous IDs, about 1250 of the 2500 rows come back, so the result can be
                // larger than MaxCount.
                SqlWord = string.Format("SELECT {0} FROM {1} WHERE ID%{3}==0 AND CreateDate BETWEEN @BeginTime AND @EndTime ORDER BY CreateDate {2} ;", selstr, dbname, IsDesc ? "DESC" : "",index);
                return ExecuteDataTable(SqlWord, ciinfo);
            }
            catch
            {

            }
            return null;
        }

        /// <summary>
        /// Selects from one table with an optional where clause. sp must supply a value for every @
        /// name used in wherestr, and null is returned on any failure.
        /// </summary>
        public DataTable SelectDataTableExec(string dbname,string selstr,string wherestr,CDbInParam[] sp)
        {
            try
            {
                string SqlWord = "";
                if (selstr == "" || selstr == null)
                {
                    selstr = "*";
                }
                if (wherestr == "" || wherestr == null)
                {
                    SqlWord = string.Format("SELECT {0} FROM {1};", selstr, dbname);
                }
                else
                {
                    // For example, wherestr "SN=@SN" with an empty selstr gives SELECT * FROM
                    // equip_history WHERE SN=@SN;
                    SqlWord = string.Format("SELECT {0} FROM {1} WHERE {2};", selstr, dbname, wherestr);
                }
                return ExecuteDataTable(SqlWord,sp);
            }
            catch 
            {
                
            }
            return null;
        }

        /// <summary>
        /// 通用插入 默认字段名及@输入名称才能一致
        /// </summary>
        /// <param name="dbname"></param>
        /// <param name="sp"></param>
        /// <returns></returns>
        public string InsertDataExec(string dbname,CDbInParam[] sp)
        {
            try
            {
                StringBuilder SqlWord  = new StringBuilder();
                StringBuilder typeStr = new StringBuilder();
                // Each parameter name serves both as the column name and, prefixed with @, as the
                // placeholder, so every name must match a column of the table. A null sp throws
                // here and the method returns "Exception".
                for (int i = 0; i < sp.Length; i++)
                {
                    SqlWord.Append(string.Format("{0},", sp[i].paramName));

                    typeStr.Append(string.Format("@{0},", sp[i].paramName));
                }
                // This drops the trailing comma. For example, names SN and Remark end as SN,Remark
                // and @SN,@Remark.
                if (SqlWord.Length > 0)
                {
                    SqlWord.Remove(SqlWord.Length - 1, 1);
                }
                if (typeStr.Length > 0)
                {
                    typeStr.Remove(typeStr.Length - 1, 1);
                }
                // An empty sp leaves both lists empty, producing INSERT INTO t() Values().
                string cmdstr = string.Format("INSERT INTO {0}({1}) Values({2})", dbname, SqlWord.ToString(), typeStr.ToString());
                int ret = ExecuteNonQuery(cmdstr, sp);
                // "OK" means at least one row was written. Zero affected rows give "Error", and
                // any thrown exception gives "Exception".
                if (ret > 0)
                {
                    return "OK";
                }
                return "Error";
            }
            catch 
            {
                
            }
            return "Exception";
        }

        /// <summary>
        /// 通用存在即替换
        /// </summary>
        /// <param name="dbname"></param>
        /// <param name="sp"></param>
        /// <returns></returns>
        public string ReplaceDataExec(string dbname, CDbInParam[] sp)
        {
            try
            {
                StringBuilder SqlWord = new StringBuilder();
                StringBuilder typeStr = new StringBuilder();
                for (int i = 0; i < sp.Length; i++)
                {
                    SqlWord.Append(string.Format("{0},", sp[i].paramName));

                    typeStr.Append(string.Format("@{0},", sp[i].paramName));
                }
                if (SqlWord.Length > 0)
                {
                    SqlWord.Remove(SqlWord.Length - 1, 1);
                }
                if (typeStr.Length > 0)
                {
                    typeStr.Remove(typeStr.Length - 1, 1);
                }
                // The command has the same shape as in InsertDataExec but uses REPLACE INTO. In
                // dialects that support it, such as MySQL and SQLite, this first removes any row
                // sharing a unique key with the new one.
                string cmdstr = string.Format("REPLACE INTO {0}({1}) Values({2})", dbname, SqlWord.ToString(), typeStr.ToString());
                int ret = ExecuteNonQuery(cmdstr, sp);
                // Any positive count counts as success, so a replace reported as a delete plus an
                // insert, with a count of 2, still returns "OK".
                if (ret > 0)
                {
                    return "OK";
                }
                return "Error";
            }
            catch
            {

            }
            return "Exception";
        }
    }
}
