/*
 * Holds one system message for display and derives its title from the message type and a labelled
 * date line from its time text.
 */
using System;

namespace TradeClient.Model
{
    public class SysMessageModel
    {
        private ushort _msgType;
        public string m_Title { get; set; }

        public string m_Summary { get; set; }

        public string m_Time { get; set; }

        public ushort m_nMsgType
        {
            get { return _msgType; }
            // Types 0 and 1 overwrite m_Title, replacing any title set earlier; other types leave
            // it unchanged.
            set {
                 _msgType = value;
                if (_msgType==0)
                {
                    this.m_Title = "消息";
                }
                else if (_msgType==1)
                {
                    this.m_Title = "公告";
                }
            }
        }

        public uint m_MsgId { get; set; }

        public string M_DateText
        {
            get
            {
                // Null or empty time yields empty text.
                if (String.IsNullOrEmpty(m_Time) || m_Time.Length < 1)
                {
                    return "";
                }
                return string.Format("日期: {0}", m_Time);
            }
        }

    }

}
