/*
 * Converts between byte arrays and strings, 16-bit integers and dotted IPv4 addresses, mainly to
 * build fixed-width protocol fields. The two string encoders build bytes either by parsing hex
 * digit pairs or through Encoding.Default, then pass them to CopyByte, which pads or truncates
 * them to the requested width. StringtoLenByte also puts a length byte in front of the data.
 * HextoString turns bytes back into text, and the remaining helpers handle big-endian 16-bit
 * values and four-byte addresses. No state is shared, and several helpers swallow exceptions and
 * return defaults instead of throwing.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace GalveBex
{
    /// <summary>
    ///  byte与其他数据类型的转换.
    /// </summary>
    public static class CHex
    {
        /// <summary>
        /// 复制，将byte数组复制到足够的长度，不足自动补0.
        /// </summary>
        /// <returns>复制到的数组.</returns>
        /// <param name="src">长度不足的数组.</param>
        /// <param name="len">复制后的长度.</param>
        /// <param name="ascii">不足自动补ascii字符.</param>
        public static byte[] CopyByte(byte[] src, int len, byte ascii = 0x00)
        {
            // i is declared outside the loops so the padding loop starts exactly where copying
            // stopped.
            int i;

            //目标长度为0，返回原数据
            if (len == 0x00)
            {
                // A zero length returns the same src array instance, not a copy, so later changes
                // to the result also change src.
                return src;
            }

            //不允许输出负值长度的字节数组
            if (len < 0x00)
            {
                return null;
            }

            var dest = new byte[len];

            // Copies min(len, src.Length) bytes and drops any source bytes beyond len. For
            // example, src {1,2} with len 4 and ascii 0x20 gives {1,2,0x20,0x20}, while five
            // source bytes with len 3 keep only the first three.
            for (i = 0x00; i < len; i++)
            {
                if (i < src.Length)
                {
                    dest [i] = src [i];
                    continue;
                }//if

                break;
            }//for

            for (; i < len; i++)
            {
                dest [i] = ascii;
            }//for

            return dest;
        }

        /// <summary>
        /// 用于we-chat Gat协议，长度+字符串，字符串补0.
        /// </summary>
        /// <returns>暂时为byte[]，gat协议前面有个长度字节，.</returns>
        /// <param name="str">字符串.</param>
        /// <param name="len">长度.</param>
        /// <param name="isHex">为true，字符串转为hex格式长度为字符串长度的1/2.</param>
        /// <param name="ascii">ascii默认为0.</param>
        public static byte[] StringtoLenByte(string str, int len, bool isHex = false, byte ascii = 0x00)
        {
            byte[] dest;

            //转为hex
            if (isHex == true)
            {
                // Matches non-overlapping pairs of hex digits in either case and skips every other
                // character, so "1a 2B3" yields 0x1A and 0x2B and ignores the lone trailing "3".
                MatchCollection mc = Regex.Matches(str, "(?i)[\\da-f]{2}");

                List<byte> hex = new List<byte>();

                byte j = 0x00;

                //长度先设为0x00，后续返回时再修改
                hex.Add(j);

                foreach (Match m in mc)
                {
                    //处理正则获取的字符
                    j++;
                    hex.Add(Convert.ToByte(m.Value, 16));
                }// foreach

                //gat协议转换为字符串保留数据长度和end标志
                hex [0x00] = (byte)(0x80 + j);
                dest = hex.ToArray();
            } else
            {
                //转为Default.GetByte，长度+字符
                byte[] str2byte = Encoding.Default.GetBytes(str);

                //str2byte和dest是两份不同的数组，改变dest不会影响到str2byte
                dest = new byte[str2byte.Length + 0x01];
                // In this branch the first byte is the plain count of encoded bytes, without the
                // 0x80 flag.
                dest [0x00] = (byte)str2byte.Length;
                Array.Copy(str2byte, 0x00, dest, 0x01, str2byte.Length);
            }                

            // Padding or truncation covers the whole array including the prefix byte, so a len
            // smaller than the data cuts bytes while the prefix still records the full count.
            return CopyByte(dest, len, ascii);
        }

        /// <summary>
        /// 字符串转为hex格式数组，不足的长度自动补以ascii.
        /// </summary>
        /// <returns>The toHex.</returns>
        /// <param name="str">自动转为default编码.</param>
        /// <param name="len">长度.</param>
        /// <param name="isHex">如果为true，转为hex格式，长度为字符串的1/2.</param>
        /// <param name="ascii">不足补自动的值.</param>
        public static byte[] StringtoHex(string str, int len, bool isHex = false, byte ascii = 0x00)
        {
            byte[] dest;

            //转为hex
            if (isHex == true)
            {
                MatchCollection mc = Regex.Matches(str, "(?i)[\\da-f]{2}");

                List<byte> hex = new List<byte>();

                foreach (Match m in mc)
                {
                    hex.Add(Convert.ToByte(m.Value, 16));
                }// foreach

                dest = hex.ToArray();
            } else
            {
                //转为Default.GetByte
                dest = Encoding.Default.GetBytes(str);
            }                

            // Parses hex pairs the same way as StringtoLenByte but adds no prefix byte, so the
            // output is only the data padded or cut to len.
            return CopyByte(dest, len, ascii);
        }

        /// <summary>
        /// 字节数组转为字符串.16进制显示时每个字节以空格结束.default编码时，会自动在0处截取.
        /// </summary>
        /// <returns>转换后的字符串.</returns>
        /// <param name="info">被转换的字符串.</param>
        /// <param name="index">开始位置.</param>
        /// <param name="count">转换的长度.</param>
        /// <param name="isHex">如果为true，转为16进制显示.</param>
        public static string HextoString(byte[] info, int index = 0x00, int count = 0x00, bool isHex = false)
        {
            try
            {
                // A zero count returns an empty string before info is read.
                if (count == 0x00)
                {
                    return "";
                }

                if (isHex == true)
                {
                    StringBuilder sb = new StringBuilder();

                    for (int i = 0x00; i < count; i++)
                    {    
                        // Each byte becomes two uppercase hex digits followed by a space, so
                        // {0x0A,0xFF} gives "0A FF " with a trailing space.
                        sb.Append(string.Format("{0:X2} ", info [index + i]));
                    }//for
                    return sb.ToString();
                }

                // Only the text before the first NUL character is returned, so bytes of "AB\0CD"
                // give "AB" and zero padding from CopyByte is dropped.
                return Encoding.Default.GetString(info, index, count).Split('\0')[0x00];
            }
            catch (Exception)
            {
            }

            // An out-of-range index or count, or a null array, ends up here and yields an empty
            // string.
            return "";         
        }
            
        /// <summary>
        /// u16  to  byte[]
        /// </summary>
        /// <returns>The to byte.</returns>
        /// <param name="data">Data.</param>
        public static byte[] u16tobyte(ushort data)
        {
            // Big-endian order: 0x1234 becomes {0x12,0x34}.
            return new byte[] { (byte)((data >> 8) & 0xFF), (byte)(data & 0xFF) };
        }

        /// <summary>
        /// byte[]  to  u16.
        /// </summary>
        /// <returns>The to u16.</returns>
        /// <param name="src">Source.</param>
        /// <param name="index">Index.</param>
        public static ushort bytetou16(byte[] src, int index)
        {
            // Reverses u16tobyte by reading src[index] as the high byte and src[index+1] as the
            // low byte.
            return (ushort)((src [index] << 8) + src [index + 1]);
        }


        /// <summary>
        /// string 192.168.0.1  to  byte[] .
        /// </summary>
        /// <returns>The toip.</returns>
        /// <param name="ip">String ip.</param>
        public static byte[] stringtoip(string ip)
        {
            byte[] dest = new byte[0x04];

            try
            {
                // Each part must be a decimal number from 0 to 255, and any parts after the fourth
                // are ignored.
                var sp = ip.Split('.');
                dest [0x00] = Convert.ToByte(sp [0x00]);
                dest [0x01] = Convert.ToByte(sp [0x01]);
                dest [0x02] = Convert.ToByte(sp [0x02]);
                dest [0x03] = Convert.ToByte(sp [0x03]);
            }             
            catch (Exception)
            {
            }

            // If parsing fails part-way, for example with fewer than four parts, a non-number or a
            // value above 255, bytes already parsed are kept and the rest stay zero, so "10.0.x.1"
            // returns {10,0,0,0}.
            return dest;
        }

        /// <summary>
        /// byte[] ip address to string ip
        /// </summary>
        /// <returns>The toip.</returns>
        /// <param name="ip">Ip.</param>
        public static string iptostring(byte[] ip)
        {
            // This default is returned when ip is null or has fewer than four bytes, and any bytes
            // after the fourth are ignored.
            var dest = "0.0.0.0";

            try
            {
                dest = string.Format("{0}.{1}.{2}.{3}", ip [0x00], ip [0x01], ip [0x02], ip [0x03]);
            }             
            catch (Exception)
            {
            }

            return dest;
        }
    }
}
