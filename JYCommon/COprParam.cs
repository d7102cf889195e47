/*
 * Holds one operation-log entry: an operation type plus optional SN and detail text, filled by
 * whichever constructor is used; fields not passed stay null.
 */
using JYModel;
/**
 * 
 *  操作日志类
 *  
 */
namespace JYCommon
{
    public class COprParam
    {
        /// <summary>
        /// 操作类型
        /// </summary>
        public string OprType;

        //SN
        public string SN;

        //详细
        public string Info;

        public COprParam(string oprtype)
        {
            this.OprType = oprtype;
        }

        public COprParam(string oprtype, string sn)
        {
            this.OprType = oprtype;
            this.SN = sn;
        }

        public COprParam(string oprtype, string sn, string info)
        {
            this.OprType = oprtype;
            this.SN = sn;
            this.Info = info;
        }
    }
}
