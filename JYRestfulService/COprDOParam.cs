/*
 * Data contract grouping the oprtype, unid, io, cnt, time1 and time2 values that the service
 * operations otherwise receive as separate query parameters.
 */
using System.Runtime.Serialization;
namespace JYRestfulService
{
    [DataContract]
    public class COprDOParam
    {
        [DataMember]
        public string oprtype { get; set; }
        [DataMember]
        public string unid { get; set; }
        [DataMember]
        public int io { get; set; }
        [DataMember]
        public int cnt { get; set; }
        [DataMember]
        public int time1 { get; set; }
        [DataMember]
        public int time2 { get; set; }
    }
}
