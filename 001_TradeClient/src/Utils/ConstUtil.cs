/*
 * Collects shared constants: user-facing messages for a canceled request, an unreachable network
 * or service, and an uninitialized background service; buffer sizes for HTTP and socket reads; and
 * single-byte markers for packet framing and heartbeats.
 */
using System.Security.Cryptography;

namespace TradeClient.Utils
{
    public class ConstUtil
    {
        /// <summary>
        /// The wording differs from Const.NET_CANCELED, so the two fields are not interchangeable
        /// text.
        /// </summary>
        public static readonly string NET_CANCELED = "网络请求被取消，请稍后重试。。。";

        public static readonly string OFF_NETWORK = "请检查网络或者服务是否可用！";

        public static readonly string SERVE_NO_OPEN = "后台服务未初始化。。。！";

        //
        // 摘要:
        //     定义HTTP接收最大数据数据长度
        public const int IPR_HTTP_BUFFER_LEN = 1024;

        //
        // 摘要:
        //     定义数据包标志
        public const byte PACKAGE_FLAG = 126;

        //
        // 摘要:
        //     定义心跳
        public const byte IPR_IDLE_HEART = 127;

        //
        // 摘要:
        //     数据缓冲区大小
        public const ushort IPR_SOCKET_BUFFER_LEN = 1400;

        //
        // 摘要:
        //     包标示
        public const byte IPR_PACKET_FLAG = 126;

        //
        // 摘要:
        //     待机心跳
        public const byte IPR_IDLE = 4;

        //
        // 摘要:
        // 快速协议心跳
        public const byte IPR_QS_TS_IDLE = 45;

        /// <summary>
        /// Same text as the compression messages in Const.
        /// </summary>
        public const string WRONG_COMPRESS_FORMAT = "压缩格式不正确。";
        public const string INVALID_COMPRESSION = "压缩错误。";
    }
}
