/*
 * Carries a ware's descriptive texts. Each DataMember Name maps a serialized name such as Ware_id
 * or Sellcondition to an m_-prefixed property, so the serialized names differ from the property
 * names.
 */
using System;
using System.Runtime.Serialization;

namespace TradeClient.Model
{
    [Serializable, DataContract]
    public class ShareInfoModel
    {
        [DataMember(Name = "Ware_id")]
        public string m_WareId { get; set; }               //藏品代码

        [DataMember(Name = "Sellcondition")]
        public string m_SellCondition { get; set; }        //发售条件

        [DataMember(Name = "Baseinfo")]
        public string m_BaseInfo { get; set; }             //基本资料

        [DataMember(Name = "Authcondition")]
        public string m_AuthCondition { get; set; }        //鉴定条件
    }
}
