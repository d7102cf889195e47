// Stand-in for TracerX, the logging library that GalveBex.CLogQueue and SocketServer write
// through (NuGet does not serve it). Only the members that the program calls: after
// DefaultBinaryFile.Open() each entry is one text line (time, level, logger, thread, message)
// in Logs/<Name>.txt under the program's folder, up to MaxSizeMb.
using System;
using System.IO;
using System.Threading;

namespace TracerX
{
    public class Logger
    {
        private string m_name;

        private Logger(string name)
        {
            m_name = name;
        }

        public static Logger GetLogger(string name)
        {
            return new Logger(name);
        }

        public static BinaryFile DefaultBinaryFile = new BinaryFile();

        public static class Xml
        {
            //配置文件可以不存在
            public static bool Configure(string file)
            {
                // This stub returns only whether the file exists and never reads it, whereas
                // TracerX loads its logging settings from that XML file.
                return File.Exists(file);
            }
        }

        public void Debug(string msg) { DefaultBinaryFile.Write("Debug", m_name, msg); }
        public void Info(string msg) { DefaultBinaryFile.Write("Info", m_name, msg); }
        public void Warn(string msg) { DefaultBinaryFile.Write("Warn", m_name, msg); }
        public void Error(string msg) { DefaultBinaryFile.Write("Error", m_name, msg); }
        public void Fatal(string msg) { DefaultBinaryFile.Write("Fatal", m_name, msg); }
        public void Verbose(string msg) { DefaultBinaryFile.Write("Verbose", m_name, msg); }
    }

    public class BinaryFile
    {
        public string Name = "TracerX";
        public int MaxSizeMb = 10;
        public int CircularStartSizeKb;
        private string m_path;

        public bool Open()
        {
            try
            {
                string dir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Logs");
                Directory.CreateDirectory(dir);
                lock (this)
                {
                    m_path = Path.Combine(dir, Name + ".txt");
                    File.AppendAllText(m_path, "");
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        internal void Write(string level, string logger, string msg)
        {
            lock (this)
            {
                // Once the file reaches MaxSizeMb this stub drops every later entry and never
                // reads CircularStartSizeKb, whereas TracerX goes on logging by wrapping its file
                // circularly.
                if (m_path == null || new FileInfo(m_path).Length >= MaxSizeMb * 1024L * 1024L)
                {
                    return;
                }
                File.AppendAllText(m_path, string.Format("{0:yyyy-MM-dd HH:mm:ss.fff}\t{1}\t{2}\t{3}\t{4}{5}",
                    DateTime.Now, level, logger, Thread.CurrentThread.Name, msg, Environment.NewLine));
            }
        }
    }
}
