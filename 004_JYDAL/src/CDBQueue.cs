using System.Collections.Generic;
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
        static Queue<sys_EquipEventModel> EquipEventQueue = new Queue<sys_EquipEventModel>();

        /// <summary>
        /// 设备历史记录队列
        /// </summary>
        static Queue<sys_EquipHistoryModel> EquipHistoryQueue = new Queue<sys_EquipHistoryModel>();

        /// <summary>
        /// 设备当前数据队列
        /// </summary>
        static Queue<sys_EquipNowModel> EquipNowQueue = new Queue<sys_EquipNowModel>();


        /// <summary>
        /// 事件队列
        /// </summary>
        static Queue<sys_EventInfoModel> EventInfoQueue = new Queue<sys_EventInfoModel>();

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
            thread.IsBackground = true;
            thread.Start();
        }
     
        /// <summary>
        /// 系统定时触发事件，系统线程1MS不断的从队列中取出数据，入库DB数据库
        /// </summary>
        public static void SysTiming()
        {
            while (thread.IsAlive)
            {
                Thread.Sleep(1);
                while (EquipEventQueue.Count != 0)
                {
                    new sys_EquipEventServices().InsertDataExec(EquipEventQueue.Dequeue());
                }
                while (EquipHistoryQueue.Count != 0)
                {
                    new sys_EquipHistoryServices().InsertDataExec(EquipHistoryQueue.Dequeue());
                }

                while (EquipNowQueue.Count != 0)
                {
                    new sys_EquipNowServices().ReplaceDataExec(EquipNowQueue.Dequeue());
                }
                while (EventInfoQueue.Count != 0)
                {
                    new sys_EventInfoServices().InsertDataExec(EventInfoQueue.Dequeue());
                }
            }

        }
    }
}
