/*
 * Reassembles serial bytes into device frames and acts on them. dealRcv appends each chunk to a
 * growing buffer and repeatedly asks CEquipProtocol.CBasicprotocol for the length of the frame at
 * its front. Complete frames go to dealFrame, which for a parameter reply keeps the raw frame,
 * rebuilds model and fires the UI hooks. LoadInfo and SaveInfo persist that raw frame to XML so it
 * can be restored through the same model path.
 */
using JYCommon;
using JYModel;
using System;
using System.Net.Sockets;
using System.Text;
using System.Windows.Forms;

namespace JYCommon
{
    public class SerialClientInfo
    {
        public const int BufferSize = 1024 * 4;

        /// <summary>
        /// 动态缓冲区
        /// </summary>
        public DynamicBufferManager buff = new DynamicBufferManager(BufferSize);

        /// <summary>
        /// 数据包计数
        /// </summary>
        public int counter = 0;


        /// <summary>
        /// 处理接收
        /// </summary>
        /// <param name="info"></param>
        /// <param name="offset"></param>
        /// <param name="count"></param>
        public void dealRcv(byte[] info, int offset, int count)
        {
            if (buff == null)
            {
                buff = new DynamicBufferManager(BufferSize);
            }

            //写入数据
            buff.WriteBuffer(info, offset, count);

            // Loops while more than five bytes are buffered, since the checker needs five to read
            // the length.
            while (buff.DataCount > 5) //循环处理
            {
                byte[] databuff = buff.GetBytes();
                //检查包
                int plen = CEquipProtocol.CBasicprotocol(databuff);
                // Zero means the declared length is not all here yet; stop and wait for the next
                // chunk.
                if (plen == 0) break;    //数据不完整
                if (plen < 0)
                {
                    // Any invalid verdict drops one byte and rescans, so the loop resynchronises
                    // by sliding forward one byte at a time.
                    buff.Clear(1);
                    continue; //数据无效
                }

                // The frame is removed in finally, so a handler that throws cannot make the same
                // bytes be parsed forever.
                try
                {
                    dealFrame(databuff, plen);
                }
                catch (Exception)
                {

                }
                finally
                {
                    //清除数据
                    buff.Clear(plen);
                }
            }
        }

        public void dealFrame(byte[] src, int count)
        {
            // The copy trims databuff, which can hold following bytes, to exactly this frame.
            byte[] databuffr = new byte[count];
            Array.Copy(src, 0, databuffr, 0, count);
            // Byte 3 is the command code; codes other than 0x81 and 0xC1 are ignored.
            byte commcode = src[3];
            {
                switch (commcode)
                {
                    case 0x81:
                        // The whole frame, header and CRC included, is kept so SaveInfo can write
                        // it and LoadInfo can rebuild model from it.
                        ParamInfo = databuffr;
                        model = CEquipProtocol.CEquiprotocol(databuffr);
                        if (CJYDelegateThread.BasicInfoThread != null)
                        {
                            CJYDelegateThread.BasicInfoThread();
                        }
                        if (CJYDelegateThread.NetInfoThread != null)
                        {
                            CJYDelegateThread.NetInfoThread();
                        }
                        if (CJYDelegateThread.SerialInfoThread != null)
                        {
                            CJYDelegateThread.SerialInfoThread();
                        }
                        MessageBox.Show(string.Format("参数读取成功"));
                        break;
                    case 0xC1:
                        MessageBox.Show(string.Format("参数下载成功"));
                        break;
                }
            }
        }

        /// <summary>
        /// 参数
        /// </summary>
        public byte[] ParamInfo;

        /// <summary>
        /// 模型对象
        /// </summary>
        public CEquipModel model = new CEquipModel();

        /// <summary>
        /// 加载参数
        /// </summary>
        /// <param name="filename"></param>
        public string LoadInfo(string filename)
        {
            try
            {
                if (!System.IO.File.Exists(filename))
                {
                    return "文件不存在";
                }

                System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
                doc.XmlResolver = null;
                //加载
                doc.Load(filename);
                System.Xml.XmlNode root = doc.DocumentElement;
                // A root with another name falls through to the error result.
                if (root.Name.Trim().Equals("SystemParam"))
                {
                    // The attribute holds the JSON form Json.NET gives a byte array, a base64
                    // string, as written by SaveInfo.
                    ParamInfo = Newtonsoft.Json.JsonConvert.DeserializeObject<byte[]>(root.Attributes["ParamInfo"].Value);
                    model = CEquipProtocol.CEquiprotocol(ParamInfo);
                    return "加载成功";
                }
            }
            catch (Exception)
            {

            }
            return "加载异常";
        }

        /// <summary>
        /// 保存
        /// </summary>
        /// <param name="filename"></param>
        public string SaveInfo(string filename)
        {
            try
            {
                System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
                System.Xml.XmlDeclaration xmldecl = doc.CreateXmlDeclaration("1.0", "GBK", null);
                doc.AppendChild(xmldecl);
                System.Xml.XmlElement node = doc.CreateElement("", "SystemParam", "");
                node.SetAttribute("ParamInfo", Newtonsoft.Json.JsonConvert.SerializeObject(ParamInfo));
                doc.AppendChild(node);
                doc.Save(filename);
                return "保存成功";
            }
            catch (Exception)
            {
            }
            return "保存异常";
        }
    }
}
