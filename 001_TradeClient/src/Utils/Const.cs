/*
 * Holds user-facing messages for a canceled network request and for a wrong or failed compression
 * format.
 */
using System.Security.Cryptography;

namespace TradeClient.Utils
{
    public class Const
    {
        public static readonly string NET_CANCELED = "网络请求被取消，请重试。";
        public const string WRONG_COMPRESS_FORMAT = "压缩格式不正确。";
        public const string INVALID_COMPRESSION = "压缩错误。";

        public Const()
        {

        }
    }
}
