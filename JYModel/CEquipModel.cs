/*
 * Combines one basic config, one network config, five serial configs and six socket configs into a
 * 600-byte device image. Each part has a fixed slot: basic at 0 (a 100-byte slot with 80 bytes
 * used), network at 100, serial n at 250+8n and socket n at 300+50n, so socket 3 starts at 450.
 * Update and ToByte use the same slots, and the unused tail bytes of each slot stay zero in
 * ToByte's output.
 */
using System;
using System.Collections.Generic;
namespace JYModel
{
    public class CEquipModel
    {
        public CBasicConfigModel BasicConfig = new CBasicConfigModel();
        public CBasicNetConfigModel BasicNetConfig = new CBasicNetConfigModel();
        public List<CSocketConfigModel> SocketModel = new List<CSocketConfigModel>();

        public List<CSerialConfigModel> SerialConfig = new List<CSerialConfigModel>();
        /// <summary>
        /// The list sizes of six and five must match the loop counts in Update and ToByte, which
        /// index the lists directly.
        /// </summary>
        public CEquipModel()
        {
            for (int i = 0; i < 6; i++)
            {
                SocketModel.Add(new CSocketConfigModel());
            }
            for (int i = 0; i < 5; i++)
            {
                SerialConfig.Add(new CSerialConfigModel());
            }
        }
        public int Update(byte[] info, int index)
        {
            if(info == null)
            {
                return 0;
            }
            // Checking the full 600 bytes up front means every slot fits, so the return values of
            // the part updates are not needed.
            if(info.Length < index + 600)
            {
                return 0;
            }
            int offset = 0;
            BasicConfig.Update(info, index+ offset);
            offset = 100;
            BasicNetConfig.Update(info, index  + offset);
            offset = 250;
            for (int i = 0; i < 5; i++)
            {
                SerialConfig[i].Update(info, index + offset);
                offset += 8;
            }
            offset = 300;
            for (int i = 0; i < 6; i++)
            {
                SocketModel[i].Update(info, index + offset);
                offset += 50;
            }
            // After the loop offset is 300 + 6*50 = 600, the full image length.
            return offset;
        }
        public byte[] ToByte()
        {
            byte[] data = new byte[600];
            Array.Copy(BasicConfig.ToByte(), 0, data, 0, 80);
            Array.Copy(BasicNetConfig.ToByte(), 0, data, 100, 150);
            for (int i = 0; i < 5; i++)
            {
                Array.Copy(SerialConfig[i].ToByte(), 0, data, 250 + 8 * i, 6);
            }
            for (int i = 0; i < 6; i++)
            {
                Array.Copy(SocketModel[i].ToByte(), 0, data, 300 + 50 * i, 44);
            }
            return data;
        } 
    }
}
