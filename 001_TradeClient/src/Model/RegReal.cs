namespace TradeClient.Model
{
    /// <summary>
    /// 开户信息: the fields of the register forms that RegisterSender checks and sends.
    /// </summary>
    public class RegReal
    {
        public int Reg_usercode { get; set; }            // 交易账号
        public string Reg_passwd { get; set; }           // 登录密码
        public string Reg_confirm_passwd { get; set; }   // 确认密码
        public string FunReg_passwd { get; set; }        // 资金密码
        public string Reg_true_name { get; set; }        // 真实姓名
        public string Reg_phone { get; set; }
        public string Reg_email { get; set; }
        public int Reg_firmId { get; set; }              // 会员
        public int Reg_gender { get; set; }              // 0 男, 1 女
        public int Reg_id_type { get; set; }             // 证件类型
        public string Reg_id_no { get; set; }            // 证件号码
        public string Reg_bank { get; set; }             // 银行
        public string Reg_account { get; set; }          // 银行账号
        public string Reg_open { get; set; }             // 开户行
        public string Reg_address { get; set; }
        public string Reg_qq { get; set; }
        public string Reg_msn { get; set; }
        public int Reg_broker { get; set; }              // 经纪人
        public string Reg_agent { get; set; }
        public int Sys_type { get; set; }
        public string Reg_postCode { get; set; }
        public string Reg_verify_code { get; set; }      // 验证码
        public string Reg_cert_Info_path { get; set; }   // 证明材料
        public string Reg_cert_photo_path { get; set; }  // 证件照
    }
}
