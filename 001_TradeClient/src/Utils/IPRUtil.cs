using System;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using ICSharpCode.SharpZipLib.Zip.Compression.Streams;
using Newtonsoft.Json;
using PELVONOR.Utils;
using TradeClient.Model;
using TradeClient.NetWork;
using TradeClient.NetWork.IPRCommunication;

namespace TradeClient.Utils
{
    /// <summary>
    /// The program's helpers: packets to and from bytes, the HTTP frame, JSON, and the text the
    /// screens show for prices and times. This part needs no WPF type; IPRUtil.App.cs holds the
    /// helpers that work on windows and the program's state.
    /// </summary>
    public static partial class IPRUtil
    {
        #region 结构体与字节 (packets)

        public static byte[] StructToBytes(object structure)
        {
            int size = Marshal.SizeOf(structure);
            byte[] bytes = new byte[size];
            IntPtr buffer = Marshal.AllocHGlobal(size);
            try
            {
                Marshal.StructureToPtr(structure, buffer, false);
                Marshal.Copy(buffer, bytes, 0, size);
            }
            finally
            {
                Marshal.FreeHGlobal(buffer);
            }
            return bytes;
        }

        /// <summary>
        /// Reads a struct from the start of data. Bytes missing at the end of a short packet read as
        /// zero, so a bare header gives a struct whose counts are 0.
        /// </summary>
        public static object BytesToStruct(byte[] data, Type structType)
        {
            int size = Marshal.SizeOf(structType);
            IntPtr buffer = Marshal.AllocHGlobal(size);
            try
            {
                Marshal.Copy(new byte[size], 0, buffer, size);
                Marshal.Copy(data, 0, buffer, Math.Min(size, data.Length));
                return Marshal.PtrToStructure(buffer, structType);
            }
            finally
            {
                Marshal.FreeHGlobal(buffer);
            }
        }

        /// <summary>The quote request, whose ware list has no fixed size; m_Head.m_nLen is filled in.</summary>
        public static byte[] StructToByteArray(QC_WARE_QUOT_REQ req)
        {
            return new QuotWareRecordSender(req).GetStructBytes();
        }

        public static int SizeOfStruct(Type structType)
        {
            return Marshal.SizeOf(structType);
        }

        public static int SizeOfStruct(object structure)
        {
            return Marshal.SizeOf(structure);
        }

        /// <summary>Bytes a number takes on the wire, 2 for a ushort.</summary>
        public static int SizeBytesOfType(object value)
        {
            return Marshal.SizeOf(value);
        }

        /// <summary>Writes value little-endian at index and returns the index after it.</summary>
        public static int CopyNumberToBytes(ushort value, byte[] dest, int index)
        {
            byte[] bytes = BitConverter.GetBytes(value);
            Buffer.BlockCopy(bytes, 0, dest, index, bytes.Length);
            return index + bytes.Length;
        }

        /// <summary>The total length a packet's HEAD announces.</summary>
        public static ushort ParserPackageLength(byte[] packet)
        {
            return ((HEAD)BytesToStruct(packet, typeof(HEAD))).m_nLen;
        }

        /// <summary>A fixed-size byte field: the text cut or padded with zeros to length bytes.</summary>
        public static byte[] CopyToByteArray(string value, int length)
        {
            byte[] field = new byte[length];
            if (value != null)
            {
                byte[] bytes = Encoding.Default.GetBytes(value);
                Array.Copy(bytes, field, Math.Min(bytes.Length, length));
            }
            return field;
        }

        /// <summary>A fixed-size char field: length chars of value from start, padded with '\0'.</summary>
        public static char[] CopyToCharArray(this string value, int start, int length)
        {
            char[] field = new char[length];
            if (value != null && start < value.Length)
            {
                value.CopyTo(start, field, 0, Math.Min(length, value.Length - start));
            }
            return field;
        }

        /// <summary>The text of a char field, up to its first '\0'.</summary>
        public static string StringFromCharArray(char[] field)
        {
            if (field == null)
            {
                return "";
            }
            int end = Array.IndexOf(field, '\0');
            return new string(field, 0, end < 0 ? field.Length : end);
        }

        /// <summary>The text of a byte field, up to its first zero byte.</summary>
        public static string StringFromByteArray(byte[] field)
        {
            if (field == null)
            {
                return "";
            }
            int end = Array.IndexOf(field, (byte)0);
            return Encoding.Default.GetString(field, 0, end < 0 ? field.Length : end);
        }

        #endregion

        #region HTTP 报文 (the gateway frame)

        private const byte HTTP_FLAG = 0x7e;

        /// <summary>
        /// Frames a JSON body for the gateway as ResponseDataControl does: HEAD with the type and the
        /// total length, the body after it, sent as the ASCII form body "body=" + Base64. The tag is
        /// not part of the frame; the gateway tells requests apart by their type.
        /// </summary>
        public static byte[] BuildBodyAndAddPrefixWithDataAndType(byte[] data, ushort type, string tag)
        {
            IPRHttpStruct.HEAD head = new IPRHttpStruct.HEAD();
            head.flag = HTTP_FLAG;
            head.Type = (byte)type;
            head.Length = (uint)(SizeOfStruct(typeof(IPRHttpStruct.HEAD)) + data.Length);
            head.res = 0;
            byte[] headBytes = StructToBytes(head);

            byte[] frame = new byte[headBytes.Length + data.Length];
            Buffer.BlockCopy(headBytes, 0, frame, 0, headBytes.Length);
            Buffer.BlockCopy(data, 0, frame, headBytes.Length, data.Length);
            return Encoding.ASCII.GetBytes(HttpFormBody(frame));
        }

        /// <summary>The form body that carries a framed request.</summary>
        public static string HttpFormBody(byte[] frame)
        {
            // Only '+' is escaped because a form-encoded body would read it as a space; '/' and
            // '=' from Base64 are sent as they are.
            return "body=" + Convert.ToBase64String(frame).Replace("+", "%2B");
        }

        /// <summary>
        /// The inflated body of a gateway reply. A reply that is shorter than its header, lacks the
        /// 0x7e flag or whose header length is not its size is refused: the result is empty, and
        /// ParseBodyJsonString makes "" of it.
        /// </summary>
        public static byte[] Decompress(byte[] reply)
        {
            int headLength = SizeOfStruct(typeof(IPRHttpStruct.HEAD));
            if (reply == null || reply.Length < headLength)
            {
                return new byte[0];
            }
            IPRHttpStruct.HEAD head = (IPRHttpStruct.HEAD)BytesToStruct(reply, typeof(IPRHttpStruct.HEAD));
            if (head.flag != HTTP_FLAG || head.Length != reply.Length)
            {
                return new byte[0];
            }
            using (MemoryStream input = new MemoryStream(reply, headLength, reply.Length - headLength))
            using (InflaterInputStream inflater = new InflaterInputStream(input))
            using (MemoryStream output = new MemoryStream())
            {
                inflater.CopyTo(output);
                return output.ToArray();
            }
        }

        public static string ParseBodyJsonString(byte[] body)
        {
            if (body == null || body.Length == 0)
            {
                return "";
            }
            return Encoding.UTF8.GetString(body);
        }

        #endregion

        #region JSON

        /// <summary>A reply body that holds something other than an error.</summary>
        public static bool IsJsonStringSuccess(this string json)
        {
            return !string.IsNullOrWhiteSpace(json) && json.Trim() != "null" && !json.Contains("ErrMsg");
        }

        /// <summary>The object the JSON holds, or defaultValue when it holds none or cannot be read.</summary>
        public static T JsonToObject<T>(this string json, T defaultValue)
        {
            try
            {
                T result = JsonConvert.DeserializeObject<T>(json);
                return result == null ? defaultValue : result;
            }
            catch (Exception)
            {
                return defaultValue;
            }
        }

        /// <summary>The object of the given type the JSON holds, or the default of T.</summary>
        public static T JsonToObject<T>(this string json, Type type)
        {
            try
            {
                return (T)JsonConvert.DeserializeObject(json, type);
            }
            catch (Exception)
            {
                return default(T);
            }
        }

        public static string SerializeObject(object value)
        {
            return JsonConvert.SerializeObject(value);
        }

        public static T DeepCopy<T>(T value)
        {
            return JsonConvert.DeserializeObject<T>(JsonConvert.SerializeObject(value));
        }

        #endregion

        #region 价格、数量、时间 (what the screens show)

        /// <summary>
        /// A scaled integer as the screens show it, with two decimals: "12340" gives "12.34".
        /// Prices and money are in thousandths (IPRConfig.WARE_PRICE_HAND); text that is not a
        /// number, such as the "-" placeholder, comes back unchanged.
        /// </summary>
        public static string GetShowPriceString(this string value, int scale = 1000)
        {
            decimal number;
            if (!decimal.TryParse(value, out number))
            {
                return value;
            }
            return (number / scale).ToString("0.00");
        }

        public static string GetShowDecimalString(long value)
        {
            return value.ToString("N0");
        }

        /// <summary>The "-" placeholder (IPRConfig.QUOT_PRICE_ZERO) for no price or a zero price.</summary>
        public static string CheckPriceValidity(string price)
        {
            decimal number;
            if (string.IsNullOrEmpty(price) || (decimal.TryParse(price, out number) && number == 0))
            {
                return "-";
            }
            return price;
        }

        /// <summary>A price as typed or shown, in thousandths: "12.34" gives 12340; not a number gives 0.</summary>
        public static uint GetPriceFormValue(string price)
        {
            return (uint)Math.Max(0, ScaledValue(price, 1000));
        }

        public static uint GetPriceFormValue_two(string price)
        {
            return GetPriceFormValue(price);
        }

        public static long GetPriceLongFormValue(string money)
        {
            return (long)ScaledValue(money, 1000);
        }

        public static long GetUintFormValue(string value, int scale)
        {
            return (long)ScaledValue(value, scale);
        }

        /// <summary>A rate or change in thousandths, as the quote record carries it.</summary>
        public static int GetIntValue(string value)
        {
            return (int)ScaledValue(value, 1000);
        }

        public static int GetIntValue_two(string value)
        {
            return GetIntValue(value);
        }

        /// <summary>A quantity as typed: whole lots.</summary>
        public static int GetAmountFormValue(string amount)
        {
            return (int)ScaledValue(amount, 1);
        }

        public static uint[] StrtoUint(string[] values)
        {
            uint[] numbers = new uint[values.Length];
            for (int i = 0; i < values.Length; i++)
            {
                numbers[i] = (uint)Math.Max(0, ScaledValue(values[i], 1));
            }
            return numbers;
        }

        public static int Strtoint(string value)
        {
            return (int)ScaledValue(value, 1);
        }

        public static double SafeGetDouble(string value)
        {
            double number;
            return double.TryParse(value, out number) ? number : 0;
        }

        /// <summary>value times scale, rounded; 0 for text that is not a number.</summary>
        private static decimal ScaledValue(string value, int scale)
        {
            decimal number;
            return decimal.TryParse(value, out number) ? Math.Round(number * scale) : 0;
        }

        /// <summary>A yyyyMMdd date as yyyy-MM-dd: 20240105 gives "2024-01-05".</summary>
        public static string UInt32DateToYYYYMMDDFromUInt32(uint date)
        {
            return string.Format("{0:D4}-{1:D2}-{2:D2}", date / 10000, date / 100 % 100, date % 100);
        }

        public static string StringTimeYYYYMMDDFromUint(uint date)
        {
            return UInt32DateToYYYYMMDDFromUInt32(date);
        }

        public static string UInt32StrDateToYYYYMMDDFromUInt32Str(string date)
        {
            uint number;
            return uint.TryParse(date, out number) ? UInt32DateToYYYYMMDDFromUInt32(number) : date;
        }

        /// <summary>An HHmmss time as HH:mm:ss: 93005 gives "09:30:05".</summary>
        public static string TimeToHHMMSSssFromUInt32(uint time)
        {
            return string.Format("{0:D2}:{1:D2}:{2:D2}", time / 10000, time / 100 % 100, time % 100);
        }

        public static string StringTimeHHMMSSFromUint(uint time)
        {
            return TimeToHHMMSSssFromUInt32(time);
        }

        public static string StringTimeHHMMSSFromInt(int time)
        {
            return TimeToHHMMSSssFromUInt32((uint)time);
        }

        #endregion

        #region 检查 (checks)

        public static bool IsStringValueNull(this string value)
        {
            return PELVONORUtil.IsStringValueNull(value);
        }

        /// <summary>Digits only, at least one.</summary>
        public static bool IsNumber(string value)
        {
            return value != null && Regex.IsMatch(value, "^[0-9]+$");
        }

        #endregion

        #region 程序 (the program)

        /// <summary>The assembly version, digits and dots only ("1.0.0.0").</summary>
        public static string GetCurrentVersion()
        {
            return Assembly.GetExecutingAssembly().GetName().Version.ToString();
        }

        public static string GetEdition()
        {
            return GetCurrentVersion();
        }

        /// <summary>Whether a file can be written in dir; the update writes into the program's folder.</summary>
        public static bool HasWritePermissionOnDir(string dir)
        {
            try
            {
                string probe = Path.Combine(dir, Path.GetRandomFileName());
                File.WriteAllBytes(probe, new byte[0]);
                File.Delete(probe);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        #endregion
    }
}
