// Stand-in (stubs/TradeServer): the HTTP gateway (/app/tcrun and the money addresses), the pages the
// program opens in a browser, and the quote websocket. A request is the form body "body=" + Base64 of
// the 8-byte frame head (IPRHttpStruct.HEAD, linked) and UTF-8 JSON; its answer is the head with the
// request's type and the exact length, then the JSON compressed with zlib.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.WebSockets;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;
using TradeClient;
using TradeClient.Controllers;
using TradeClient.Interface;
using TradeClient.NetWork;
using TradeClient.NetWork.IPRCommunication;
using TradeClient.Utils;

namespace TradeServer
{
    public class WebService
    {
        private static readonly JsonSerializerOptions JsonOut = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
        private readonly HttpListener listener = new HttpListener();
        private readonly List<WebSocket> quoteSockets = new List<WebSocket>();
        /// <summary>The last verification code given out for each phone (252); there is no SMS, the answer shows it.</summary>
        private static readonly Dictionary<string, string> phoneCodes = new Dictionary<string, string>();

        public void Start(params int[] ports)
        {
            foreach (int port in ports.Distinct())
            {
                listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            }
            listener.Start();
            new Thread(() =>
            {
                while (true)
                {
                    HttpListenerContext context = listener.GetContext();
                    Task.Run(() => Serve(context));
                }
            }) { IsBackground = true }.Start();
        }

        private async Task Serve(HttpListenerContext context)
        {
            try
            {
                if (context.Request.IsWebSocketRequest)
                {
                    await ServeQuoteSocket((await context.AcceptWebSocketAsync(null)).WebSocket);
                    return;
                }
                string path = context.Request.Url.AbsolutePath;
                if (path == "/app/tcrun" || path.StartsWith("/kftpay/proxy_online_bank_direct") || path.StartsWith("/kftpay/pay_to_bank_account"))
                {
                    string form = new StreamReader(context.Request.InputStream).ReadToEnd();
                    int at = form.IndexOf("body=", StringComparison.Ordinal);
                    byte[] frame = Convert.FromBase64String(WebUtility.UrlDecode(at < 0 ? form : form.Substring(at + 5)));
                    IPRHttpStruct.HEAD head = (IPRHttpStruct.HEAD)IPRUtil.BytesToStruct(frame, typeof(IPRHttpStruct.HEAD));
                    int headLength = IPRUtil.SizeOfStruct(typeof(IPRHttpStruct.HEAD));
                    JsonNode request = frame.Length > headLength ? JsonNode.Parse(Encoding.UTF8.GetString(frame, headLength, frame.Length - headLength)) : null;
                    object answer;
                    byte type = head.Type;
                    lock (Store.Gate)
                    {
                        answer = Answer(ref type, request, path, context.Request.Url);
                    }
                    Write(context, answer is string url ? Encoding.ASCII.GetBytes(url) : Frame(type, (JsonNode)answer), "application/octet-stream");
                    return;
                }
                if (path == Store.Data.UpdateUrl)
                {
                    Write(context, UpdateZip(), "application/zip");
                    return;
                }
                string page;
                lock (Store.Gate)
                {
                    page = Page(path, context.Request.QueryString);
                }
                if (page == null)
                {
                    context.Response.StatusCode = 404;
                    context.Response.Close();
                    return;
                }
                Write(context, Encoding.UTF8.GetBytes("<!DOCTYPE html><html><head><meta charset=\"utf-8\"></head><body>" + page + "</body></html>"), "text/html; charset=utf-8");
            }
            catch (Exception e) when (e is FormatException || e is JsonException || e is HttpListenerException || e is WebSocketException || e is IOException)
            {
                Console.WriteLine("HTTP: " + e.Message);
                context.Response.Abort();
            }
        }

        private static void Write(HttpListenerContext context, byte[] body, string contentType)
        {
            context.Response.ContentType = contentType;
            context.Response.ContentLength64 = body.Length;
            context.Response.OutputStream.Write(body, 0, body.Length);
            context.Response.Close();
        }

        /// <summary>The head with the type and the total length, then the zlib-compressed JSON.</summary>
        private static byte[] Frame(byte type, JsonNode json)
        {
            MemoryStream body = new MemoryStream();
            using (ZLibStream zlib = new ZLibStream(body, CompressionLevel.Optimal, true))
            {
                byte[] text = Encoding.UTF8.GetBytes(json.ToJsonString(JsonOut));
                zlib.Write(text, 0, text.Length);
            }
            int headLength = IPRUtil.SizeOfStruct(typeof(IPRHttpStruct.HEAD));
            IPRHttpStruct.HEAD head = new IPRHttpStruct.HEAD { flag = 0x7e, Type = type, Length = (uint)(headLength + body.Length), res = 0 };
            return IPRUtil.StructToBytes(head).Concat(body.ToArray()).ToArray();
        }

        /// <summary>The update package served at UpdateUrl: a zip of one small text file that names the version.</summary>
        private static byte[] UpdateZip()
        {
            MemoryStream zip = new MemoryStream();
            using (ZipArchive archive = new ZipArchive(zip, ZipArchiveMode.Create, true))
            using (StreamWriter file = new StreamWriter(archive.CreateEntry("update.txt").Open()))
            {
                file.Write("Update " + Store.Data.OtaVersion + " from the stand-in server.");
            }
            return zip.ToArray();
        }

        #region 请求 (the gateway's requests by type)

        private static JsonNode Ok(string message) => new JsonObject { ["SuccMsg"] = message };
        private static JsonNode Error(string message) => new JsonObject { ["ErrMsg"] = message };
        private static JsonNode Copy(JsonNode node) => node == null ? new JsonArray() : JsonNode.Parse(node.ToJsonString());

        private static string Text(JsonNode request, string key) => request?[key]?.ToString() ?? "";
        private static long Number(JsonNode request, string key)
        {
            long value;
            return long.TryParse(Text(request, key), out value) ? value : 0;
        }

        /// <summary>The trader a request names, under whichever key its sender uses.</summary>
        private static Account Trader(JsonNode request)
        {
            foreach (string key in new[] { "Traderid", "Deal_num", "Trader" })
            {
                Account a = Store.FindAccount(Number(request, key));
                if (a != null)
                {
                    return a;
                }
            }
            return null;
        }

        /// <summary>Whether a yyyyMMdd day lies in the request's BeginTime..EndTime (yyyyMMdd numbers or yyyy-MM-dd texts; a missing end is open).</summary>
        private static bool InRange(JsonNode request, long day)
        {
            long Day(string key) { long value; return long.TryParse(Text(request, key).Replace("-", ""), out value) ? value : 0; }
            long begin = Day("BeginTime"), end = Day("EndTime");
            return (begin == 0 || day >= begin) && (end == 0 || day <= end);
        }

        /// <summary>One page of rows (PageIndex from 1; 0 is the first page too; PageSize 0 is all) and its Page object, which repeats the request's.</summary>
        private static JsonObject Paged(string listKey, IEnumerable<JsonNode> rows, JsonNode request)
        {
            List<JsonNode> all = rows.ToList();
            int index = (int)Number(request, "PageIndex"), size = (int)Number(request, "PageSize");
            IEnumerable<JsonNode> page = size > 0 ? all.Skip(Math.Max(0, index - 1) * size).Take(size) : all;
            return new JsonObject
            {
                [listKey] = new JsonArray(page.Select(Copy).ToArray()),
                ["Page"] = new JsonObject { ["PageIndex"] = index, ["PageSize"] = size, ["TotalCount"] = all.Count }
            };
        }

        private static string Decrypted(string base64) => Store.Decrypt(base64) ?? "";

        private static JsonObject DealRow(Account a, Deal d) => new JsonObject
        {
            ["M_cWareID"] = d.Ware, ["M_nDate"] = d.Date, ["M_nContNo"] = d.No, ["M_nOrderDate"] = d.Date, ["M_nOrderNo"] = d.OrderNo,
            ["M_nTrader"] = a.TraderId, ["M_nContNum"] = d.Qty, ["M_nFlatNum"] = 0, ["M_nContPrice"] = d.Price, ["M_nProfitPrice"] = 0,
            ["M_nLossPrice"] = 0, ["M_nBailMoney"] = d.Price * d.Qty, ["M_nBrokerage"] = d.Brokerage.ToString(),
            ["M_cBuyOrSal"] = d.Side.ToString(), ["M_cOpenFlat"] = "A", ["M_nTime"] = d.Time
        };

        /// <summary>
        /// The trader's subscriptions of the request's BeginTime..EndTime whose issue's sale has ended
        /// (its Endtime passed), each allotted in full: as a 配号 row (114, the report's Phs) its units
        /// numbered Min_num..Max_num after those of the issue's earlier subscriptions, or as a 中签 row
        /// (116, the report's Bsums) with the price and the money paid; both dated the sale's Endtime.
        /// </summary>
        private static IEnumerable<JsonNode> Allotted(Account a, JsonNode request, bool won)
        {
            foreach (JsonObject s in a.Subscriptions.Where(s => InRange(request, Number(s, "Initdate"))))
            {
                JsonNode issue = Store.Data.Issues.FirstOrDefault(i => Text(i, "Ware_id") == Text(s, "Ware_id"));
                long end = Number(issue, "Endtime"), count = Number(s, "Warenum"), based = Number(s, "Base");
                if (issue == null || end >= Store.Today)
                {
                    continue;
                }
                JsonObject row = s.DeepClone().AsObject();
                if (won)
                {
                    row["ZQDate"] = end;
                    row["Contprice"] = Number(s, "Issueprice");
                    row["Contmoney"] = (based > 0 ? count - count / based * Number(s, "Donate") : count) * Number(s, "Issueprice");
                }
                else
                {
                    long first = 1 + Store.Data.Accounts.SelectMany(x => x.Subscriptions)
                        .Where(x => Text(x, "Ware_id") == Text(s, "Ware_id") && Number(x, "Id") < Number(s, "Id")).Sum(x => Number(x, "Warenum"));
                    row["Min_num"] = first;
                    row["Max_num"] = first + count - 1;
                    row["Assigndate"] = end;
                }
                yield return row;
            }
        }

        /// <summary>The JSON answer of a request (type may become 0, "not supported"), or the payment address of a deposit.</summary>
        private object Answer(ref byte type, JsonNode request, string path, Uri url)
        {
            Account a = Trader(request);
            switch (type)
            {
                case DBServiceControlSwitch.CheckSystemVersion:
                    // The newest version and the address of its zip, as data.json names them.
                    return new JsonObject
                    {
                        ["Ota_version"] = Store.Data.OtaVersion, ["Update_url"] = Store.Data.UpdateUrl, ["Firmid"] = Store.Data.FirmId,
                        ["TradeDate"] = Store.Today, ["Date"] = Store.Today
                    };
                case DBServiceControlSwitch.GetUrlService:
                    // The trade and quote servers are this stand-in, at the address the program reached.
                    return new JsonArray(
                        new JsonObject { ["Id"] = 1, ["Host"] = url.Host, ["Port"] = Store.Data.TradePort.ToString(), ["Type"] = (int)ServerType.TRADE, ["Nettype"] = 0, ["Ndate"] = Store.Today.ToString() },
                        new JsonObject { ["Id"] = 2, ["Host"] = url.Host, ["Port"] = Store.Data.QuotePort.ToString(), ["Type"] = (int)ServerType.QUOTE, ["Nettype"] = 0, ["Ndate"] = Store.Today.ToString() });
                case DBServiceControlSwitch.Login:
                    {
                        Account user = Store.FindUser(Text(request, "UserName"));
                        if (user == null || Decrypted(Text(request, "Passwd")) != user.PasswordMd5)
                        {
                            return Error("用户名或密码错误");
                        }
                        return new JsonObject { ["First_login"] = user.FirstLogin.ToString().ToLower(), ["First_inout"] = user.FirstInout.ToString().ToLower() };
                    }
                case DBServiceControlSwitch.ModifyTraderWindow:
                    {
                        bool fund = Number(request, "OptType") == 1;
                        if (a == null || Decrypted(Text(request, "Oldpwd")) != (fund ? a.FundPasswordMd5 : a.PasswordMd5) || Decrypted(Text(request, "Nickpwd")) == "")
                        {
                            return Error("原密码错误");
                        }
                        if (fund)
                        {
                            a.FundPasswordMd5 = Decrypted(Text(request, "Nickpwd"));
                            a.FirstInout = false;
                        }
                        else
                        {
                            a.PasswordMd5 = Decrypted(Text(request, "Nickpwd"));
                            a.FirstLogin = false;
                        }
                        return Ok("修改成功");
                    }
                case (byte)CusType.GetMyRrrrr:
                    return a == null ? Error("交易员不存在") : Copy(a.Info);
                case 27:
                    if (a == null)
                    {
                        return Error("交易员不存在");
                    }
                    foreach (var field in request.AsObject())
                    {
                        a.Info[field.Key] = field.Value?.DeepClone();
                    }
                    return Copy(a.Info);
                case (byte)CusType.Banklist:
                    return Copy(Store.Data.Banks);
                case 75:
                    return new JsonObject { ["Banks"] = Copy(Store.Data.Banks) };
                case 146:
                    return Copy(Store.Data.Firms);
                case (byte)CusType.Selectgg:
                case DBServiceControlSwitch.SelectMsg:
                    return Copy(Store.Data.Messages);
                case DBServiceControlSwitch.SelectShareInfo:
                    return Copy(Store.Data.ShareInfo);
                case 30:
                    return Store.FindUser(Text(request, "Nickname")) == null ? Ok("该登录名可以使用") : Error("该登录名已被使用");
                case 26:
                    {
                        string name = Text(request, "Nickname"), code = Text(request, "Reg_verify_code"), sent;
                        // A simulated registration names the account the trade server just made (0x30): its id and user.
                        bool simulated = a != null && a.User == name;
                        if (name == "" || (!simulated && Store.FindUser(name) != null))
                        {
                            return Error("该登录名已被使用");
                        }
                        if (code != "" && (!phoneCodes.TryGetValue(Text(request, "Phone"), out sent) || sent != code))
                        {
                            return Error("验证码错误");
                        }
                        Account added = simulated ? a : new Account
                        {
                            User = name, TraderId = Store.Data.Accounts.Max(x => x.TraderId) + 1, FirstLogin = true, FirstInout = true
                        };
                        // The registration sends its passwords as AES-Base64 of the plain text.
                        added.PasswordMd5 = EncryptUtils.ToMD5Encrypt16(Decrypted(Text(request, "Nickpwd")));
                        added.FundPasswordMd5 = EncryptUtils.ToMD5Encrypt16(Decrypted(Text(request, "Fundpasswd")));
                        added.Info = request.AsObject().DeepClone().AsObject();
                        added.Info.Remove("Nickpwd");
                        added.Info.Remove("Fundpasswd");
                        added.Info["Traderid"] = added.TraderId;
                        if (!simulated)
                        {
                            Store.Data.Accounts.Add(added);
                        }
                        return Ok("注册成功，交易账号 " + added.TraderId);
                    }
                case (byte)CusType.SendPhoneVerifyCode:
                    {
                        string phone = Text(request, "Phone");
                        if (phone == "")
                        {
                            return Error("手机号不能为空");
                        }
                        // No SMS: the code is drawn here, remembered for the phone and shown in the answer.
                        phoneCodes[phone] = Random.Shared.Next(1000000).ToString("D6");
                        return Ok("验证码已发送至 " + phone + "（模拟服务器不发短信，验证码 " + phoneCodes[phone] + "）");
                    }
                case (byte)CusType.VerifyPhoneCode:
                    {
                        string sent;
                        return phoneCodes.TryGetValue(Text(request, "Phone"), out sent) && sent == Text(request, "Reg_verify_code")
                            ? Ok("验证码正确") : Error("验证码错误");
                    }
                case (byte)CusType.Accounquy_Req:
                    return a == null ? Error("交易员不存在") : new JsonObject { ["Sign_type"] = a.SignType, ["Sign_state"] = a.SignState };
                case (byte)CusType.Sigon_in:
                case (byte)CusType.Sigon_lg_out:
                    if (a == null || (type == (byte)CusType.Sigon_lg_out && Decrypted(Text(request, "Nickpwd")) != a.FundPasswordMd5))
                    {
                        return Error(a == null ? "交易员不存在" : "资金密码错误");
                    }
                    a.SignType = (int)Number(request, "Sign_type");
                    a.SignState = (int)Number(request, "Sign_state");
                    if (type == (byte)CusType.Sigon_in)
                    {
                        // The signed bank and account, under the keys user info (165) returns.
                        a.Info["Bank_name"] = Text(request, "Bank_code");
                        a.Info["Bank_no"] = Text(request, "Account_no");
                        a.Info["Account_name"] = Text(request, "Account_name");
                        a.Info["Bank_address"] = Text(request, "Account_open");
                    }
                    return Ok(type == (byte)CusType.Sigon_in ? "签约成功" : "解约成功");
                case (byte)CusType.Applymon:
                    return a == null ? Error("交易员不存在") : Paged("InoutHistory", a.InOut.Where(r => InRange(request, long.Parse(Text(r, "Serial_time").Substring(0, 10).Replace("-", "")))), request);
                case 137:
                    {
                        long amount = Number(request, "Amount");
                        if (a == null || Decrypted(Text(request, "Nickpwd")) != a.FundPasswordMd5)
                        {
                            return Error("资金密码错误");
                        }
                        // Bank_name carries the bank's code from the bank list (251).
                        if (!Store.Data.Banks.Any(b => Text(b, "Bank_code") == Text(request, "Bank_name")))
                        {
                            return Error("不支持的银行");
                        }
                        bool deposit = path.StartsWith("/kftpay/proxy_online_bank_direct");
                        if (amount <= 0 || (!deposit && amount > a.FreeCash))
                        {
                            return Error("金额不正确或可用资金不足");
                        }
                        // The stand-in has no bank: the money moves at once.
                        uint serial = Store.NextNo();
                        a.InOut.Add(new JsonObject
                        {
                            ["Serial"] = serial.ToString(), ["In_or_out"] = deposit ? 0 : 1, ["Serial_time"] = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"),
                            ["Amount"] = amount, ["Trader"] = a.TraderId, ["Account_name"] = Text(a.Info, "Account_name"), ["Account_no"] = Text(request, "Account_no"),
                            ["State"] = 1, ["Check_msg"] = "", ["Err_code"] = "", ["Err_reason"] = ""
                        });
                        a.Cash += deposit ? amount : -amount;
                        if (deposit)
                        {
                            a.InMoney += amount;
                            return "http://" + url.Authority + "/kftpay/pay?serial=" + serial;
                        }
                        a.OutMoney += amount;
                        return Ok("出金成功");
                    }
                case 43:
                    return a == null ? Error("交易员不存在") : Paged("OpenOrders", a.Deals.Where(d => InRange(request, d.Date)).Select(d => DealRow(a, d)), request);
                case DBServiceControlSwitch.SelectUserChartSum:
                    {
                        if (a == null)
                        {
                            return Error("交易员不存在");
                        }
                        TC_TRADER_MONEY_ANSW money = Store.Money(a);
                        return new JsonObject
                        {
                            ["TagMoneys"] = new JsonArray(new JsonObject
                            {
                                ["M_nBalance"] = money.m_nBalance.ToString(), ["M_nCredit"] = money.m_nCredit.ToString(), ["M_nRemain"] = money.m_nRemain.ToString(),
                                ["M_nInMoney"] = money.m_nInMoney.ToString(), ["M_nOutMoney"] = money.m_nOutMoney.ToString(), ["M_nBailMoney"] = money.m_nBailMoney.ToString(),
                                ["M_nProfitLoss"] = money.m_nProfitLoss.ToString()
                            }),
                            ["ShareWares"] = new JsonArray(a.Subscriptions.Where(s => InRange(request, Number(s, "Initdate"))).Select(Copy).ToArray()),
                            ["Phs"] = new JsonArray(Allotted(a, request, false).ToArray()),
                            ["Bsums"] = new JsonArray(Allotted(a, request, true).ToArray()),
                            ["Contacts"] = new JsonArray(a.Deals.Where(d => InRange(request, d.Date)).Select(d => (JsonNode)new JsonObject
                            {
                                ["M_cWareID"] = d.Ware, ["M_nContNo"] = d.No, ["M_nDate"] = d.Date, ["M_nTime"] = d.Time, ["M_cBuyOrSal"] = d.Side.ToString(),
                                ["M_nContNum"] = d.Qty, ["M_nContPrice"] = d.Price.ToString(), ["M_nBrokerage"] = d.Brokerage.ToString()
                            }).ToArray()),
                            ["Traderwares"] = new JsonArray(a.Positions.Where(p => p.Value > 0).Select(p => (JsonNode)new JsonObject
                            {
                                ["M_cWareID"] = p.Key, ["Contnum"] = p.Value, ["Frozen"] = p.Value - a.Available(p.Key)
                            }).ToArray())
                        };
                    }
                case DBServiceControlSwitch.SelectIssueList:
                    // State 1 asks for the issues on sale, 0 for those whose sale has ended (allotted).
                    return new JsonArray(Store.Data.Issues.Where(i => (Number(i, "Endtime") >= Store.Today ? 1 : 0) == Number(request, "State")).Select(Copy).ToArray());
                case DBServiceControlSwitch.ShareWareToTrader:
                    {
                        JsonNode issue = Store.Data.Issues.FirstOrDefault(i => Text(i, "Ware_id") == Text(request, "Ware_id"));
                        long count = Number(request, "Warenum");
                        if (a == null || issue == null || count <= 0)
                        {
                            return Error("申购品种不存在");
                        }
                        if (Number(issue, "Endtime") < Store.Today)
                        {
                            return Error("申购已结束");
                        }
                        // Every Base units ordered carry Donate free ones, as the program counts the money due.
                        long based = Number(issue, "Base"), charged = based > 0 ? count - count / based * Number(issue, "Donate") : count;
                        long cost = charged * Number(issue, "Issueprice");
                        if (cost > a.FreeCash)
                        {
                            return Error("可用资金不足");
                        }
                        a.Cash -= cost;
                        issue["Salednum"] = Number(issue, "Salednum") + count;
                        JsonObject subscription = issue.DeepClone().AsObject();
                        subscription["Id"] = Store.NextNo();
                        subscription["Traderid"] = a.TraderId;
                        subscription["Warenum"] = count;
                        subscription["Initdate"] = Store.Today;
                        subscription["Ex_flag"] = 0;
                        a.Subscriptions.Add(subscription);
                        return Copy(subscription);
                    }
                case 98:
                    return a == null ? Error("交易员不存在") : Paged("ShareWares", a.Subscriptions.Where(s => InRange(request, Number(s, "Initdate"))), request);
                case DBServiceControlSwitch.SelectIssueOrPriorApply:
                    return a == null ? Error("交易员不存在") : Paged("Phs", Allotted(a, request, false), request);
                case DBServiceControlSwitch.OnlineBuyCancel:
                    return a == null ? Error("交易员不存在") : Paged("Bsums", Allotted(a, request, true), request);
                case DBServiceControlSwitch.OnlineBuyCancel_Request:
                    {
                        JsonObject subscription = a?.Subscriptions.FirstOrDefault(s => Number(s, "Id") == Number(request, "Id"));
                        if (subscription == null)
                        {
                            return Error("申购记录不存在");
                        }
                        if (Number(subscription, "Endtime") < Store.Today)
                        {
                            return Error("申购已结束，不能撤销");
                        }
                        long count = Number(subscription, "Warenum"), based = Number(subscription, "Base");
                        a.Cash += (based > 0 ? count - count / based * Number(subscription, "Donate") : count) * Number(subscription, "Issueprice");
                        a.Subscriptions.Remove(subscription);
                        JsonNode issue = Store.Data.Issues.FirstOrDefault(i => Text(i, "Ware_id") == Text(subscription, "Ware_id"));
                        if (issue != null)
                        {
                            issue["Salednum"] = Number(issue, "Salednum") - count;
                        }
                        return Ok("撤销成功");
                    }
                case (byte)TradeType.SelectWarePickComContractService:
                    return a == null ? Error("交易员不存在") : new JsonArray(a.Contacts.Select(Copy).ToArray());
                case DBServiceControlSwitch.AddTraderContact:
                    {
                        if (a == null)
                        {
                            return Error("交易员不存在");
                        }
                        JsonObject contact = new JsonObject { ["Id"] = Store.NextNo(), ["Traderid"] = a.TraderId };
                        foreach (string key in new[] { "Username", "Address", "Remark", "Phone" })
                        {
                            contact[key] = Text(request, key);
                        }
                        a.Contacts.Add(contact);
                        return Ok("添加成功");
                    }
                case DBServiceControlSwitch.SelectWarePickup:
                    return a == null ? Error("交易员不存在") : Paged("Wpus", a.Pickups, request);
                case DBServiceControlSwitch.SelectPackageList:
                    return Copy(Store.Data.Packages);
                case DBServiceControlSwitch.SelectHouseList:
                    return Copy(Store.Data.Houses);
                case DBServiceControlSwitch.WarePickupApp:
                    {
                        string ware = Text(request, "Ware_id");
                        long quantity = Number(request, "Quantity");
                        JsonObject contact = a?.Contacts.FirstOrDefault(x => Number(x, "Id") == Number(request, "Contactid"));
                        if (contact == null || quantity <= 0 || a.Available(ware) < quantity)
                        {
                            return Error("联系人不存在或可提数量不足");
                        }
                        a.Positions[ware] -= quantity;
                        JsonObject pickup = request.AsObject().DeepClone().AsObject();
                        pickup["Id"] = Store.NextNo();
                        pickup["Serial"] = pickup["Id"].ToString();
                        pickup["Date"] = DateTime.Now.ToString("yyyy-MM-dd");
                        pickup["Ex_flag"] = 0;
                        foreach (string key in new[] { "Username", "Address", "Remark", "Phone" })
                        {
                            pickup[key] = Text(contact, key);
                        }
                        a.Pickups.Add(pickup);
                        return Ok("提货申请已受理");
                    }
                default:
                    type = 0;
                    return Error("该交易类型不支持");
            }
        }

        #endregion

        #region 网页 (the pages the program opens)

        private static string Page(string path, System.Collections.Specialized.NameValueCollection query)
        {
            string H(object text) => WebUtility.HtmlEncode(text?.ToString() ?? "");
            switch (path)
            {
                case "/hk/register":
                    return "<h3>开户申请</h3><p>The stand-in server opens accounts through the program's registration window.</p>";
                case "/app/firstlogin":
                    return "<h3>忘记密码</h3><p>The stand-in server keeps the passwords of data.json; a changed one lasts until it stops.</p>";
                case "/app/renderKindEditor":
                    {
                        JsonNode message = Store.Data.Messages.FirstOrDefault(m => Text(m, "Id") == query["id"]);
                        return message == null ? null : "<h3>" + H(message["Theme"]) + "</h3><p>" + H(message["Theme_time"]) + "</p><p>" + H(message["Remark"]) + "</p>";
                    }
                case "/app/render_wareinfo":
                    {
                        Ware w = Store.FindWare(query["ware_id"]);
                        JsonNode info = Store.Data.ShareInfo.FirstOrDefault(s => Text(s, "Ware_id") == query["ware_id"]);
                        return w == null ? null : "<h3>" + H(w.Id) + " " + H(w.Name) + "</h3><p>" + H((Store.LastPrice(w) / 1000m).ToString("0.000")) + "</p><p>" + H(info?["Baseinfo"]) + "</p>";
                    }
                case "/kftpay/pay":
                    {
                        JsonNode record = Store.Data.Accounts.SelectMany(x => x.InOut).FirstOrDefault(r => Text(r, "Serial") == query["serial"]);
                        return record == null ? null : "<h3>入金 " + H(record["Serial"]) + "</h3><p>" + H((Number(record, "Amount") / 1000m).ToString("0.00")) + "</p><p>The stand-in server has credited it.</p>";
                    }
            }
            return null;
        }

        #endregion

        #region 行情推送 (the quote websocket)

        private async Task ServeQuoteSocket(WebSocket socket)
        {
            byte[] buffer = new byte[4096];
            try
            {
                while (socket.State == WebSocketState.Open)
                {
                    MemoryStream message = new MemoryStream();
                    WebSocketReceiveResult result;
                    do
                    {
                        result = await socket.ReceiveAsync(new ArraySegment<byte>(buffer), CancellationToken.None);
                        message.Write(buffer, 0, result.Count);
                    } while (!result.EndOfMessage);
                    if (result.MessageType == WebSocketMessageType.Close)
                    {
                        break;
                    }
                    JsonNode request = JsonNode.Parse(Encoding.UTF8.GetString(message.ToArray()));
                    if (request?["pclist"] != null)
                    {
                        // The whole list first; the wares an order moves follow as pushes.
                        lock (Store.Gate)
                        {
                            Send(socket, QuoteList(request["pclist"].ToString(), Store.Data.Wares));
                            if (!quoteSockets.Contains(socket))
                            {
                                quoteSockets.Add(socket);
                            }
                        }
                    }
                }
            }
            catch (Exception e) when (e is WebSocketException || e is JsonException)
            {
                Console.WriteLine("WebSocket: " + e.Message);
            }
            finally
            {
                lock (Store.Gate) { quoteSockets.Remove(socket); }
            }
        }

        public void Push(List<Ware> moved)
        {
            foreach (WebSocket socket in quoteSockets.ToList())
            {
                Send(socket, QuoteList("app_trade", moved.Distinct()));
            }
        }

        private static void Send(WebSocket socket, JsonNode message)
        {
            byte[] text = Encoding.UTF8.GetBytes(message.ToJsonString(JsonOut));
            try
            {
                socket.SendAsync(new ArraySegment<byte>(text), WebSocketMessageType.Text, true, CancellationToken.None).Wait();
            }
            catch (AggregateException e)
            {
                Console.WriteLine("WebSocket: " + e.InnerException?.Message);
            }
        }

        /// <summary>{"pclist", "data": ware id → quote item}, the item in the program's CoreWareModel1 form.</summary>
        private static JsonNode QuoteList(string list, IEnumerable<Ware> wares)
        {
            string Price(long thousandths) => (thousandths / 1000m).ToString("0.000", System.Globalization.CultureInfo.InvariantCulture);
            JsonArray Levels(uint[] values) => new JsonArray(values.Select(v => (JsonNode)v.ToString()).ToArray());
            JsonObject data = new JsonObject();
            foreach (Ware w in wares)
            {
                QC_WARE_QUOT_ANSW.WareQuot q = Store.Quote(w);
                data[w.Id] = new JsonObject
                {
                    ["M_cWare"] = w.Id, ["M_nPrePrice"] = Price(q.m_nPrePrice), ["M_nOpenPrice"] = Price(q.m_nOpenPrice), ["M_nHighPrice"] = Price(q.m_nHighPrice),
                    ["M_nLowPrice"] = Price(q.m_nLowPrice), ["M_nNewPrice"] = Price(q.m_nNewPrice), ["M_nTurnove"] = Price(q.m_nTurnove) + "%",
                    ["M_nContQty"] = q.m_nContQty, ["M_nMoney"] = Price(q.m_nMoney), ["M_nIncrease"] = Price(q.m_nIncrease), ["M_nUpGad"] = q.m_nUpGad,
                    ["M_nBidPrice"] = Levels(q.m_nBidPrice), ["M_nBidQty"] = Levels(q.m_nBidQty), ["M_nOfferPrice"] = Levels(q.m_nOfferPrice),
                    ["M_nOfferQty"] = Levels(q.m_nOfferQty), ["M_nDate"] = q.m_nDate, ["M_nTime"] = q.m_nTime, ["M_nVolumeRatio"] = q.m_nVolumeRatio, ["M_nCommittee"] = q.m_nCommittee.ToString(),
                    ["M_nOuter"] = q.m_nOuter, ["M_nDiffEntrust"] = q.m_nDiffEntrust, ["M_nCurrent"] = q.m_nCurrent, ["M_nCirculationShare"] = q.m_nCirculationShare,
                    ["M_nTotalShare"] = q.m_nTotalShare, ["M_nFlowMarketCap"] = "0", ["M_nTotalMarketCap"] = "0", ["M_nAvgPrice"] = q.m_nAvgPrice
                };
            }
            return new JsonObject { ["pclist"] = list, ["data"] = data };
        }

        #endregion
    }
}
