/*
 * HEAD is packed with Pack = 1, so its four fields take exactly 1 + 1 + 4 + 2 = 8 bytes and can be
 * copied to or from the frame without padding. The nested classes carry no logic and share no
 * state. Each one only holds the values of one JSON body, which is serialized by member name.
 */
using System.Runtime.InteropServices;

namespace TradeClient.NetWork
{
    /// <summary>
    /// The frame of the HTTP gateway (/app/tcrun) and the JSON bodies ResponseDataControl sends.
    /// A request is "body=" + Base64(HEAD + UTF-8 JSON); a reply is HEAD + zlib-compressed JSON.
    /// The JSON keys are the member names.
    /// </summary>
    public static class IPRHttpStruct
    {
        /// <summary>Flag 0x7e, message type, total length including these 8 bytes, reserved 0.</summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct HEAD
        {
            /// <summary>
            /// The field order is the byte order on the wire, with flag at offset 0, Type at 1,
            /// Length at 2 and res at 6, so reordering these fields changes the frame.
            /// </summary>
            public byte flag;
            public byte Type;
            /// <summary>
            /// With the default sequential packing this uint would be aligned to offset 4, making
            /// the struct 12 bytes, so Pack = 1 is what keeps it at offset 2. For a 92-byte body,
            /// Length is 92 + 8 = 100.
            /// </summary>
            public uint Length;
            public ushort res;
        }

        public class RequestLogin
        {
            /// <summary>
            /// Each property name, including its casing and underscores, is sent as the JSON key,
            /// so renaming a member changes the key that the gateway receives.
            /// </summary>
            public string UserName { get; set; }
            public string Passwd { get; set; }
            public int System_type { get; set; }
        }

        public class HTTP_MODIFY_PWD
        {
            public string Nickname { get; set; }
            public string Nickpwd { get; set; }
            public string Oldpwd { get; set; }
            /// <summary>
            /// Firmid and Traderid are long here and in the other bodies, so the JSON values hold
            /// 64-bit numbers.
            /// </summary>
            public long Firmid { get; set; }
            public int OptType { get; set; }
            public long Traderid { get; set; }
        }

        public class RequestMenu
        {
            public bool Choosed { get; set; }
        }

        public class Trader_Ware
        {
            public int Id { get; set; }
            public int Activityid { get; set; }
            public long Traderid { get; set; }
            public string Ware_id { get; set; }
            public int Warenum { get; set; }
            public int Base { get; set; }
            public int Donate { get; set; }
            public int Initdate { get; set; }
            public int Lockcount { get; set; }
            public int Locked { get; set; }
            public int Issueprice { get; set; }
            public int Cont_type { get; set; }
            public string Nickpwd { get; set; }
        }

        public class WareAssign
        {
            public long Deal_num { get; set; }
            public uint BeginTime { get; set; }
            public uint EndTime { get; set; }
            public int PageIndex { get; set; }
            public int PageSize { get; set; }
        }

        public class IssueQueryStruct
        {
            public long Deal_num { get; set; }
            public int State { get; set; }
            public int PageIndex { get; set; }
            public int PageSize { get; set; }
            public uint BeginTime { get; set; }
            public uint EndTime { get; set; }
        }

        public class CheckVersion
        {
            public string OtaVer { get; set; }
            public long Firmid { get; set; }
        }

        public class Ware_pickup
        {
            public int Contactid { get; set; }
            public long Traderid { get; set; }
            public string Ware_id { get; set; }
            public int Method { get; set; }
            public int Pack_id { get; set; }
            public int Houseid { get; set; }
            public int Quantity { get; set; }
        }

        public class TraderContract
        {
            public long Traderid { get; set; }
            public string Username { get; set; }
            public string Address { get; set; }
            public string Remark { get; set; }
            public string Phone { get; set; }
        }
    }
}
