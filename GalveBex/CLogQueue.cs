/*
 * Callers on any thread add log entries to one shared static queue, and each add is guarded by a
 * lock on that queue. A single background worker started by InitEvent wakes every 20 ms, empties
 * the queue and passes each entry to the TracerX logger method for its level. InitEvent has to run
 * first, because it configures TracerX from the XML file under the base directory, opens the
 * binary log file and sets the static thread field that the worker loop tests. Close aborts the
 * worker and clears that field, so entries still queued at that point are not written.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Threading;
using TracerX;

namespace GalveBex
{
    //日志类型
    public enum LogType
    {
        //调试等级
        debug,
        //信息
        info,
        //警告
        warn,
        //错误
        error,
        //致命
        fatal,
        //冗长
        verbose,
    }

    //日志结构
    public class LogInfo
    {
        //日志类型
        public LogType type;
        //日志信息
        public string info;
        //构造函数
        public LogInfo(LogType _type, string _info)
        {
            type = _type;
            info = _info;
        }
    }

    public class CLogQueue
    {
        //参数
        private static Queue<LogInfo> LogQueue = new Queue<LogInfo>();
        //线程
        private static Thread thread = null;
        //日志类实例化
        private static readonly TracerX.Logger Log = TracerX.Logger.GetLogger("CLogQueue");

        //关闭日志线程
        public static void Close()
        {
            if (thread != null)
            {
                thread.Abort();
                thread = null;
            }
        }

        //添加日志记录
        public static void AddLog(LogInfo info)
        {
            // The lock is taken on the queue object itself, which is the same object the worker
            // locks around Dequeue, so an Enqueue and a Dequeue never run at the same time.
            lock (LogQueue)
            {
                LogQueue.Enqueue(info);
            }
        }

        //添加日志记录
        public static void AddLog(LogType type, string info)
        {
            lock (LogQueue)
            {
                LogQueue.Enqueue(new LogInfo(type, info));
            }
        }

        //初始化记录器
        public static bool InitLogging(string filename)
        {
            Thread.CurrentThread.Name = "Main Thread";
            TracerX.Logger.Xml.Configure(filename);
            // The start time, down to the second, is added to the file name, so each start of
            // logging opens a new file instead of reusing the last one.
            TracerX.Logger.DefaultBinaryFile.Name = "WelnoVan_" + DateTime.Now.ToString("yyyy-MM-dd_HH-mm-ss");
            TracerX.Logger.DefaultBinaryFile.MaxSizeMb = 20;
            TracerX.Logger.DefaultBinaryFile.CircularStartSizeKb = 1;
            // The result reports whether the binary file opened, but InitEvent discards it and
            // starts the worker either way.
            return TracerX.Logger.DefaultBinaryFile.Open();
        }

        //初始化时间函数
        public static void InitEvent()
        {
            //初始化记录器
            InitLogging(AppDomain.CurrentDomain.BaseDirectory + "Config\\LoggerConfig.xml");
            //实例化线程
            thread = new Thread(SysTiming);
            //后台线程
            thread.IsBackground = true;
            //开始线程
            thread.Start();
        }

        //线程函数
        public static void SysTiming()
        {
            // The loop has no exit of its own; only the Abort issued by Close ends it.
            while (thread.IsAlive)
            {
                //每20毫秒查看
                Thread.Sleep(20);
                // The whole backlog is written before the worker sleeps again, so a burst of
                // entries goes out in one pass and not one entry per 20 ms.
                while (LogQueue.Count != 0)
                {
                    LogInfo info;
                    lock (LogQueue)
                    {
                        info = LogQueue.Dequeue();
                    }

                    // Each level goes to its matching logger method, and a value outside the six
                    // named levels is dropped without output.
                    switch (info.type)
                    {
                        case LogType.debug:
                            Log.Debug(info.info);
                            break;
                        case LogType.info:
                            Log.Info(info.info);
                            break;
                        case LogType.warn:
                            Log.Warn(info.info);
                            break;
                        case LogType.error:
                            Log.Error(info.info);
                            break;
                        case LogType.fatal:
                            Log.Fatal(info.info);
                            break;
                        case LogType.verbose:
                            Log.Verbose(info.info);
                            break;
                        default:
                            break;
                    }
                }
            }
        }
    }
}
