/*
 * Lists the supported database kinds and two string tables indexed by their numeric value. Both
 * tables have eleven entries in enum order. Adding a member therefore means adding an entry at the
 * same position here and in DbUtility's provider-name table; otherwise lookups pick the wrong
 * provider or throw IndexOutOfRangeException.
 */
using System;
using System.IO;

namespace JYDbUtility
{
    /// <summary>
    /// 数据库类型，顺序与配置界面的列表一致
    /// </summary>
    public enum DbProviderType : byte
    {
        /// <summary>
        /// SQLServer is 0 and each following member is one more; that number is the index used by
        /// the arrays.
        /// </summary>
        SQLServer,
        MySql,
        SQLite,
        Oracle,
        ODBC,
        OleDb,
        Firebird,
        PostgreSql,
        DB2,
        Informix,
        SqlServerCe
    }

    /// <summary>
    /// 各数据库的默认连接与说明，下标同DbProviderType
    /// </summary>
    public static class DbProviderInfo
    {
        /// <summary>
        /// The file-based defaults are built from the application base directory when the class is
        /// first used.
        /// </summary>
        public static string[] dbDefaultConnStr = new string[]
        {
            "Data Source=localhost;Initial Catalog=JYDB;Integrated Security=True",
            "Server=localhost;Port=3306;Database=jydb;User ID=jydb;Password=jydb",
            "Data Source=" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "JYDB.db"),
            "Data Source=localhost:1521/XE;User Id=system;Password=",
            "Driver={SQLite3};Database=" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "JYDB.db"),
            "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "JYDB.mdb"),
            "DataSource=localhost;Database=JYDB.fdb;User=SYSDBA;Password=",
            "Host=localhost;Port=5432;Database=jydb;Username=jydb;Password=jydb",
            "Server=localhost:50000;Database=JYDB;UID=db2admin;PWD=",
            "Host=localhost;Service=9088;Server=ol_informix;Database=jydb;User ID=informix;Password=",
            "Data Source=" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "JYDB.sdf")
        };

        /// <summary>
        /// Display text for each provider, in the same order as dbDefaultConnStr.
        /// </summary>
        public static string[] dbRemark = new string[]
        {
            "SqlServer数据库，本机实例JYDB",
            "MySql/MariaDB数据库，本机3306端口的jydb",
            "SQLite数据库，程序目录下的JYDB.db（默认）",
            "Oracle数据库，本机1521端口的XE",
            "ODBC数据源，SQLite3驱动打开程序目录下的JYDB.db",
            "OleDb数据源，程序目录下的JYDB.mdb",
            "Firebird数据库，本机JYDB.fdb",
            "PostgreSql数据库，本机5432端口的jydb",
            "DB2数据库，本机50000端口的JYDB",
            "Informix数据库，本机9088端口的jydb",
            "SqlServerCe数据库，程序目录下的JYDB.sdf"
        };
    }
}
