using TradeClient.Utils;

namespace TradeClient.Controllers
{
    /// <summary>
    /// The rule of the announcement's "don't show again today" box, apart from the windows.
    /// </summary>
    public partial class IPRApp
    {
        /// <summary>
        /// True when IS_SHOW is "True" (true.ToString()) and SETTING_DATE equals today's date
        /// string, as SysMsgWindow writes them when the box is ticked. Any other combination shows
        /// the notice.
        /// </summary>
        internal static bool IsSystemPublishHiddenToday()
        {
            IniFileConfig ini = new IniFileConfig("LANRIVIK_sysmessage_True.ini");
            string isShow=	ini.IniReadValue("SYS_MESSAGE","IS_SHOW");
            string currdate = PELVONOR.Utils.PELVONORUtil.GetCurrentDate();
            string settingdate = ini.IniReadValue("SYS_MESSAGE","SETTING_DATE");
            return isShow!=null&&isShow==true.ToString()&&settingdate!=null&&settingdate.Equals(currdate);
        }
    }
}
