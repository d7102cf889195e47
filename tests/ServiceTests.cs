/*
 * Hosts the WCF control and database services and the REST control service inside the test process
 * and calls them over HTTP, checking that every call with a wrong password returns nothing and
 * queues nothing, and that the right password reaches CEquipServer and the database. The
 * constructor, run again for each test, points CDBHelp at SQLite, clears the operation queue and
 * stores one current device, WCF1 with regai[2]=7.5, before opening the hosts; Dispose closes them
 * and clears CEquipServer again. The hosts take their endpoints from configuration, with REST and
 * SOAP calls on different ports.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.ServiceModel;
using System.ServiceModel.Web;
using EquipServer;
using JYDAL;
using JYDbUtility;
using JYModel;
using Xunit;

namespace welnovan.Tests
{
    public class ServiceTests : IDisposable
    {
        /// <summary>
        /// Kept so Dispose can close every host; the WebServiceHost derives from ServiceHost and
        /// shares the list.
        /// </summary>
        List<ServiceHost> m_hosts = new List<ServiceHost>();

        public ServiceTests()
        {
            CDBHelp.ProviderType = DbProviderType.SQLite;
            CDBHelp.ConnStr = DbProviderInfo.dbDefaultConnStr[2];
            CEquipServer.Init();
            sys_EquipNowModel model = new sys_EquipNowModel() { SN = "WCF1" };
            model.regai[2] = 7.5;
            CEquipServer.UpdateEquipInfo(model);
            m_hosts.Add(new ServiceHost(typeof(JYWCFServer.JYCtrlService)));
            m_hosts.Add(new ServiceHost(typeof(JYWCFServer.JYDBService)));
            m_hosts.Add(new WebServiceHost(typeof(JYRestfulService.JYCtrlService)));
            foreach (ServiceHost host in m_hosts)
            {
                host.Open();
            }
        }

        public void Dispose()
        {
            foreach (ServiceHost host in m_hosts)
            {
                host.Close();
            }
            CEquipServer.Init();
        }

        /// <summary>
        /// Plain GET on the REST service, returning the raw JSON text of the response body.
        /// </summary>
        static string Get(string path)
        {
            using (WebClient client = new WebClient())
            {
                return client.DownloadString("http://127.0.0.1:8080/JYCtrlService.svc/" + path);
            }
        }

        /// <summary>
        /// SOAP client for contract T over BasicHttpBinding, on the other port.
        /// </summary>
        static T Channel<T>(string name)
        {
            return new ChannelFactory<T>(new BasicHttpBinding(), "http://127.0.0.1:8081/" + name).CreateChannel();
        }

        [Fact]
        public void RestEquipOprOneQueuesTheOperation()
        {
            // A wrong password gives an empty or null body, which Replace maps to "", and queues
            // no operation for R1.
            Assert.Equal("", Get("EquipOprOne?oprtype=OPENONE&unid=R1&io=2&time1=5&mima=wrong").Replace("null", ""));
            Assert.Null(CEquipServer.GetOprParam("R1"));
            // The REST reply is JSON, so the ok string arrives wrapped in quotes; the REST
            // password also differs from the one the WCF tests use.
            Assert.Equal("\"[unid][R1][ok]\"", Get("EquipOprOne?oprtype=OPENONE&unid=R1&io=2&time1=5&mima=CHANGE_ME_PASSWORD"));
            // The query parameters io and time1 land in the queued COprParam's IO and Time1.
            COprParam code = CEquipServer.GetOprParam("R1");
            Assert.Equal("OPENONE", code.OprType);
            Assert.Equal(2, code.IO);
            Assert.Equal(5, code.Time1);
        }

        [Fact]
        public void RestListsDevicesOnlyWithTheRightPassword()
        {
            Assert.Contains("\"SN\":\"WCF1\"", Get("AllEquipInfoNow?mima=CHANGE_ME_PASSWORD"));
            // The device list holds only WCF1, the one the constructor stored.
            Assert.Equal("[\"WCF1\"]", Get("AllEquipSNNow?mima=CHANGE_ME_PASSWORD"));
            Assert.Equal("", Get("AllEquipSNNow?mima=wrong").Replace("null", ""));
            Assert.Equal("", Get("AllEquipInfoNow?mima=wrong").Replace("null", ""));
            Assert.Contains("\"SN\":\"WCF1\"", Get("EquipInfoNow?unid=WCF1&mima=CHANGE_ME_PASSWORD"));
            Assert.Equal("", Get("EquipInfoNow?unid=WCF1&mima=wrong").Replace("null", ""));
        }

        [Fact]
        public void WcfCtrlServiceQueuesAndListsDevices()
        {
            JYWCFServer.IJYCtrlService ctrl = Channel<JYWCFServer.IJYCtrlService>("JYCtrlService");
            JYWCFServer.COprDOParam opr = new JYWCFServer.COprDOParam() { oprtype = "OPEN", unid = "W1", io = 4 };
            // Both the structured EquipOprDO and the flat EquipServerEvent refuse a wrong password
            // with null and queue nothing.
            Assert.Null(ctrl.EquipOprDO(opr, "wrong"));
            Assert.Null(ctrl.EquipServerEvent("OPEN", "W1", 4, 0, 0, 0, "wrong"));
            Assert.Null(CEquipServer.GetOprParam("W1"));
            Assert.Equal("[unid][W1][ok]", ctrl.EquipOprDO(opr, "ACCESS_CODE_PLACEHOLDER"));
            Assert.Equal(4, CEquipServer.GetOprParam("W1").IO);
            // The device data comes back typed over SOAP, so regai[2] is the 7.5 the constructor
            // stored.
            Assert.Equal(7.5, ctrl.AllEquipInfoNow("ACCESS_CODE_PLACEHOLDER")[0].regai[2]);
            Assert.Equal(new List<string> { "WCF1" }, ctrl.AllEquipSNNow("ACCESS_CODE_PLACEHOLDER"));
            Assert.Null(ctrl.AllEquipSNNow("wrong"));
            Assert.Null(ctrl.AllEquipInfoNow("wrong"));
            Assert.Equal("WCF1", ctrl.EquipInfoNow("WCF1", "ACCESS_CODE_PLACEHOLDER").SN);
            Assert.Null(ctrl.EquipInfoNow("WCF1", "wrong"));
        }

        [Fact]
        public void WcfDBServiceWritesThenReadsTheDatabase()
        {
            JYWCFServer.IJYDBService db = Channel<JYWCFServer.IJYDBService>("JYDBService");
            string inparam = Newtonsoft.Json.JsonConvert.SerializeObject(new[] { new CDbInParam(System.Data.DbType.String, "WCFDB", "SN") });
            // Each database call with the wrong password returns null; the insert with the right
            // password then reports one row affected.
            Assert.Null(db.DBExecuteNonQuery("INSERT INTO equip_event(SN) VALUES(@SN)", inparam, "wrong"));
            Assert.Null(db.DBExecuteDataTable("SELECT SN FROM equip_event WHERE SN=@SN", inparam, "wrong"));
            Assert.Null(db.AllEquipInfoNow("wrong"));
            Assert.Equal("1", db.DBExecuteNonQuery("INSERT INTO equip_event(SN) VALUES(@SN)", inparam, "ACCESS_CODE_PLACEHOLDER"));
            Assert.Contains("\"SN\":\"WCFDB\"", db.DBExecuteDataTable("SELECT SN FROM equip_event WHERE SN=@SN", inparam, "ACCESS_CODE_PLACEHOLDER"));
            Assert.Equal("WCF1", db.AllEquipInfoNow("ACCESS_CODE_PLACEHOLDER")[0].SN);
        }
    }
}
