/*
 * Checks two account tasks. A RegisterSender request must serialize to JSON that carries the trade
 * server's account number, the nickname given to ToJsonBytes and the INBAES-encrypted password.
 * The login announcement must be hidden only when its INI file marks the box as ticked on the
 * current day.
 */
using System;
using System.IO;
using System.Text;
using Newtonsoft.Json.Linq;
using PELVONOR.Utils;
using PELVONORCipher;
using TradeClient.Controllers;
using TradeClient.Model;
using TradeClient.Utils;
using Xunit;

namespace TradeClient.Tests
{
    public class AccountJobsTests
    {
        [Fact]
        public void TheSimulatedAccountsRegistrationNamesTheAccountTheTradeServerMade()
        {
            // As IPRSimulationRegWindow.RegAccountToHttpServer fills the request (type 26) for the account the trade server made.
            RegisterSender sender = new RegisterSender();
            sender.Reg_usercode = 880001;
            sender.Reg_passwd = "pw1234";
            sender.Reg_confirm_passwd = "pw1234";
            sender.Reg_phone = "13800000000";
            sender.Reg_firmId = 1;
            sender.Reg_id_type = 1;
            sender.Sys_type = 1;

            // ToJsonBytes returns UTF-8 JSON. Its argument becomes Nickname, while Reg_usercode
            // shows up as Traderid.
            JObject json = JObject.Parse(Encoding.UTF8.GetString(sender.ToJsonBytes("sim01")));

            Assert.Equal("sim01", (string)json["Nickname"]);
            Assert.Equal(880001, (int)json["Traderid"]);
            // The decrypted text can end in NUL bytes that fill out the cipher block, so they are
            // trimmed before comparing with the six-character password.
            Assert.Equal("pw1234", INBAES.DecryptWithBase64String((string)json["Nickpwd"]).TrimEnd('\0'));
            // No fund password is set on the sender. Casting a missing JToken to string gives
            // null, so this asserts the field is present and empty.
            Assert.Equal("", (string)json["Fundpasswd"]);
            Assert.Equal("13800000000", (string)json["Phone"]);
            Assert.Equal(1, (int)json["Firmid"]);
            Assert.Equal(1, (int)json["Sys_type"]);
        }

        /// <summary>
        /// The file name below is the one IsSystemPublishHiddenToday is expected to read. The
        /// finally block deletes it so a leftover file cannot decide the next run.
        /// </summary>
        [Fact]
        public void TheAnnouncementStaysAwayOnlyOnTheDayItsBoxWasTicked()
        {
            // SysMsgWindow writes the box (IsChecked.ToString()) and the day; the login announcement reads them.
            string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, IPRConfig.IPRSAVEDATADIR, "LANRIVIK_sysmessage_True.ini");
            try
            {
                var ini = new IniFileConfig("LANRIVIK_sysmessage_True.ini");
                ini.IniWriteValue("SYS_MESSAGE", "IS_SHOW", true.ToString());
                ini.IniWriteValue("SYS_MESSAGE", "SETTING_DATE", PELVONORUtil.GetCurrentDate());
                // Case one: box ticked and today's date, so the announcement stays hidden.
                Assert.True(IPRApp.IsSystemPublishHiddenToday());

                // Case two: the box is still ticked but the date is the day before, so the
                // announcement shows again.
                ini.IniWriteValue("SYS_MESSAGE", "SETTING_DATE", DateTime.Now.AddDays(-1).ToString("yyyy-MM-dd"));
                Assert.False(IPRApp.IsSystemPublishHiddenToday());

                // Case three: today's date but the box is unticked, so the announcement shows.
                ini.IniWriteValue("SYS_MESSAGE", "IS_SHOW", false.ToString());
                ini.IniWriteValue("SYS_MESSAGE", "SETTING_DATE", PELVONORUtil.GetCurrentDate());
                Assert.False(IPRApp.IsSystemPublishHiddenToday());
            }
            finally
            {
                File.Delete(path);
            }
        }
    }
}
