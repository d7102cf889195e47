// Stand-in for a networked I/O module (hardware these machines lack): it connects to the server
// as one device and answers as a Modbus RTU slave, to its own address and to 254, replying with
// the address asked. Input registers 1000-1019 hold the heartbeat, the AI values start at input
// register 0 (aimode 0 and 1) or 50 (aimode 2 and 3), coils are its DO state, discrete inputs its
// DI state, and holding registers are stored by 06 and 0x10 and read by 03.
//   mono JYDevice.exe [host] [port] [--sn JY0001] [--addr 1] [--ai 8] [--di 8] [--do 8]
//                     [--aimode 0] [--inverse 0] [--values 1,2.5,...] [--dibits 0x05]
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace JYDevice
{
    public class CDevice
    {
        public string SN = "JY0001";
        public int Addr = 1;
        public int AINum = 8;
        public int DINum = 8;
        public int DONum = 8;
        public int AIMode;
        public bool Inverse;
        public double[] AI = new double[16];
        public uint DI;
        public uint DO;
        public ushort[] Holding = new ushort[2048];
        private TcpClient m_client;

        public static void Main(string[] args)
        {
            CDevice device = new CDevice();
            string host = "127.0.0.1";
            int port = 60000;
            List<string> positional = new List<string>();
            for (int i = 0; i < args.Length; i++)
            {
                string value = i + 1 < args.Length ? args[i + 1] : "";
                switch (args[i])
                {
                    case "--sn": device.SN = value; i++; break;
                    case "--addr": device.Addr = int.Parse(value); i++; break;
                    case "--ai": device.AINum = int.Parse(value); i++; break;
                    case "--di": device.DINum = int.Parse(value); i++; break;
                    case "--do": device.DONum = int.Parse(value); i++; break;
                    case "--aimode": device.AIMode = int.Parse(value); i++; break;
                    case "--inverse": device.Inverse = value == "1"; i++; break;
                    case "--dibits": device.DI = Convert.ToUInt32(value, value.StartsWith("0x") ? 16 : 10); i++; break;
                    case "--values":
                        string[] values = value.Split(',');
                        for (int j = 0; j < values.Length && j < 16; j++)
                        {
                            device.AI[j] = double.Parse(values[j], CultureInfo.InvariantCulture);
                        }
                        i++;
                        break;
                    default: positional.Add(args[i]); break;
                }
            }
            if (positional.Count > 0) host = positional[0];
            if (positional.Count > 1) port = int.Parse(positional[1]);
            Console.WriteLine("device {0} addr {1} -> {2}:{3}", device.SN, device.Addr, host, port);
            device.Run(host, port);
        }

        /// <summary>
        /// Connects and answers until the server closes the connection.
        /// </summary>
        public void Run(string host, int port)
        {
            m_client = new TcpClient(host, port);
            NetworkStream stream = m_client.GetStream();
            List<byte> pending = new List<byte>();
            byte[] buffer = new byte[1024];
            int count;
            try
            {
                while ((count = stream.Read(buffer, 0, buffer.Length)) > 0)
                {
                    for (int i = 0; i < count; i++)
                    {
                        pending.Add(buffer[i]);
                    }
                    int len;
                    while ((len = RequestLength(pending)) > 0 && pending.Count >= len)
                    {
                        byte[] request = pending.GetRange(0, len).ToArray();
                        pending.RemoveRange(0, len);
                        byte[] reply = Answer(request);
                        if (reply != null)
                        {
                            Console.WriteLine("{0} <- {1} -> {2}", SN, BitConverter.ToString(request), BitConverter.ToString(reply));
                            stream.Write(reply, 0, reply.Length);
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            m_client.Close();
        }

        public void Start(string host, int port)
        {
            Thread thread = new Thread(() => Run(host, port));
            thread.IsBackground = true;
            thread.Start();
        }

        public void Close()
        {
            m_client?.Close();
        }

        private static int RequestLength(List<byte> data)
        {
            if (data.Count < 7)
            {
                return 0;
            }
            return data[1] == 0x0F || data[1] == 0x10 ? 9 + data[6] : 8;
        }

        private static ushort Crc(byte[] data, int count)
        {
            ushort crc = 0xFFFF;
            for (int i = 0; i < count; i++)
            {
                crc ^= data[i];
                for (int j = 0; j < 8; j++)
                {
                    crc = (ushort)((crc & 1) != 0 ? (crc >> 1) ^ 0xA001 : crc >> 1);
                }
            }
            return crc;
        }

        private static void Word32(List<ushort> regs, long value)
        {
            regs.Add((ushort)(value >> 16));
            regs.Add((ushort)value);
        }

        //输入寄存器：心跳包与AI
        private ushort[] InputRegisters(int start)
        {
            List<ushort> regs = new List<ushort>();
            if (start >= 1000)
            {
                byte[] sn = new byte[12];
                Encoding.ASCII.GetBytes(SN).CopyTo(sn, 0);
                for (int i = 0; i < 12; i += 2)
                {
                    regs.Add((ushort)((sn[i] << 8) + sn[i + 1]));
                }
                regs.AddRange(new ushort[] { 0x0888, (ushort)Addr, (ushort)AIMode, (ushort)AINum, (ushort)DINum, (ushort)DONum, 0, (ushort)(Inverse ? 1 : 0) });
                //DI与DO各4字节，第1字节的bit0为第1路
                foreach (uint state in new uint[] { DI, DI >> 16, DO, DO >> 16 })
                {
                    regs.Add((ushort)(((state & 0xFF) << 8) | ((state >> 8) & 0xFF)));
                }
                regs.AddRange(new ushort[2]);
                return regs.ToArray();
            }
            for (int i = 0; i < AINum; i++)
            {
                if (AIMode == 0)
                {
                    regs.Add((ushort)(short)AI[i]);
                    continue;
                }
                long value = AIMode == 1 ? (long)AI[i] : BitConverter.ToInt32(BitConverter.GetBytes((float)AI[i]), 0);
                int at = regs.Count;
                Word32(regs, value);
                if (Inverse)
                {
                    ushort high = regs[at];
                    regs[at] = regs[at + 1];
                    regs[at + 1] = high;
                }
            }
            return regs.ToArray();
        }

        private static byte[] Bits(uint state, int start, int count)
        {
            byte[] data = new byte[(count + 7) / 8];
            for (int i = 0; i < count; i++)
            {
                if (((state >> (start + i)) & 1) == 1)
                {
                    data[i / 8] |= (byte)(1 << (i % 8));
                }
            }
            return data;
        }

        /// <summary>
        /// The reply to one request frame, or null when it is not for this device or is damaged.
        /// </summary>
        public byte[] Answer(byte[] request)
        {
            int len = request.Length;
            if ((request[0] != Addr && request[0] != 254) || Crc(request, len - 2) != request[len - 2] + (request[len - 1] << 8))
            {
                return null;
            }
            int start = (request[2] << 8) + request[3];
            int num = (request[4] << 8) + request[5];
            List<byte> reply = new List<byte>() { request[0], request[1] };
            lock (this)
            {
                switch (request[1])
                {
                    case 0x01:
                    case 0x02:
                        byte[] bits = Bits(request[1] == 1 ? DO : DI, start, num);
                        reply.Add((byte)bits.Length);
                        reply.AddRange(bits);
                        break;
                    case 0x03:
                    case 0x04:
                        int first = request[1] == 4 && start >= 1000 ? 1000 : (request[1] == 4 && (AIMode == 2 || AIMode == 3) ? 50 : 0);
                        ushort[] regs = request[1] == 3 ? Holding : InputRegisters(first);
                        if (start < first || start - first + num > regs.Length)
                        {
                            reply[1] |= 0x80;
                            reply.Add(2);
                            break;
                        }
                        reply.Add((byte)(num * 2));
                        for (int i = start - first; i < start - first + num; i++)
                        {
                            reply.Add((byte)(regs[i] >> 8));
                            reply.Add((byte)regs[i]);
                        }
                        break;
                    case 0x05:
                        DO = request[4] == 0xFF ? DO | (1u << start) : DO & ~(1u << start);
                        reply.AddRange(new byte[] { request[2], request[3], request[4], request[5] });
                        break;
                    case 0x06:
                        Holding[start] = (ushort)num;
                        reply.AddRange(new byte[] { request[2], request[3], request[4], request[5] });
                        break;
                    case 0x0F:
                        for (int i = 0; i < num; i++)
                        {
                            bool on = ((request[7 + i / 8] >> (i % 8)) & 1) == 1;
                            DO = on ? DO | (1u << (start + i)) : DO & ~(1u << (start + i));
                        }
                        reply.AddRange(new byte[] { request[2], request[3], request[4], request[5] });
                        break;
                    case 0x10:
                        for (int i = 0; i < num; i++)
                        {
                            Holding[start + i] = (ushort)((request[7 + i * 2] << 8) + request[8 + i * 2]);
                        }
                        reply.AddRange(new byte[] { request[2], request[3], request[4], request[5] });
                        break;
                    default:
                        reply[1] |= 0x80;
                        reply.Add(1);
                        break;
                }
            }
            ushort crc = Crc(reply.ToArray(), reply.Count);
            reply.Add((byte)crc);
            reply.Add((byte)(crc >> 8));
            return reply.ToArray();
        }
    }
}
