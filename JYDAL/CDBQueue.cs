/*
 * Buffers device and event records in four static thread-safe queues and writes them to the
 * database from one background thread. Any thread may call the AddQueue overloads, but nothing is
 * written until InitEvent starts the thread running SysTiming. Close aborts that thread. Each pass
 * sleeps about 1 ms and then empties the queues in a fixed order: equipment events, history rows,
 * current-state rows, then event info. Each item goes through a newly created service object.
 */
using System.Collections.Concurrent;
using System.Threading;
using JYModel;

namespace JYDAL
{
    /// <summary>
    /// 数据库队列
    /// </summary>
    public class CDBQueue
    {
        /// <summary>
        /// 设备缓存记录队列
        /// </summary>
        static ConcurrentQueue<sys_EquipEventModel> EquipEventQueue = new ConcurrentQueue<sys_EquipEventModel>();

        /// <summary>
        /// 设备历史记录队列
        /// </summary>
        static ConcurrentQueue<sys_EquipHistoryModel> EquipHistoryQueue = new ConcurrentQueue<sys_EquipHistoryModel>();

        /// <summary>
        /// 设备当前数据队列
        /// </summary>
        static ConcurrentQueue<sys_EquipNowModel> EquipNowQueue = new ConcurrentQueue<sys_EquipNowModel>();


        /// <summary>
        /// 事件队列
        /// </summary>
        static ConcurrentQueue<sys_EventInfoModel> EventInfoQueue = new ConcurrentQueue<sys_EventInfoModel>();

        /// <summary>
        /// 数据库同步线程 用来对数据库进行通讯
        /// </summary>
        static Thread thread = null;

        public static void AddQueue(sys_EquipEventModel model)
        {
            EquipEventQueue.Enqueue(model);
        }

        public static void AddQueue(sys_EquipHistoryModel model)
        {
            EquipHistoryQueue.Enqueue(model);
        }

        public static void AddQueue(sys_EquipNowModel model)
        {
            EquipNowQueue.Enqueue(model);
        }

        public static void AddQueue(sys_EventInfoModel model)
        {
            EventInfoQueue.Enqueue(model);
        }
        public static void Close()
        {
            if(thread!=null)
            {
                // Abort raises ThreadAbortException inside SysTiming to end its loop. Clearing the
                // field lets a later InitEvent start a fresh thread.
                thread.Abort();
                thread = null;
            }
        }

        /// <summary>
        /// 开始初始化事件
        /// </summary>
        public static void InitEvent()
        {
            thread = new Thread(new ThreadStart(SysTiming));
            // A background thread does not keep the process alive, so records still queued when
            // the process exits are not written.
            thread.IsBackground = true;
            thread.Start();
        }
     
        /// <summary>
        /// 系统定时触发事件，系统线程1MS不断的从队列中取出数据，入库DB数据库
        /// </summary>
        public static void SysTiming()
        {
            // The loop reads the static thread field, so SysTiming must be started through
            // InitEvent. Called directly while the field is null, it throws.
            while (thread.IsAlive)
            {
                Thread.Sleep(1);
                // Each inner loop runs until its queue is empty, so a steady stream into one queue
                // holds back the queues after it. The status string from every write is discarded,
                // and a dequeued item is never put back.
                while (EquipEventQueue.TryDequeue(out sys_EquipEventModel model))
                {
                    new sys_EquipEventServices().InsertDataExec(model);
                }
                while (EquipHistoryQueue.TryDequeue(out sys_EquipHistoryModel model))
                {
                    new sys_EquipHistoryServices().InsertDataExec(model);
                }

                while (EquipNowQueue.TryDequeue(out sys_EquipNowModel model))
                {
                    new sys_EquipNowServices().ReplaceDataExec(model);
                }
                while (EventInfoQueue.TryDequeue(out sys_EventInfoModel model))
                {
                    new sys_EventInfoServices().InsertDataExec(model);
                }
            }

        }
    }
}
