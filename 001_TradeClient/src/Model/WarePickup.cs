/*
 * Describes one pickup or delivery request for a ware, with display properties that turn the ware
 * id, method and status codes into Chinese text. WareName is looked up in the shared AppDataCenter
 * on every read, so it reflects that catalogue, not serialized data.
 */
using System;
using System.Runtime.Serialization;
using TradeClient.DataCenter;

namespace TradeClient.Model
{
    [Serializable]
    [DataContract]
    public class WarePickup
    {
        [DataMember]
        public Int32 Id { get; set; }

        [DataMember]
        public String Ware_id { get; set; }

        public String WareName { get {
            // A null or empty Ware_id skips the lookup and returns empty text.
            if (!string.IsNullOrEmpty(this.Ware_id))
            {
                return AppDataCenter.SharedInstance.GetWareNameByWareId(this.Ware_id);
            }
            else
            {
                return "";
            }
        } }

        [DataMember]
        public Int32 Pack_id { get; set; }

        [DataMember]
        public Int32 Houseid { get; set; }

        [DataMember]
        public Int32 Quantity { get; set; }

        [DataMember]
        public Int32 Method { get; set; }

        public String Method_Display {
            get
            {
                // Only 1 means 代运 (shipping on the customer's behalf); 0 and every other value
                // show 自提 (self pickup).
                if (this.Method == 1)
                {
                    return "代运";
                }
                else
                {
                    return "自提";
                }
            }
        }
        [DataMember]
        public Int64 Traderid { get; set; }

        [DataMember]
        public Int32 Contactid { get; set; }

        [DataMember]
        public Int32 Ex_flag { get; set; }

        public String Ex_flag_Display { 
            get {
                // Status 0 to 3 map to applied, shipping review, rejected and signed for; anything
                // else, e.g. 4, shows empty text.
                if (this.Ex_flag == 0)
                {
                    return "申请";
                }
                else if (this.Ex_flag == 1)
                {
                    return "发货审核";
                }
                else if (this.Ex_flag == 2)
                {
                    return "拒绝";
                }
                else if(this.Ex_flag == 3)
                {
                    return "已签收";
                }
                else
                {
                    return "";
                }
            }
        }

        [DataMember]
        public String Serial { get; set; }

        [DataMember]
        public String Date { get; set; }

        [DataMember]
        public String Username { get; set; }
        [DataMember]
        public String Address { get; set; }
        [DataMember]
        public String Remark { get; set; }
        [DataMember]
        public String Phone { get; set; }
    }
}
