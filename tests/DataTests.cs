/*
 * Exercises the data layer against the SQLite connection string at index 2 of
 * DbProviderInfo.dbDefaultConnStr: the background CDBQueue writer, CDBHelp's time-window and
 * sampling selects, CDBExcJson's JSON-driven command dispatch and DbUtility.CreateConnection.
 * xUnit builds a new DataTests for each test, so the constructor empties the four tables the tests
 * read before every one. Queue writes land on another thread, so those checks poll with WaitFor
 * instead of reading once, and the queue itself is started only once for the whole run.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Text;
using System.Threading;
using JYDAL;
using JYDbUtility;
using JYModel;
using Xunit;

namespace welnovan.Tests
{
    public class DataTests
    {
        public DataTests()
        {
            // Both settings are static on CDBHelp and must be in place before the first CDBHelp is
            // created here, since every helper in these tests relies on them.
            CDBHelp.ProviderType = DbProviderType.SQLite;
            CDBHelp.ConnStr = DbProviderInfo.dbDefaultConnStr[2];
            using (CDBHelp hp = new CDBHelp())
            {
                // Deletes rows only, so counts in each test start from zero while the schema stays
                // as it is.
                hp.ExecuteNonQuery("DELETE FROM equip_now; DELETE FROM equip_history; DELETE FROM equip_event; DELETE FROM info_event;", null);
            }
        }

        static object Scalar(string sql)
        {
            using (CDBHelp hp = new CDBHelp())
            {
                return hp.ExecuteScalar(sql, null);
            }
        }

        /// <summary>
        /// Polls the count query up to 200 times with 20 ms pauses, about four seconds at most,
        /// leaving early once it equals count; the final Assert then reports the last value if the
        /// writer never caught up.
        /// </summary>
        static void WaitFor(string sql, long count)
        {
            for (int i = 0; i < 200 && Convert.ToInt64(Scalar(sql)) != count; i++)
            {
                Thread.Sleep(20);
            }
            Assert.Equal(count, Convert.ToInt64(Scalar(sql)));
        }

        /// <summary>
        /// Static so it survives across the separate instances xUnit creates for each test.
        /// </summary>
        static bool m_queueStarted;

        /// <summary>
        /// CDBQueue.Close aborts its thread without waiting, so a restart could leave two threads
        /// draining the queues: the tests start it once.
        /// </summary>
        public static void StartQueue()
        {
            if (!m_queueStarted)
            {
                m_queueStarted = true;
                CDBQueue.InitEvent();
            }
        }

        [Fact]
        public void CDBQueueLandsEachRecordInItsTable()
        {
            StartQueue();
            sys_EquipNowModel now = new sys_EquipNowModel();
            now.SN = "SN1";
            // Array indexes are zero-based while the table's columns are numbered from one, so
            // regai[15] is read back as regai16 and regdo[0] as regdo1.
            now.regai[15] = 2.5;
            now.regdo[0] = 5;
            sys_EquipHistoryModel history = new sys_EquipHistoryModel();
            // The history record takes its values from now, so it carries SN1 and regai16=2.5 as
            // checked below.
            history.Copy(now);
            CDBQueue.AddQueue(now);
            CDBQueue.AddQueue(history);
            CDBQueue.AddQueue(new sys_EventInfoModel("登录", "设备登录", "Equip_SN1", "info", DateTime.Now, "remark"));
            CDBQueue.AddQueue(new sys_EquipEventModel { SN = "SN1", EventType = "t", EventInfo = "i", EventTime = DateTime.Now, Remark = "r" });
            WaitFor("SELECT count(*) FROM equip_history WHERE SN='SN1' AND regai16=2.5", 1);
            WaitFor("SELECT count(*) FROM info_event WHERE EventID='Equip_SN1' AND EventLevel='登录'", 1);
            WaitFor("SELECT count(*) FROM equip_event WHERE SN='SN1'", 1);
            WaitFor("SELECT count(*) FROM equip_now WHERE SN='SN1' AND regdo1=5", 1);
            // A second current record for the same SN must replace the first rather than add a
            // row: regdo1 becomes 6 and equip_now still holds a single row.
            sys_EquipNowModel again = new sys_EquipNowModel();
            again.SN = "SN1";
            again.regdo[0] = 6;
            CDBQueue.AddQueue(again);
            WaitFor("SELECT count(*) FROM equip_now WHERE SN='SN1' AND regdo1=6", 1);
            Assert.Equal(1L, Convert.ToInt64(Scalar("SELECT count(*) FROM equip_now")));
            // Four threads add 100 events each at once, so waiting for all 400 rows shows that
            // concurrent AddQueue calls lose nothing.
            Thread[] producers = new Thread[4];
            for (int t = 0; t < producers.Length; t++)
            {
                producers[t] = new Thread(() =>
                {
                    for (int i = 0; i < 100; i++)
                    {
                        CDBQueue.AddQueue(new sys_EquipEventModel { SN = "MANY" });
                    }
                });
                producers[t].Start();
            }
            foreach (Thread producer in producers)
            {
                producer.Join();
            }
            WaitFor("SELECT count(*) FROM equip_event WHERE SN='MANY'", 400);
        }

        [Fact]
        public void CDBHelpSelectsByTimeAndSamples()
        {
            sys_EquipHistoryServices services = new sys_EquipHistoryServices();
            sys_EquipHistoryModel history = new sys_EquipHistoryModel();
            // These inserts go straight through the service, not the queue, so the rows exist as
            // soon as InsertDataExec returns "OK"; the same model object is reused with only SN
            // changed.
            for (int i = 0; i < 10; i++)
            {
                history.SN = "H" + i;
                Assert.Equal("OK", services.InsertDataExec(history));
            }
            using (CDBHelp hp = new CDBHelp())
            {
                // Moves H9 two days back, out of the one-hour-either-side window built next, so
                // nine of the ten rows fall inside it.
                hp.ExecuteNonQuery("UPDATE equip_history SET CreateDate=datetime('now','localtime','-2 days') WHERE SN='H9'", null);
                DateTime begin = DateTime.Now.AddHours(-1), end = DateTime.Now.AddHours(1);
                Assert.Equal(9, hp.GetDBTableCount("equip_history", "", begin, end));
                // A missing table gives -1 rather than an exception.
                Assert.Equal(-1, hp.GetDBTableCount("no_table", "", begin, end));
                DataTable all = hp.SelectAllDataTableBetweenTime("equip_history", "SN", begin, end);
                Assert.Equal(9, all.Rows.Count);
                // A sampling step of 20, larger than the row count, still returns all nine rows;
                // the later call with step 3 is expected to keep only rows whose ID is a multiple
                // of 3.
                Assert.Equal(9, hp.SelectDataTableBetweenTime("equip_history", "", 20, begin, end).Rows.Count);
                // IDs are not fixed from run to run, so the expected sample count is worked out
                // from the lowest ID: the nine in-window rows are H0 to H8 at IDs first to
                // first+8, and if first is 1 the multiples of 3 are 3, 6 and 9, giving 3.
                long first = Convert.ToInt64(hp.ExecuteScalar("SELECT min(ID) FROM equip_history", null));
                int expected = 0;
                for (long id = first; id < first + 9; id++)
                {
                    expected += id % 3 == 0 ? 1 : 0;
                }
                Assert.Equal(expected, hp.SelectDataTableBetweenTime("equip_history", "", 3, begin, end).Rows.Count);
                // The CDbInParam binds the value H3 to the SN parameter, so exactly that row comes
                // back.
                DataTable one = hp.SelectDataTableExec("equip_history", "SN", "SN=@SN", new[] { new CDbInParam(DbType.String, "H3", "SN") });
                Assert.Equal("H3", one.Rows[0]["SN"]);
                // TimeExec filters by SN and time, so H9, now two days old, is found only once the
                // window start is pushed three days back.
                Assert.Equal(0, services.TimeExec("H9", begin, end).Rows.Count);
                Assert.Equal(1, services.TimeExec("H9", begin.AddDays(-3), end).Rows.Count);
            }
        }

        /// <summary>
        /// Builds the JSON pair [sql, inparam] and puts it after two leading bytes, then passes
        /// offset 2 and the remaining length, so Execute must read only that slice of the buffer.
        /// </summary>
        static string Run(string code, string sql, string inparam)
        {
            string msg = Newtonsoft.Json.JsonConvert.SerializeObject(new[] { sql, inparam });
            byte[] info = Encoding.UTF8.GetBytes("##" + msg);
            return CDBExcJson.Execute(code, info, 2, info.Length - 2);
        }

        [Fact]
        public void CDBExcJsonExecutesEachCodeType()
        {
            // The parameter list travels as JSON text; passing the string "null" instead means no
            // parameters.
            string inparam = Newtonsoft.Json.JsonConvert.SerializeObject(new[] { new CDbInParam(DbType.String, "E1", "SN") });
            // A non-query returns the affected row count as text, here "1".
            Assert.Equal("1", Run("DBExecuteNonQuery", "INSERT INTO equip_event(SN) VALUES(@SN)", inparam));
            Assert.Contains("\"SN\":\"E1\"", Run("DBExecuteDataTable", "SELECT SN FROM equip_event WHERE SN=@SN", inparam));
            // A data set comes back as JSON keyed by table name, with the result under "Table".
            Assert.Contains("\"Table\":[{\"SN\":\"E1\"}]", Run("DBExecuteDataSet", "SELECT SN FROM equip_event", "null"));
            Assert.Equal("1", CDBExcJson.ExecuteScalar("SELECT count(*) FROM equip_event WHERE SN=@SN", inparam));
            // An unknown code, SQL that fails and JSON that does not parse each give "Error"
            // rather than throwing.
            Assert.Equal("Error", Run("Unknown", "SELECT 1", "null"));
            Assert.Equal("Error", Run("DBExecuteNonQuery", "NOT SQL", "null"));
            // A truncated JSON array, missing its second element and closing bracket.
            byte[] bad = Encoding.UTF8.GetBytes("[\"only one\"");
            Assert.Equal("Error", CDBExcJson.Execute("DBExecuteDataTable", bad, 0, bad.Length));
        }

        [Fact]
        public void CreateConnectionOpensTheSQLiteDatabase()
        {
            // Builds the connection directly from the same connection string rather than through
            // CDBHelp, then checks the schema already holds equip_history.
            using (DbConnection connection = DbUtility.CreateConnection(DbProviderInfo.dbDefaultConnStr[2], DbProviderType.SQLite))
            {
                connection.Open();
                DbCommand cmd = connection.CreateCommand();
                cmd.CommandText = "SELECT count(*) FROM sqlite_master WHERE name='equip_history'";
                Assert.Equal(1L, Convert.ToInt64(cmd.ExecuteScalar()));
            }
        }
    }
}
