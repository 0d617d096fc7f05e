/*
 * Carries a reply's success message, error message and error number as data members.
 * OnlineBuyInitWare inherits these, so each of its rows deserializes with the status fields
 * alongside its own.
 */
using System;
using System.Runtime.Serialization;
using TradeClient.Utils;
using TradeClient.DataCenter;

namespace TradeClient.Model
{
    [Serializable, DataContract]
    public class ResultStatus
    {
        /// <summary>
        /// 成功台词
        /// </summary>
        [DataMember]
        public string SuccMsg { get; set; }

        /// <summary>
        /// 错误台词
        /// </summary>
        [DataMember]
        public string ErrMsg { get; set; }

        /// <summary>
        /// 错误码
        /// </summary>
        [DataMember]
        public int ErrNo { get; set; }
    }
}
