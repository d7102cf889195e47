/*
 * Defines the data contracts sent over WCF and the control service that fills them. JYCtrlService
 * passes every call except DoWork through CheckMima. It then either hands an output request to
 * EquipServer.CEquipServer.AddOprParam or reads the shared CEquipServer.m_EquipInfo table. For
 * each unit it reads, it copies m_equipnowmodel into a fresh CEquipNowInfo, which is the object
 * sent in the reply. COprDOParam bundles the same six arguments that EquipServerEvent takes one by
 * one, and JYDBService reuses CheckMima and AllEquipInfoNow from here.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Runtime.Serialization;
using System.ServiceModel;

namespace JYWCFServer
{
    [DataContract]
    public class CEquipNowInfo
    {
        [DataMember]
        public int ID { get; set; }
        [DataMember]
        public string SN { get; set; }
        [DataMember]
        public int[] regdi { get; set; }
        [DataMember]
        public int[] regdo { get; set; }
        [DataMember]
        public double[] regai { get; set; }
        [DataMember]
        public DateTime AITime { get; set; }
        [DataMember]
        public DateTime DOTime { get; set; }
        [DataMember]
        public DateTime DITime { get; set; }
        [DataMember]
        public DateTime AOTime { get; set; }
        [DataMember]
        public string ip { get; set; }
        [DataMember]
        public string mbInfo { get; set; }
        /// <summary>
        /// Fixes the array sizes that Copy depends on: 4 DI, 4 DO and 16 AI slots. A default object
        /// therefore reads SN " ", ID 0, zeroed registers and the construction time in all four
        /// timestamps.
        /// </summary>
        public CEquipNowInfo()
        {
            SN = " ";
            regdi = new int[4];
            regdo = new int[4];
            regai = new double[16];
            AITime = System.DateTime.Now;
            DITime = System.DateTime.Now;
            DOTime = System.DateTime.Now;
            AOTime = System.DateTime.Now;
        }

        /// <summary>
        /// Writes values element by element into this object's existing arrays, so the counts stay
        /// 4, 4 and 16. The model's regdi and regdo need at least 4 entries and regai at least 16,
        /// otherwise the indexing throws.
        /// </summary>
        public void Copy(JYModel.sys_EquipNowModel model)
        {
            this.ID = model.ID;
            this.SN = model.SN;
            for (int i = 0; i < 4; i++)
            {
                this.regdi[i] = model.regdi[i];
                this.regdo[i] = model.regdo[i];
            }
            for (int i = 0; i < 16; i++)
            {
                this.regai[i] = model.regai[i];
            }
            this.AITime = model.AITime;
            this.DITime = model.DITime;
            this.DOTime = model.DOTime;
            this.AOTime = model.AOTime;
            this.ip = model.ip;
            this.mbInfo = model.mbInfo;
        }
    }

    [DataContract]
    public class COprDOParam
    {
        [DataMember]
        public string oprtype { get; set; }
        /// <summary>
        /// 通信模块唯一编码
        /// </summary>
        [DataMember]
        public string unid { get; set; }
        /// <summary>
        /// 通道端口1～16
        /// </summary>
        [DataMember]
        public int io { get; set; }
        /// <summary>
        /// 单次操作次数
        /// </summary>
        [DataMember]
        public int cnt { get; set; }
        /// <summary>
        /// 单次闭合时间
        /// </summary>
        [DataMember]
        public int time1 { get; set; }
        /// <summary>
        /// 单次断开时间
        /// </summary>
        [DataMember]
        public int time2 { get; set; }
    }

    public class JYCtrlService : IJYCtrlService
    {
        /// <summary>
        /// 访问码是否正确，访问码取自程序App.config的appSettings，两个服务共用
        /// </summary>
        internal static bool CheckMima(string mima)
        {
            // A missing key gives null, and the null test then rejects every mima, null included,
            // so all guarded calls answer null until the setting exists. The string comparison is
            // ordinal and case-sensitive.
            string setting = ConfigurationManager.AppSettings["JYWCFServer.mima"];
            return setting != null && mima == setting;
        }

        public string DoWork()
        {
            return "JYCtlServices" + System.DateTime.Now;
        }

        public string EquipServerEvent(string oprtype, string unid, int io, int cnt, int time1, int time2, string mima)
        {
            if (!CheckMima(mima))
            {
                return null;
            }
            // The reply is built as soon as AddOprParam returns, so it confirms only that the
            // request was handed over; for example, unid "A1" yields "[unid][A1][ok]".
            EquipServer.CEquipServer.AddOprParam(oprtype, unid, io, cnt, time1, time2);
            return string.Format("[unid][{0}][ok]", unid);
        }

        public string EquipOprDO(COprDOParam opr, string mima)
        {
            if (!CheckMima(mima))
            {
                return null;
            }
            // Same path as EquipServerEvent, with the six values taken from the fields of opr.
            EquipServer.CEquipServer.AddOprParam(opr.oprtype, opr.unid, opr.io, opr.cnt, opr.time1, opr.time2);
            return string.Format("[unid][{0}][ok]", opr.unid);
        }

        public List<CEquipNowInfo> AllEquipInfoNow(string mima)
        {
            if (CheckMima(mima))
            {
                List<CEquipNowInfo> list = new List<CEquipNowInfo>();
                // Walks every key in the shared table. A null result means the mima check failed,
                // while an empty list means no units are present.
                foreach (string key in EquipServer.CEquipServer.m_EquipInfo.Keys)
                {
                    try
                    {
                        CEquipNowInfo info = new CEquipNowInfo();
                        // Any exception from the lookup or from Copy is swallowed, so that unit is
                        // left out and the list can be shorter than the key count.
                        info.Copy(EquipServer.CEquipServer.m_EquipInfo[key].m_equipnowmodel);
                        list.Add(info);
                    }
                    catch (Exception)
                    { }
                }

                return list;
            }
            else
            {
                return null;
            }
        }

        public List<string> AllEquipSNNow(string mima)
        {
            if (!CheckMima(mima))
            {
                return null;
            }
            List<string> list = new List<string>();
            // Returns the table keys themselves, which are the values EquipInfoNow accepts as
            // unid.
            foreach (string key in EquipServer.CEquipServer.m_EquipInfo.Keys)
            {
                list.Add(key);
            }

            return list;
        }

        public CEquipNowInfo EquipInfoNow(string unid, string mima)
        {
            if (!CheckMima(mima))
            {
                return null;
            }
            CEquipNowInfo info = new CEquipNowInfo();

            // An unknown unid still returns the default object rather than null, so callers can
            // tell it apart only by its contents, such as SN " " and ID 0. Unlike AllEquipInfoNow,
            // this method does not catch an exception from Copy.
            if (EquipServer.CEquipServer.m_EquipInfo.ContainsKey(unid))
            {
                info.Copy(EquipServer.CEquipServer.m_EquipInfo[unid].m_equipnowmodel);
            }

            return info;
        }
    }
}
