/*
 * Carries one device's current state as a JSON data contract. The constructor sizes the arrays to
 * 4, 4 and 16 and stamps all four times with local now. Copy then overwrites everything from a
 * sys_EquipNowModel, so an instance that is never copied serializes zeroed arrays and current
 * times.
 */
using System;
using System.Runtime.Serialization;
using JYModel;
namespace JYRestfulService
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
        /// Arrays must be allocated here because Copy writes into them by index instead of
        /// replacing them.
        /// </summary>
        public CEquipNowInfo()
        {
            SN = " ";
            regdi = new int[4];
            regdo = new int[4];
            regai = new double[16];
            AITime = DateTime.Now;
            DITime = DateTime.Now;
            DOTime = DateTime.Now;
            AOTime = DateTime.Now;
        }
        /// <summary>
        /// Copies elements rather than arrays and reads exactly 4 and 16 entries, so a null model
        /// or shorter model arrays throw.
        /// </summary>
        public void Copy(JYModel.sys_EquipNowModel model)
        {
            ID = model.ID;
            SN = model.SN;
            for (int i = 0; i < 4; i++)
            {
                regdi[i] = model.regdi[i];
                regdo[i] = model.regdo[i];
            }
            for (int i = 0; i < 16; i++)
            {
                regai[i] = model.regai[i];
            }
            AITime = model.AITime;
            DITime = model.DITime;
            DOTime = model.DOTime;
            AOTime = model.AOTime;
            ip = model.ip;
            mbInfo = model.mbInfo;
        }
    }
}
