using System;
using System.Runtime.Serialization;
namespace TradeClient.NetWork
{
    /// <summary>
    /// 分页信息
    /// </summary>
    [Serializable]
    [DataContract]
    public class PageInfo
    {
       /// <summary>
        /// 分页当前下标
       /// </summary>
        [DataMember]
        public int PageIndex { get; set; }
        /// <summary>
        /// 分页大小
        /// </summary>
        [DataMember]
        public int PageSize { get; set; }
        /// <summary>
        /// 记录总数
        /// </summary>
        [DataMember]
        public int TotalCount { get; set; }
    }
}
