/*
 * Carries a customer account record with identity, bank card, contact, login-limit and deletion
 * details, for data-contract and classic serialization. Most properties are marked DataMember and
 * travel with the contract; Is_login_trade, GroupName and Account_type_String are not.
 * Account_type_String turns the numeric card type into a Chinese label for display.
 */
using System;
using System.Runtime.Serialization;

namespace TradeClient.Model
{
    /// <summary>
    /// Both attributes are present: a data-contract serializer uses only DataMember properties,
    /// while Serializable-based serialization works on all backing fields.
    /// </summary>
    [Serializable]
    [DataContract]
    public class UserInfo
    {
        [DataMember]
        public Int64 Firmid { get; set; }

        [DataMember]
        public String Firm { get; set; }

        [DataMember]
        public Int32 Id { get; set; }

        [DataMember]
        public Int32 Id_type { get; set; }

        [DataMember]
        public String Id_no { get; set; }

        [DataMember]
        public String Bank_name { get; set; }

        [DataMember]
        public String Bank_no { get; set; }

        [DataMember]
        public String Bank_address { get; set; }

        [DataMember]
        public String Birth_month { get; set; }

        [DataMember]
        public Int32 Gender { get; set; }

        [DataMember]
        public String Address { get; set; }

        [DataMember]
        public String Country { get; set; }

        [DataMember]
        public String Mobile { get; set; }

        [DataMember]
        public String Phone { get; set; }

        [DataMember]
        public String Email { get; set; }
        [DataMember]
        public String Qq { get; set; }

        [DataMember]
        public String Msn { get; set; }

        [DataMember]
        public String Description { get; set; }

        [DataMember]
        public String Nickname { get; set; }

        [DataMember]
        public String Nickpwd { get; set; }

        [DataMember]
        public String Username { get; set; }

        [DataMember]
        public Int32 Is_login_ib { get; set; }

        /// <summary>
        /// Without DataMember, a data-contract serializer leaves this out, so after such a round
        /// trip it holds 0 rather than the value that was sent.
        /// </summary>
        public Int32 Is_login_trade { get; set; }

        [DataMember]
        public Int32 Max_count { get; set; }

        [DataMember]
        public Int32 Is_limit_ip { get; set; }

        [DataMember]
        public String Ip { get; set; }

        [DataMember]
        public Int32 Group_id { get; set; }

        /// <summary>
        /// Also outside the contract, so a deserialized instance has GroupName null until code sets
        /// it.
        /// </summary>
        public string GroupName { get; set; }

        [DataMember]
        public Int64 Traderid { get; set; }

        [DataMember]
        public String Deal_name { get; set; }

        [DataMember]
        public Int32 Max_open { get; set; }

        [DataMember]
        public Int32 Is_deal { get; set; }

        [DataMember]
        public Int32 Ib_no { get; set; }

        [DataMember]
        public String Create_time { get; set; }

        [DataMember]
        public String Creater { get; set; }

        [DataMember]
        public Int32 Strategy_id { get; set; }

        [DataMember]
        public Int32 Is_recycle { get; set; }

        [DataMember]
        public String Del_time { get; set; }

        [DataMember]
        public String Del_operator { get; set; }

        [DataMember]
        public String Del_operator_ip { get; set; }

        [DataMember]
        public String Account_name { get; set; }

        [DataMember]
        public Int32 Account_type { get; set; }
        
        [DataMember]
        public String Postcode { get; set; }


        /// <summary>
        /// Maps the card type to a label: 0 and 1 both give 借记卡 (debit card) and 2 gives 信用卡
        /// (credit card). Any other value, for example 7, hits default and returns the initial 借记卡,
        /// so unknown types show as debit.
        /// </summary>
        public string Account_type_String
        {
            get {
                string str = "借记卡";
                switch (this.Account_type)
                {
                    case 0:
                        str = "借记卡";
                        break;
                    case 1:
                        str = "借记卡";
                        break;
                    case 2:
                        str = "信用卡";
                        break;
                    default:
                        break;
                }
                return str;
            }
        }
    }
}
