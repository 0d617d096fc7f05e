/*
 * Validates a registration form held in the inherited Reg_* fields and turns it into JSON bytes.
 * Each Is…Verified check returns a bool and, on failure, stores a Chinese message in
 * VerifyErrorInfo. RegisterRealSender.IsRealVerified chains the checks with &&, so the first
 * failure stops evaluation and its message is the one left behind; after a failure both password
 * fields are cleared. ToJsonBytes builds a JSONObject with encrypted passwords, serializes it
 * through IPRUtil.SerializeObject and returns UTF-8 bytes.
 */
using TradeClient.Utils;

using System;
using System.Text;
using TradeClient.NetWork.IPRCommunication;

namespace TradeClient.Model
{
    internal class RegisterRealSender : RegisterSender
    {
        internal bool IsRealVerified()
        {
            // Resets the message so that text from an earlier run does not remain when this run
            // passes.
            VerifyErrorInfo = null;

            // The checks run in this order: account, password, proof document, ID photo, email,
            // real name, phone, verify code. Short-circuiting means only the first failing check's
            // message is recorded.
            if (IsUserNameVerified() && IsPasswordVerified()  && IsCertInfoVerified() && IsCertPhotoVerified() && IsEmailVerified() && IsTrueNameVerified() && IsPhoneVerified() && IsVerifyCodeVerified())
            {
                VerifyErrorInfo = null;
                return true;
            }
            else
            {
                // Both password fields become null, so a later run fails at IsPasswordVerified
                // with the empty-password message until they are set again.
                ClearPassword();

                return false;
            }
        }
    }

    internal partial class RegisterSender : RegReal
    {
        public RegisterSender()
        {
            this.VerifyErrorInfo = null;
        }

        public bool IsStringValueNull(string s)
        {
            // A string of only whitespace counts as empty, as well as null and "".
            if (string.IsNullOrWhiteSpace(s))
                return true;
            return false;
        }

        public string VerifyErrorInfo
        {
            get;
            set;
        }

        public void SetVerifyErrorMessage(string msg)
        {
            this.VerifyErrorInfo = msg;
        }

        public bool IsUserNameVerified()
        {
            // The account is numeric: a negative value counts as empty, and 0 or above passes.
            if (this.Reg_usercode < 0)
            {//用户名为空时，不用验证。
                SetVerifyErrorMessage("交易账号不能为空");
                return false;
            }

            if (this.Reg_usercode >= 0)
            {
                return true;
            }

            SetVerifyErrorMessage("交易账号不能为空");
            return false;
        }

        public bool IsPasswordVerified()
        {
            // Null in either field fails. An empty string is not null, so it fails the length
            // check below instead.
            if (this.Reg_passwd == null || Reg_confirm_passwd == null)
            {//密码为空时，不用验证。
                SetVerifyErrorMessage("密码不能为空");
                return false;
            }

            // Only Reg_passwd is length-checked, so at least 6 characters are needed; "abc12"
            // fails.
            if (Reg_passwd.Length < 6)
            {//密码长度少于6位
                SetVerifyErrorMessage("密码太短");
                return false;
            }


            // The comparison is ordinal and case-sensitive, so "Abc123" and "abc123" do not match.
            if (Reg_passwd.Equals(Reg_confirm_passwd))
            {//通过验证。
                return true;
            }

            SetVerifyErrorMessage("两次输入密码不相同");
            return false;
        }

        public bool IsEmailVerified()
        {
            // The empty check runs first, so a blank address never reaches the format check.
            if (IsStringValueNull(this.Reg_email))
            {//邮箱为空时，不用验证。
                SetVerifyErrorMessage("邮箱地址不能为空");
                return false;
            }

            if (!PELVONOR.Utils.PELVONORUtil.IsEmailFormat(this.Reg_email))
            {//邮箱格式不正确
                SetVerifyErrorMessage("邮箱地址格式不正确");
                return false;
            }

            if (!IsStringValueNull(this.Reg_email))
            {
                return true;
            }

            SetVerifyErrorMessage("邮箱地址不能为空");
            return false;
        }

        public bool IsTrueNameVerified()
        {
            if (!IsStringValueNull(this.Reg_true_name))
            { //姓名不为空和null时，需要验证。
                // A name needs at least 2 characters after the non-blank check, so a single
                // character fails.
                if (this.Reg_true_name.Length < 2)
                { //姓名长度过小
                    SetVerifyErrorMessage("真实客户名称长度过短");
                    return false;
                }
                else
                {
                    return true;
                }
            }

            SetVerifyErrorMessage("真实客户名称不能为空");

            return false;
        }

        public bool IsPhoneVerified()
        {
            // The format check runs before the empty check, so for a blank phone the message
            // depends on what CheckPhoneNo returns for it.
            if (!PELVONOR.Utils.PELVONORUtil.CheckPhoneNo(this.Reg_phone))
            {//电话号码格式不正确
                SetVerifyErrorMessage("电话号码应该为数字");
                return false;
            }

            if (IsStringValueNull(this.Reg_phone))
            {
                SetVerifyErrorMessage("电话号码不能为空");
                return false;
            }

            // A phone number that passes the format check must also be at least 6 characters long.
            if (this.Reg_phone.Length < 6)
            {
                SetVerifyErrorMessage("电话号码过短");
                return false;
            }

            return true; ;
        }

        public bool IsVerifyCodeVerified()
        {
            if (!IsStringValueNull(this.Reg_verify_code))
            { //验证码不为空时，需要验证。
                // The code must have at least 4 characters; any longer code also passes.
                if (this.Reg_verify_code.Length >= 4)
                {
                    return true;
                }
                else
                {
                    SetVerifyErrorMessage("验证码长度不足");
                }
            }
            else
            {
                SetVerifyErrorMessage("验证码不能为空");
            }

            return false;
        }

        public bool IsCertInfoVerified()
        {
            // Only checks that a path string is present. The file itself is not examined.
            if (IsStringValueNull(Reg_cert_Info_path))
            {
                SetVerifyErrorMessage("请上传您的证明材料");
                return false;
            }
            return true;
        }

        public bool IsCertPhotoVerified()
        {
            if (IsStringValueNull(Reg_cert_photo_path))
            {
                SetVerifyErrorMessage("请上传您的有效证件照");
                return false;
            }
            return true;
        }

        internal void ClearPassword()
        {
            Reg_passwd = null;
            Reg_confirm_passwd = null;
        }

        public string Description()
        {
            return "用户名：" + this.Reg_usercode + " E-Mail:" + this.Reg_email + " 地址：" + this.Reg_address + " 手机号：" + this.Reg_phone;
        }

        public string getBankName(int index)
        {
            // Indexes 0–5 map to the six names, and any other index throws
            // IndexOutOfRangeException.
            string[] banks = new string[] { "招商银行", "交通银行", "建设银行", "中国银行", "工商银行", "农业银行" };

            return banks[index];
        }

        public string Reg_BankAccountName { set; get; }

        public int Reg_BankAccountType { set; get; }

        public byte[] ToJsonBytes(string nickname = null)
        {
            JSONObject json = new JSONObject();
            // Without a nickname, the numeric account is written as its text form; for example,
            // 1001 becomes "1001".
            if (nickname == null)
            {
                json["Nickname"] = string.Format("{0}", this.Reg_usercode);
            }
            else
            {
                json["Nickname"] = nickname;
            }

            json["Traderid"] = this.Reg_usercode;
            // Both passwords go through PELVONORCipher.INBAES to Base64. Call this before a failed
            // IsRealVerified sets Reg_passwd to null.
            json["Nickpwd"] = PELVONORCipher.INBAES.EncryptToBase64String(this.Reg_passwd);
            json["Fundpasswd"] = PELVONORCipher.INBAES.EncryptToBase64String(this.FunReg_passwd);
            json["Reg_verify_code"] = this.Reg_verify_code;
            json["Email"] = this.Reg_email;
            json["Username"] = this.Reg_true_name;
            json["Phone"] = this.Reg_phone;
            json["Reg_cert_Info_path"] = this.Reg_cert_Info_path;
            json["Reg_cert_photo_path"] = this.Reg_cert_photo_path;
            json["Address"] = this.Reg_address;
            json["Qq"] = this.Reg_qq;
            json["Msn"] = this.Reg_msn;
            json["Gender"] = this.Reg_gender;
            json["Ib_no"] = this.Reg_broker;
            json["Id_type"] = this.Reg_id_type;
            json["Id_no"] = this.Reg_id_no;
            json["Bank_name"] = this.Reg_bank;
            json["Bank_no"] = this.Reg_account;
            json["Account_name"] = this.Reg_BankAccountName;
            json["Account_type"] = this.Reg_BankAccountType;
            json["Bank_address"] = this.Reg_open;
            json["Postcode"] = this.Reg_postCode;
            json["Firmid"] = this.Reg_firmId;
            json["Sys_type"] = this.Sys_type;

            // The object is serialized to a string first and then encoded as UTF-8 for sending.
            var strjson = IPRUtil.SerializeObject(json);
            return System.Text.Encoding.UTF8.GetBytes(strjson);
        }
    }
}
