/*
 * Wraps one DbConnection created through DbProviderFactories from the provider's invariant name,
 * and runs SQL on it. Every Execute method goes through CreateCommand, which opens the connection
 * on first use; it then stays open until Dispose. GetFactory throws when the named provider is not
 * registered.
 */
using System;
using System.Data;
using System.Data.Common;

namespace JYDbUtility
{
    /// <summary>
    /// 数据库基类，通过DbProviderFactories访问各类数据库
    /// </summary>
    public class DbUtility : IDisposable
    {
        //各数据库的提供程序名称，下标同DbProviderType
        private static readonly string[] m_invariantName = new string[]
        {
            "System.Data.SqlClient",
            "MySqlConnector",
            "Mono.Data.Sqlite",
            "Oracle.ManagedDataAccess.Client",
            "System.Data.Odbc",
            "System.Data.OleDb",
            "FirebirdSql.Data.FirebirdClient",
            "Npgsql",
            "IBM.Data.DB2",
            "IBM.Data.Informix",
            "System.Data.SqlServerCe.4.0"
        };

        /// <summary>
        /// Kept so ExecuteDataSet can create a data adapter from the same provider as the
        /// connection.
        /// </summary>
        private DbProviderFactory m_factory;
        private DbConnection m_connection;

        public DbUtility(string connStr, DbProviderType providerType)
        {
            // The enum value indexes m_invariantName; a value outside its eleven entries throws
            // IndexOutOfRangeException.
            m_factory = DbProviderFactories.GetFactory(m_invariantName[(int)providerType]);
            m_connection = m_factory.CreateConnection();
            m_connection.ConnectionString = connStr;
        }

        /// <summary>
        /// Unlike the constructor, returns an unopened connection that the caller owns and must
        /// dispose.
        /// </summary>
        public static DbConnection CreateConnection(string connStr, DbProviderType providerType)
        {
            DbConnection connection = DbProviderFactories.GetFactory(m_invariantName[(int)providerType]).CreateConnection();
            connection.ConnectionString = connStr;
            return connection;
        }

        private DbCommand CreateCommand(string sql, CDbInParam[] inparam)
        {
            // Any state other than Open leads to Open(), so the first command opens the connection
            // and later ones reuse it.
            if (m_connection.State != ConnectionState.Open)
            {
                m_connection.Open();
            }
            DbCommand cmd = m_connection.CreateCommand();
            cmd.CommandText = sql;
            if (inparam != null)
            {
                foreach (CDbInParam p in inparam)
                {
                    DbParameter dp = cmd.CreateParameter();
                    // Every name is bound with an @ prefix, whatever placeholder style the
                    // provider uses.
                    dp.ParameterName = "@" + p.paramName;
                    dp.DbType = p.dbType;
                    // A null value is sent as DBNull, which ADO.NET providers need to pass SQL
                    // NULL.
                    dp.Value = p.value ?? DBNull.Value;
                    cmd.Parameters.Add(dp);
                }
            }
            return cmd;
        }

        public DataSet ExecuteDataSet(string sql, CDbInParam[] inparam)
        {
            using (DbCommand cmd = CreateCommand(sql, inparam))
            using (DbDataAdapter adapter = m_factory.CreateDataAdapter())
            {
                adapter.SelectCommand = cmd;
                DataSet ds = new DataSet();
                // Fill adds one table per result set and leaves the connection open, because it
                // was already open.
                adapter.Fill(ds);
                return ds;
            }
        }

        public DataTable ExecuteDataTable(string sql, CDbInParam[] inparam)
        {
            DataSet ds = ExecuteDataSet(sql, inparam);
            // Gives null when the statement returns no result set, for example an UPDATE.
            return ds.Tables.Count > 0 ? ds.Tables[0] : null;
        }

        public int ExecuteNonQuery(string sql, CDbInParam[] inparam)
        {
            using (DbCommand cmd = CreateCommand(sql, inparam))
            {
                return cmd.ExecuteNonQuery();
            }
        }

        public object ExecuteScalar(string sql, CDbInParam[] inparam)
        {
            using (DbCommand cmd = CreateCommand(sql, inparam))
            {
                // Gives the first column of the first row, or null when there are no rows.
                return cmd.ExecuteScalar();
            }
        }

        public void Dispose()
        {
            // Disposing the connection also closes it.
            m_connection.Dispose();
        }
    }
}
