/*
 * Keeps two process-wide concurrent maps keyed by device serial: the latest snapshot of each
 * logged-in device, and a first-in first-out queue of operations waiting to be sent to it.
 * UpdateEquipInfo stores a copy, so later changes the caller makes to its arrays do not reach the
 * stored snapshot. AddOprParam enqueues under its unid argument and GetOprParam dequeues by sn, so
 * the two keys must match for an operation to be picked up. Init empties both maps.
 */
using System;
using System.Collections.Concurrent;
using JYModel;

namespace EquipServer
{
    /// <summary>
    /// 已登录设备的当前数据
    /// </summary>
    public class CEquipInfo
    {
        /// <summary>
        /// UpdateEquipInfo replaces this reference as a whole instead of editing it, so a reader
        /// holding the old reference keeps a consistent snapshot.
        /// </summary>
        public sys_EquipNowModel m_equipnowmodel = new sys_EquipNowModel();
    }

    /// <summary>
    /// 待发送给设备的操作
    /// </summary>
    public class COprParam
    {
        public string OprType;
        public int IO;
        public int Cnt;
        public int Time1;
        public int Time2;
    }

    /// <summary>
    /// 已登录设备与操作队列，界面、服务与通讯线程同时访问
    /// </summary>
    public static class CEquipServer
    {
        public static ConcurrentDictionary<string, CEquipInfo> m_EquipInfo = new ConcurrentDictionary<string, CEquipInfo>();

        /// <summary>
        /// A queue is created on the first AddOprParam for a key and is not removed when it
        /// empties; only Init clears the map.
        /// </summary>
        private static ConcurrentDictionary<string, ConcurrentQueue<COprParam>> m_OprParam = new ConcurrentDictionary<string, ConcurrentQueue<COprParam>>();

        public static void Init()
        {
            m_EquipInfo.Clear();
            m_OprParam.Clear();
        }

        /// <summary>
        /// 新增或刷新设备，保存的是副本
        /// </summary>
        public static void UpdateEquipInfo(sys_EquipNowModel model)
        {
            // regdi, regdo and regai are cloned, while strings and value fields are assigned
            // directly; a null array in model throws NullReferenceException here.
            sys_EquipNowModel copy = new sys_EquipNowModel()
            {
                ID = model.ID,
                SN = model.SN,
                regdi = (int[])model.regdi.Clone(),
                regdo = (int[])model.regdo.Clone(),
                regai = (double[])model.regai.Clone(),
                AITime = model.AITime,
                DITime = model.DITime,
                DOTime = model.DOTime,
                AOTime = model.AOTime,
                ip = model.ip,
                mbInfo = model.mbInfo,
                ainum = model.ainum,
                dinum = model.dinum,
                donum = model.donum,
                aonum = model.aonum,
                aimode = model.aimode,
                IsInverse = model.IsInverse,
                equiptype = model.equiptype
            };
            // GetOrAdd returns the existing holder for a known SN, so a refresh only swaps its
            // model and the same SN twice keeps one entry.
            m_EquipInfo.GetOrAdd(copy.SN, sn => new CEquipInfo()).m_equipnowmodel = copy;
        }

        public static void AddOprParam(string oprtype, string unid, int io, int cnt, int time1, int time2)
        {
            m_OprParam.GetOrAdd(unid, sn => new ConcurrentQueue<COprParam>()).Enqueue(
                new COprParam() { OprType = oprtype, IO = io, Cnt = cnt, Time1 = time1, Time2 = time2 });
        }

        /// <summary>
        /// Removes and returns the oldest pending operation for sn, or null when no queue exists
        /// for sn or the queue is empty.
        /// </summary>
        public static COprParam GetOprParam(string sn)
        {
            ConcurrentQueue<COprParam> queue;
            COprParam code;
            if (m_OprParam.TryGetValue(sn, out queue) && queue.TryDequeue(out code))
            {
                return code;
            }
            return null;
        }
    }
}
