/*
 * Checks the program's ciphers and stored settings. INBAES is tested against a published AES-128
 * answer, against .NET's own AES in ECB mode without padding, and on text longer than one block.
 * Triple DES is checked to decrypt back to its input. Settings written with IniFileConfig must be
 * read back by a second instance from the program's data folder. The singleton TimeOutBgWorker
 * must still report a timeout when it is restarted right after a cancel.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using PELVONORCipher;
using TradeClient.Model;
using TradeClient.Utils;
using Xunit;

namespace TradeClient.Tests
{
    public class CipherAndSettingsTests
    {
        private static readonly byte[] StandardKey = Hex("000102030405060708090a0b0c0d0e0f");

        /// <summary>
        /// Each pair of hex digits becomes one byte. With an odd length, the last digit is dropped
        /// by the integer division.
        /// </summary>
        private static byte[] Hex(string hex)
        {
            byte[] b = new byte[hex.Length / 2];
            for (int i = 0; i < b.Length; i++) b[i] = Convert.ToByte(hex.Substring(2 * i, 2), 16);
            return b;
        }

        [Fact]
        public void TheCipherGivesTheKnownAnswerOfFips197()
        {
            // FIPS-197 appendix C.1: AES-128 under the key 00 01 .. 0f, which is the program's key.
            Assert.Equal(Hex("00112233445566778899aabbccddeeff"), INBAES.DecryptWithByteArray(Hex("69c4e0d86a7b0430d8cdb78070b4c55a")));
        }

        [Fact]
        public void TheLoginPasswordIsAes128OfItsMd5TextAndDecryptsBack()
        {
            // As TradeLogin builds m_cPassword, and ResponseDataControl.Login the HTTP password.
            string md5 = EncryptUtils.ToMD5Encrypt16("pass1234");
            // The MD5 text is 16 ASCII characters, so it fills exactly one AES block.
            byte[] block = INBAES.EncryptWithString(md5);

            byte[] expected;
            // The reference block comes from .NET's AES in ECB mode with no padding and the same
            // key, over those 16 bytes.
            using (Aes aes = Aes.Create())
            {
                aes.Mode = CipherMode.ECB;
                aes.Padding = PaddingMode.None;
                aes.Key = StandardKey;
                expected = aes.CreateEncryptor().TransformFinalBlock(Encoding.ASCII.GetBytes(md5), 0, 16);
            }
            Assert.Equal(16, md5.Length);
            Assert.Equal(expected, block);
            Assert.Equal(md5, Encoding.ASCII.GetString(INBAES.DecryptWithByteArray(block)));
            // The string extension and EncryptToBase64String must produce the Base64 form of the
            // same block.
            Assert.Equal(Convert.ToBase64String(block), INBAES.EncryptToBase64String("pass1234".ToMD5Encrypt16()));
        }

        [Fact]
        public void TheRememberedLoginIsWrittenToTheIniAndReadBack()
        {
            // As IPRLoginWindow keeps the user and the password, in the program's data folder.
            string file = "login_" + Guid.NewGuid().ToString("N") + ".ini";
            // The password is 32 characters, so it spans two AES blocks.
            string password = "a password longer than one block";
            try
            {
                var ini = new IniFileConfig(file);
                ini.IniWriteValue("USER", "NAME", "trader");
                ini.IniWriteValue("USER", "PAS", INBAES.EncryptToBase64String(password));
                // NAME is rewritten, so the read-back must return the latest value, not the first.
                ini.IniWriteValue("USER", "NAME", "trader2");

                // This is a separate instance on the same file name, so the values must come from
                // the file itself.
                var again = new IniFileConfig(file);
                Assert.Equal("trader2", again.IniReadValue("USER", "NAME"));
                Assert.Equal(password, INBAES.DecryptWithBase64String(again.IniReadValue("USER", "PAS")).Trim('\0'));
                // A missing key and a missing section both read as the empty string, not null.
                Assert.Equal("", again.IniReadValue("USER", "MISSING"));
                Assert.Equal("", again.IniReadValue("LIST", "SELECTED"));
                Assert.True(File.Exists(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, IPRConfig.IPRSAVEDATADIR, file)));
            }
            finally
            {
                File.Delete(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, IPRConfig.IPRSAVEDATADIR, file));
            }
        }

        [Fact]
        public void TheFlatCountOfASectorStopsAtZero()
        {
            // These two calls differ only in the third argument. The larger one is the case held
            // at zero.
            Assert.Equal(0, CoreWareModel.FlatCount(100, 60, 50));
            Assert.Equal(15, CoreWareModel.FlatCount(100, 60, 25));
        }

        [Fact]
        public void TextLongerThanOneBlockIsEncryptedBlockByBlock()
        {
            string text = "a password longer than one block";
            // Both encryptors must agree over both blocks of the 32-character text.
            Assert.Equal(Convert.FromBase64String(INBAES.EncryptToBase64String(text)), EncryptUtils.EncryptWithString(text));
        }

        [Fact]
        public void TripleDesBytesDecryptToThePlainBytes()
        {
            // Triple DES takes a 24-byte key and an 8-byte IV, matching its 8-byte block.
            byte[] key = Encoding.ASCII.GetBytes("0123456789abcdefghijklmn");
            byte[] iv = Encoding.ASCII.GetBytes("12345678");
            byte[] plain = Encoding.UTF8.GetBytes("quote and order data");
            Assert.Equal(plain, EncryptUtils.FromTripleDESDecrypt(EncryptUtils.ToTripleDESEncrypt(plain, key, iv), key, iv));
        }

        [Fact]
        public void TheWaitTimesOutWhenRestartedWhileTheLastCountdownStops()
        {
            // As RequestWaitLoading and HandlerResultWaitLoading: a reply cancels the countdown and the next request starts one at once.
            int timeout = IPRConfig.TIMEOUT;
            // A zero timeout makes each countdown end at once. The value is static, so the finally
            // block restores it for other tests.
            IPRConfig.TIMEOUT = 0;
            try
            {
                // GetInstance is shared, so all three starts below reuse one worker.
                TimeOutBgWorker timer = TimeOutBgWorker.GetInstance;
                ManualResetEventSlim timedOut = new ManualResetEventSlim();
                timer.StartTimoutTimer((sender, e) => { });
                // After the cancel, the next start comes at once, while the cancelled run may
                // still be stopping.
                timer.CancelTimeOutBgWorker();
                // The handler signals only on a run that was not cancelled, so a signal proves the
                // restarted run timed out.
                timer.StartTimoutTimer((sender, e) => { if (!e.Cancelled) timedOut.Set(); });
                Assert.True(timedOut.Wait(10000));

                timedOut.Reset();
                // A third start after a completed run checks that the worker can be reused.
                timer.StartTimoutTimer((sender, e) => { if (!e.Cancelled) timedOut.Set(); });
                Assert.True(timedOut.Wait(10000));
            }
            finally
            {
                IPRConfig.TIMEOUT = timeout;
            }
        }
    }
}
