/*
 * Holds the client's process-wide settings as static members: server endpoints read from
 * application settings, timeouts and user-facing message texts, code/name array pairs for
 * registration choices, names of local ini files with their section and key names, and quote
 * display constants. The HTTP URL properties are rebuilt from HTTP_SERVER_IP and PORT_HTTP on
 * every read, so a later assignment to either field changes all of them at once. Static field
 * initializers run in declaration order, and some fields rely on that order.
 */
using System;
using System.Windows;
using TradeClient;

namespace TradeClient
{
    public class IPRConfig
    {
        #region 全局变量

        /// <summary>
        /// A compile-time constant, so code in other assemblies that reads it keeps the value it
        /// was compiled against until it is rebuilt.
        /// </summary>
        public const SERVERTYPE SERVER_TEST_OR_TRUE_TYPE = SERVERTYPE.TRUETYPE;
        // The servers come from ValmeRen.exe.config (Properties/Settings); the trade and quote
        // addresses hold until the HTTP server's list (message 223) is applied.
        internal static string WEBSOCKET_SERVER_URL = Properties.Settings.Default.WebSocketServerUrl;
        internal static string HTTP_SERVER_IP = Properties.Settings.Default.HttpServerIp;
        internal static string PORT_HTTP = Properties.Settings.Default.HttpPort;

        internal static string SOCKET_SERVER_TRADE_URL = Properties.Settings.Default.TradeServerIp;
        internal static string SOCKET_SERVER_QUOT_URL = Properties.Settings.Default.QuotServerIp;
        /// <summary>
        /// Unlike the HTTP port, the trade and quote ports are read from settings as ints.
        /// </summary>
        internal static int SOCKET_PORT_TRADE = Properties.Settings.Default.TradeServerPort;
        internal static int SOCKET_PORT_QUOT = Properties.Settings.Default.QuotServerPort;

        public static char[] WARE_SEP = new char[]{'|'};
        /// <summary>
        /// This must stay declared above PRE_ORDER_LOCAL_FLODER. Static initializers run top to
        /// bottom, so moving it below would leave it null when the concatenation runs, and that
        /// folder would become just "\OrderXml\".
        /// </summary>
        private static string APP_DATA_FLODER = System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData);
        /// <summary>
        /// Ends with a backslash, so a file name joined to it needs no extra separator.
        /// </summary>
        public static string PRE_ORDER_LOCAL_FLODER = APP_DATA_FLODER + @"\OrderXml\";

        /// <summary>
        /// Recomputed from the local clock on each read, so a session that runs past midnight
        /// switches to a new name. The value starts with a backslash and holds an eight-digit day
        /// stamp followed by ".xml".
        /// </summary>
        public static string PRE_ORDER_LOCAL_PATH_END { get { return "\\" + DateTime.Now.ToString("yyyyMMdd") + ".xml"; } }

        /// <summary>
        /// 超时时间
        /// </summary>
        public static int TIMEOUT = 30;
        /// <summary>
        /// 超时时显示信息
        /// </summary>
        public static string TIMEOUTMESSAGE = "加载超时...";
        /// <summary>
        /// 加载提示信息
        /// </summary>
        internal const string LOADING_TITLE = "正在加载...";

        /// <summary>
        /// 注册提示信息
        /// </summary>
        internal const string LOADING_TITLE_REGISTER = "正在注册...";
        /// <summary>
        /// 超时的计数器
        /// </summary>
        internal const int TIMEOUNT_COUNT = 10;

        /// <summary>
        /// http请求接收数据错误
        /// </summary>
        public static string HTTP_ACCEPT_DATA_ERROR = "系统接收数据有误，等待处理!";
        /// <summary>
        /// 请求过于频繁错误信息提示
        /// </summary>
        public static string REQ_FREQUENT_ERROR="请求过于频繁,请稍后再试";

        //是否LOG到文件
        internal static bool LOG_2_FILE = false;

        /// <summary>
        /// 请求多少分钟的K线
        /// </summary>
        public static uint ReqKLineCount = 1440;
        public static int TRADER_GRID_HEIGHT = 400;

        //当前更新的yhcode,提供给安装包程序的参数
        public static int CURRENT_UPDATE_FIRMER_ID = int.Parse(TradeClient.Properties.Resources.CURRENT_UPDATE_FIRMER_ID.Trim());

        /// <summary>
        /// 检测到当前程序有版本更新的时候，弹出是否更新的消息框，点击确定时会自动启动
        /// ProductsUpdate.exe更新程序，在启动更新程序之前需要先杀掉当前程序。
        /// 该变量保存的就是进程名称
        /// </summary>
        public static string CHECK_UPDATE_KILL_APPNAME = "ValmeRen";
        /****用户注册始终涵盖***/
        public static int[] SERVER_TYPE = new int[] { 0, 1 };
        /// <summary>
        /// Indexed in step with SERVER_TYPE, so code 0 pairs with the name at index 0 and code 1
        /// with the name at index 1. Both arrays must keep the same length and order.
        /// </summary>
        public static string[] SERVER_TYPE_NAME = new string[] { "模拟盘", "真实盘"};

        /// <summary>
        /// ID_TYPE pairs codes 10 and 16 with the names at the same index in ID_TYPE_NAME, so a
        /// code's position gives its display name.
        /// </summary>
        public static int[] ID_TYPE = new int[]{10,16};
        public static string[] ID_TYPE_NAME = new string[]{"身份证","营业执照"};

        /// <summary>
        /// The same pairing rule applies here: BANK_ACCOUNT_TYPE[i] is shown as
        /// BANK_ACCOUNT_TYPE_NAME[i].
        /// </summary>
        public static int[] BANK_ACCOUNT_TYPE = new int[]{0,1};
        public static string[] BANK_ACCOUNT_TYPE_NAME = new string[]{"借记卡", "薪金卡"};

        #endregion

        #region 全局URL

        /// <summary>
        /// Each URL property in this region is built on every get rather than cached, so it
        /// reflects HTTP_SERVER_IP and PORT_HTTP as they stand at the moment of the call.
        /// </summary>
        internal static string HTTP_REGISTER_USER_URL
        {
            get
            {
                return @"http://" + HTTP_SERVER_IP + ":" + PORT_HTTP + @"/hk/register";
            }
        }

        internal const string HOME_PAGE_URL = @"http://www.tradehome.example";
        internal static string HTTP_SERVER_URL
        {
            get
            {
                return @"http://" + HTTP_SERVER_IP + ":" + PORT_HTTP + @"/app/tcrun";
            }
        }

        internal static string HTTP_IN_MONEY_URL
        {
            get
            {
                return @"http://" + HTTP_SERVER_IP + ":" + PORT_HTTP + @"/kftpay/proxy_online_bank_direct";
            }
        }

        internal static string HTTP_IN_MONEY_URL2
        {
            get
            {
                return "http://" + HTTP_SERVER_IP + ":" + PORT_HTTP + "/vbill/payment-web";
            }
        }

        internal static string HTTP_OUT_MONEY_URL
        {
            get
            {
                return @"http://" + HTTP_SERVER_IP + ":" + PORT_HTTP + @"/kftpay/pay_to_bank_account";
            }
        }

        internal static string HTTP_SYS_MESSAGE_URL
        {
            get
            {
                return @"http://" + HTTP_SERVER_IP + ":" + PORT_HTTP + @"/app/renderKindEditor";
            }
        }

        internal static string HTTP_FIRST_LOGIN_URL
        {
            get
            {
                return @"http://" + HTTP_SERVER_IP + ":" + PORT_HTTP + @"/app/firstlogin";
            }
        }

        /// <summary>
        /// Produces the same path as HTTP_SYS_MESSAGE_URL.
        /// </summary>
        internal static string SYS_MSG_DETAIL_URL
        {
            get
            {
                return @"http://" + HTTP_SERVER_IP + ":" + PORT_HTTP + @"/app/renderKindEditor";
            }
        }

        internal static string HTTP_IN_MONEY_URL3
        {
            get
            {
                return @"http://" + HTTP_SERVER_IP + ":" + PORT_HTTP + @"/unify/payweb";
            }
        }
        #endregion

        /// <summary>
        /// 第一次登录提示信息
        /// </summary>
        public const string FIRST_LOGIN_ALERT = "尊敬的客户,系统检查到您是第一次登录,为了您的账户安全，请及时在信息栏修改登录密码";
        public const string FIRST_INOUT_ALERT = "尊敬的客户,系统检查到您是第一次出入金,为了您的账户安全，请及时在信息栏修改资金密码";
       /// <summary>
       /// 入金太频繁信息提示
       /// </summary>
        public const string IN_ALERT_INFO = "入金操作太频繁，请10秒后再试";
        public const string OUT_ALERT_INFO = "操作频繁,出金正在处理中,请稍后再试";
        /// <summary>
        /// 用来放到程序目录，用户本地配置
        /// </summary>
        public const string IPRSAVEDATADIR = "LANRIVIK_Data_True";

        /// <summary>
        /// USER_INFO_FILE_NAME, WARE_SELECTED_FILE_NAME and SYS_MESSAGE_CFG_FILE_NAME are bare file
        /// names. The section and key constants below name entries within such ini files.
        /// </summary>
        public const string USER_INFO_FILE_NAME = "LANRIVIK_client_True.ini";

        public const string WARE_SELECTED_FILE_NAME = "LANRIVIK_userfavs_True.ini";

        public const string SYS_MESSAGE_CFG_FILE_NAME = "LANRIVIK_sysmessage_True.ini";

        /// <summary>
        /// Sections and keys come in groups: USER with NAME and PAS, USER_SERV with USER_SERV_TYPE,
        /// LIST with SELECTED and COUNT, and SYS_MESSAGE with IS_SHOW and SETTING_DATE.
        /// </summary>
        public const string USER_SECTION = "USER";

        public const string USER_NAME_KEY = "NAME";

        public const string USER_PAS_KEY = "PAS";

        public const string USER_SERV_CFG_SECTION = "USER_SERV";
        //用户环境（模拟盘或者实盘）
        public const string USER_SERV_CFG_TYPE_KEY = "USER_SERV_TYPE";

        public const string WARE_LIST_SECTION = "LIST";

        public const string WARE_LIST_KEY = "SELECTED";

        public const string WARE_LIST_ITEM_COUNT_KEY = "COUNT";

        public const string SYS_MESSAGE_SECTION = "SYS_MESSAGE";
        //是否显示公告
        public const string SYS_MESSAGE_IS_SHOW = "IS_SHOW";
        //设置不再显示的日期
        public const string SYS_MESSAGE_SETTING_DATE = "SETTING_DATE";

        #region 全局常量

        //BOL参数
        /// <summary>
        /// 当标的物价格为0,放到quot中"-",
        /// 币币交易无价格,放到quot中"-",
        /// </summary>
        public const string QUOT_PRICE_ZERO = "-";
        //行情登陆账号
        internal const string QUOT_USER = "hquser";
        //行情登陆密码
        internal const string QUOT_PASS = "<QUOT_PASSWORD>";
        //行情表现的每多少手
        public const int QUOT_HAND = 100;
        //价格表现的每手大小1000
        public const int WARE_PRICE_HAND = 1000;
        //每次最大明细成交请求数
        public const short DEAL_DETAIL_REQ_NUM = 1000;

        #endregion
    }
}
