using System;
using System.Runtime.Serialization;
using TradeClient.NetWork;

namespace TradeClient.Model
{
    /// <summary>
    /// Issue activity settings sent by the server. The status fields come from ResultStatus.
    /// </summary>
    [Serializable]
    [DataContract]
    public class ActivityInfo : ResultStatus
    {
        /// <summary>
        /// 主键ID
        /// </summary>
        [DataMember]
        public int Id { get; set; }
        /// <summary>
        /// 活动名称
        /// </summary>
        [DataMember]
        public string ActiveName { get; set; }
        /// <summary>
        /// 发行起点
        /// </summary>
        [DataMember]
        public int Base { get; set; }
        /// <summary>
        /// 发行起幅
        /// </summary>
        [DataMember]
        public int Donate { get; set; }
        /// <summary>
        /// 发行时间
        /// </summary>
        [DataMember]
        public string ActiveDate { get; set; }
        /// <summary>
        /// 点差起点
        /// </summary>
        [DataMember]
        public int Blbase { get; set; }
        /// <summary>
        /// 点差起幅
        /// </summary>
        [DataMember]
        public int Bldonate { get; set; }
        /// <summary>
        /// 锁定数量
        /// </summary>
        [DataMember]
        public int Lockcount { get; set; }
        /// <summary>
        /// 只进平仓标志，0非只进平仓；1只进平仓
        /// </summary>
        [DataMember]
        public int Ex_flag { get; set; }
        /// <summary>
        /// 最大转让邀约数量
        /// </summary>
        [DataMember]
        public int Sharemax { get; set; }
        /// <summary>
        /// 最小转让邀约数量
        /// </summary>
        [DataMember]
        public int Sharemin { get; set; }
        /// <summary>
        /// 转让邀约步长
        /// </summary>
        [DataMember]
        public int Shareunit { get; set; }
        /// <summary>
        /// 转让邀约起始发行数量
        /// </summary>
        [DataMember]
        public int Init_flag { get; set; }
    }

}
