/*
 * Groups text and file transformations as static helpers: Base64 encoding, MD5 and HMAC-MD5
 * digests printed as hex, DES and Triple DES through the .NET crypto providers, and a hand-built
 * AES-128 encryption reached through EncryptWithString. Overloads without an Encoding supply a
 * UTF-8 encoder and forward to the fuller overload, and overloads without a key or IV forward the
 * built-in Keys, IVs or AesKey arrays. In the AES part, ExpandKey turns the 16-byte key into 176
 * bytes of round keys, and EncryptBlock runs SubBytes, ShiftRows, MixColumns and AddRoundKey over
 * each 16-byte block, using shared static lookup tables.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using System.IO;

namespace TradeClient.Utils
{

    public static class EncryptUtils
    {

        /// <summary> 
        /// Base64加密，采用utf8编码方式加密 
        /// </summary> 
        /// <param name="str">待加密的明文</param> 
        /// <returns>加密后的字符串</returns> 
        public static string ToBase64Encrypt(string str, Encoding code)
        {
            // This only encodes, with no key: FromBase64Decrypt with the same Encoding restores
            // the text. Example: "ab" in UTF-8 gives bytes 0x61 0x62 and the result "YWI=".
            return Convert.ToBase64String(code.GetBytes(str));
        }

        public static string ToBase64Encrypt(string str)
        {
            UTF8Encoding code = new UTF8Encoding();
            return EncryptUtils.ToBase64Encrypt(str, code);
        }

        /// <summary> 
        /// Base64解密，采用utf8编码方式解密 
        /// </summary> 
        /// <param name="base64str">待解密的密文</param> 
        /// <returns>解密后的字符串</returns> 
        public static string FromBase64Decrypt(string base64str, Encoding code)
        {
            // Convert.FromBase64String throws FormatException on text that is not valid Base64;
            // nothing here catches it, unlike FromDESDecrypt, which returns null for such input.
            return code.GetString(Convert.FromBase64String(base64str));
        }

        public static string FromBase64Decrypt(string base64str)
        {
            UTF8Encoding code = new UTF8Encoding();
            return EncryptUtils.FromBase64Decrypt(base64str, code);
        }

        public static string ToMD5Encrypt32(string str, Encoding code)
        {
            MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
            byte[] org = code.GetBytes(str);

            // The MD5 digest is always 16 bytes; the loop writes each as two lowercase hex digits,
            // giving 32 characters, and PadLeft keeps a byte such as 0x0A as "0a" rather than "a".
            byte[] res = md5.ComputeHash(org);
            StringBuilder sb = new StringBuilder();

            for (int i = 0; i < res.Length; i++)
            {
                //加密结果"x"为小写十六进制,"X"为大写十六进制
                sb.Append(res[i].ToString("x").PadLeft(2, '0'));
            }
            return sb.ToString();
        }

        public static string ToMD5Encrypt32(string str)
        {
            UTF8Encoding code = new UTF8Encoding();
            return EncryptUtils.ToMD5Encrypt32(str, code);
        }

        public static string ToMD5Encrypt16(string str, Encoding code)
        {
            MD5 md5 = new MD5CryptoServiceProvider();
            byte[] org = code.GetBytes(str);
            // Keeps digest bytes 4 to 11 (offset 4, count 8) of the 16. BitConverter.ToString
            // writes them as uppercase pairs joined by dashes, such as "0A-1B", and Replace drops
            // the dashes, leaving 16 uppercase hex characters, unlike the lowercase 32-character
            // form.
            return BitConverter.ToString(md5.ComputeHash(org), 4, 8).Replace("-", "");
        }

        /// <summary>
        /// Declared with this, so it can also be called as an extension method on a string, as in
        /// text.ToMD5Encrypt16().
        /// </summary>
        public static string ToMD5Encrypt16(this string str)
        {
            UTF8Encoding code = new UTF8Encoding();
            return EncryptUtils.ToMD5Encrypt16(str, code);
        }

        public static string ToKeyMD5Encrypt32(string str, string key, Encoding code)
        {
            // The HMAC key is the key string encoded with the same Encoding as the text, so a
            // different encoding can give a different digest for non-ASCII keys.
            HMACMD5 hMac = new HMACMD5(code.GetBytes(key));
            byte[] org = code.GetBytes(str);

            byte[] res = hMac.ComputeHash(org);
            StringBuilder sb = new StringBuilder();

            // Same 32-character lowercase hex formatting as ToMD5Encrypt32, applied to the 16-byte
            // HMAC-MD5 result.
            for (int i = 0; i < res.Length; i++)
            {
                //加密结果"x"为小写十六进制,"X"为大写十六进制
                sb.Append(res[i].ToString("x").PadLeft(2, '0'));
            }
            return sb.ToString();
        }

        public static string ToKeyMD5Encrypt32(string str, string key)
        {
            UTF8Encoding code = new UTF8Encoding();
            return EncryptUtils.ToKeyMD5Encrypt32(str, key, code);
        }

        public static string ToKeyMD5Encrypt16(string str, string key, Encoding code)
        {
            HMACMD5 hMac = new HMACMD5(code.GetBytes(key));
            byte[] res = hMac.ComputeHash(code.GetBytes(str));
            // Same bytes 4 to 11 and uppercase, dash-free formatting as ToMD5Encrypt16, taken from
            // the HMAC result.
            return BitConverter.ToString(res, 4, 8).Replace("-", "");
        }

        public static string ToKeyMD5Encrypt16(string str, string key)
        {
            UTF8Encoding code = new UTF8Encoding();
            return EncryptUtils.ToKeyMD5Encrypt16(str, key, code);
        }

        /// <summary>
        /// Built-in 8-byte DES key, used by the one-argument string overloads and the two-argument
        /// file overloads.
        /// </summary>
        private static byte[] Keys = new byte[] { 0x01, 0x02, 0x03, 0x04, 0x05, 0x06, 0x07, 0x08 };
        /// <summary>
        /// Built-in 8-byte IV, used by the string overloads that take no IV and by the two-argument
        /// file overloads.
        /// </summary>
        private static byte[] IVs = new byte[] { 0x01, 0x02, 0x03, 0x04, 0x05, 0x06, 0x07, 0x08 };

        public static string ToDESEncrypt(string str, string key, string iv)
        {
            // Key and IV strings become bytes through ASCII, one byte per character; characters
            // outside ASCII become '?'.
            byte[] keyd = System.Text.Encoding.ASCII.GetBytes(key);
            byte[] ivd = System.Text.Encoding.ASCII.GetBytes(iv);

            byte[] rgbKey = new byte[8];
            byte[] rgbIV = new byte[8];

            int len = 8;

            // DES takes exactly 8 key bytes: a longer key is cut to its first 8, and a shorter one
            // is copied into the zero-filled rgbKey, so "abc" becomes a, b, c followed by five
            // zero bytes.
            if (keyd.Length < 8)
            {
                len = keyd.Length;
            }
            Array.Copy(keyd, rgbKey, len);

            if (ivd.Length < 8)
            {
                len = ivd.Length;
            }
            System.Array.Copy(ivd, rgbIV, len);

            // No Mode or Padding is set, so the provider defaults (CBC with PKCS7 padding) apply;
            // FromDESDecrypt relies on the same defaults, so the two must stay in step.
            DESCryptoServiceProvider dCSP = new DESCryptoServiceProvider();
            System.IO.MemoryStream mStream = new System.IO.MemoryStream();

            CryptoStream cStream = new CryptoStream(mStream,
               dCSP.CreateEncryptor(rgbKey, rgbIV), CryptoStreamMode.Write);

            // StreamWriter encodes the text as UTF-8 on its way into the cipher; FromDESDecrypt's
            // StreamReader decodes it back as UTF-8.
            StreamWriter sWriter = new StreamWriter(cStream);
            sWriter.Write(str);

            // The writer must be flushed before FlushFinalBlock, or text still buffered in the
            // StreamWriter would miss the final padded block.
            sWriter.Flush();
            cStream.FlushFinalBlock();

            sWriter.Flush();

            // GetBuffer returns the whole internal buffer, which can be longer than the data, so
            // only the first Length bytes are Base64-encoded.
            return Convert.ToBase64String(mStream.GetBuffer(), 0, (int)mStream.Length);
        }
        public static string FromDESDecrypt(string str, string key, string iv)
        {
            byte[] keyd = System.Text.Encoding.ASCII.GetBytes(key);
            byte[] ivd = System.Text.Encoding.ASCII.GetBytes(iv);
            byte[] rgbKey = new byte[8];
            byte[] rgbIV = new byte[8];

            int len = 8;

            if (keyd.Length < 8)
            {
                len = keyd.Length;
            }
            Array.Copy(keyd, rgbKey, len);

            if (ivd.Length < 8)
            {
                len = ivd.Length;
            }
            Array.Copy(ivd, rgbIV, len);
            byte[] inputbyteArray;

            // Text that is not Base64 yields null. A wrong key or damaged ciphertext is not caught
            // here and surfaces as an exception when the reader decrypts.
            try
            {
                //把密文还原成二进制流   
                inputbyteArray = Convert.FromBase64String(str);
            }
            catch (Exception e)
            {
                return null;
            }

            DESCryptoServiceProvider dCSP = new DESCryptoServiceProvider();

            // Decryption happens lazily: ReadToEnd pulls bytes through the CryptoStream and
            // decodes them as text in one pass.
            StreamReader sReader = new StreamReader(new CryptoStream(new MemoryStream(inputbyteArray),
                dCSP.CreateDecryptor(rgbKey, rgbIV), CryptoStreamMode.Read));

            return sReader.ReadToEnd();
        }

        public static string ToDESEncrypt(string str, string key)
        {
            // IVs is turned into an ASCII string for the string-based overload, which encodes it
            // back to the same 8 bytes, since all eight values are below 0x80.
            string ivs = System.Text.Encoding.ASCII.GetString(EncryptUtils.IVs);
            return EncryptUtils.ToDESEncrypt(str, key, ivs);
        }
        public static string FromDESDecrypt(string str, string key)
        {
            string ivs = System.Text.Encoding.ASCII.GetString(EncryptUtils.IVs);
            return EncryptUtils.FromDESDecrypt(str, key, ivs);
        }

        public static string ToDESEncrypt(string str)
        {
            // Same round trip for the built-in key, so this equals calling the three-argument
            // overload with both built-in arrays as strings.
            string keys = System.Text.Encoding.ASCII.GetString(EncryptUtils.Keys);
            return EncryptUtils.ToDESEncrypt(str, keys);
        }
        public static string FromDESDecrypt(string str)
        {
            string keys = System.Text.Encoding.ASCII.GetString(EncryptUtils.Keys);
            return EncryptUtils.FromDESDecrypt(str, keys);
        }


        public static void ToDESEncryptFile(string inName, string outName, byte[] key, byte[] iv)
        {
            // A missing input file is skipped silently: no output file is created and no error is
            // raised.
            if (!File.Exists(inName))
            {
                return;
            }
            byte[] rgbKey = new byte[8];
            byte[] rgbIV = new byte[8];


            int len = 8;
            if (key.Length < 8)
            {
                len = key.Length;
            }
            Array.Copy(key, rgbKey, len);
            if (iv.Length < 8)
            {
                len = iv.Length;
            }
            Array.Copy(iv, rgbIV, len);
            FileStream fileIn = new FileStream(inName, FileMode.Open, FileAccess.Read);         //以打开文件的方式创建文件流
            FileStream fileOut = new FileStream(outName, FileMode.OpenOrCreate, FileAccess.Write);    //以创建打开文件的方式创建文件写入流
            // OpenOrCreate keeps any existing content, so SetLength(0) truncates the output first;
            // without it, a shorter result would leave old bytes at the end of the file.
            fileOut.SetLength(0);

            //Create variables to help with read and write.
            byte[] bin = new byte[100];     //创建字节的新实例，并将100赋值给这个新实例  (This is intermediate storage for the encryption.)
            long rdlen = 0;               //用于读取   (This is the total number of bytes written.)
            long totlen = fileIn.Length;    //将读取的文本文件的长度  (This is the total length of the input file.)
            DES des = new DESCryptoServiceProvider();
            // The CryptoStream wraps fileOut, so encrypted bytes go straight to the file as
            // plaintext is written into it.
            CryptoStream encStream = new CryptoStream(fileOut,
                des.CreateEncryptor(rgbKey, rgbIV), CryptoStreamMode.Write);

            // Reads in 100-byte pieces until the byte count reaches the file length; a 250-byte
            // file takes reads of 100, 100 and 50.
            while (rdlen < totlen)
            {
                int len1 = fileIn.Read(bin, 0, 100);
                encStream.Write(bin, 0, len1);
                rdlen = rdlen + len1;
            }

            // Closing the CryptoStream writes the final padded block and also closes fileOut
            // beneath it, so the later fileOut.Close finds it already closed.
            encStream.Close();
            fileOut.Close();
            fileIn.Close();
        }

        /// <summary>
        /// Mirror of ToDESEncryptFile, with the same key fitting, output truncation and 100-byte
        /// loop but a decryptor instead of an encryptor, so the key and IV must match those used to
        /// encrypt.
        /// </summary>
        public static void FromDESDecryptFile(string inName, string outName, byte[] key, byte[] iv)
        {
            if (!File.Exists(inName))
            {
                return;
            }

            //declare local variables
            byte[] rgbKey = new byte[8];
            byte[] rgbIV = new byte[8];

            int len = 8;
            if (key.Length < 8)
            {
                len = key.Length;
            }
            Array.Copy(key, rgbKey, len);
            if (iv.Length < 8)
            {
                len = iv.Length;
            }
            Array.Copy(iv, rgbIV, len);
            FileStream fileIn = new FileStream(inName, FileMode.Open, FileAccess.Read);
            FileStream fileOut = new FileStream(outName, FileMode.OpenOrCreate, FileAccess.Write);
            fileOut.SetLength(0);

            //Create variables to help with read and write.
            byte[] bin = new byte[100]; //This is intermediate storage for the decryption.
            long rdlen = 0;              //This is the total number of bytes written.
            long totlen = fileIn.Length;    //This is the total length of the input file.

            DES des = new DESCryptoServiceProvider();
            CryptoStream encStream = new CryptoStream(fileOut,
                des.CreateDecryptor(rgbKey, rgbIV), CryptoStreamMode.Write);

            //Read from the input file, then decrypt and write to the output file.
            while (rdlen < totlen)
            {
                int len1 = fileIn.Read(bin, 0, 100);
                encStream.Write(bin, 0, len1);
                rdlen = rdlen + len1;
            }

            // Closing the CryptoStream processes the last block and its padding; a wrong key or
            // damaged file can fail here with an exception.
            encStream.Close();
            fileOut.Close();
            fileIn.Close();
        }

        public static void ToDESEncryptFile(string inName, string outName)
        {
            // Passes the built-in Keys and IVs directly as bytes, with no string round trip.
            EncryptUtils.ToDESEncryptFile(inName, outName, EncryptUtils.Keys, EncryptUtils.IVs);
        }
        public static void FromDESDecryptFile(string inName, string outName)
        {
            EncryptUtils.FromDESDecryptFile(inName, outName, EncryptUtils.Keys, EncryptUtils.IVs);
        }

        //要求一，密匙必须是24位的

        //要求二，初始向量必须是8位的。

        //可将任意长度的字符串加密
        public static string ToTripleDESEncrypt(string str, byte[] key, byte[] iv)
        {
            TripleDESCryptoServiceProvider DES = new TripleDESCryptoServiceProvider();
            // TripleDES accepts a 16- or 24-byte key and an 8-byte IV; the Key and IV setters
            // throw on other sizes, before any try block.
            DES.Key = key;  //密匙
            DES.IV = iv;//初始化向量
            DES.Mode = CipherMode.CBC;
            DES.Padding = PaddingMode.PKCS7;
            byte[] data = Encoding.UTF8.GetBytes(str);
            // TransformFinalBlock encrypts the whole UTF-8 input in one call with PKCS7 padding,
            // so the output is a multiple of 8 bytes: 10 bytes of text become 16 bytes, shown as
            // 24 Base64 characters.
            return Convert.ToBase64String(DES.CreateEncryptor().TransformFinalBlock(data, 0, data.Length));
        }

        //可将任意长度（用上面方法加密的）的字符串解密
        public static string FromTripleDESDecrypt(string str, byte[] key, byte[] iv)
        {
            TripleDESCryptoServiceProvider DES = new TripleDESCryptoServiceProvider();
            DES.Key = key;
            DES.IV = iv;
            DES.Mode = CipherMode.CBC;
            DES.Padding = PaddingMode.PKCS7;
            string decrypt = "";
            // Bad Base64, a wrong key or bad padding inside the try all give an empty string,
            // which callers cannot tell apart from an encrypted empty string; wrong key or IV
            // sizes still throw from the setters above.
            try
            {
                byte[] buffer = Convert.FromBase64String(str);
                decrypt = UTF8Encoding.UTF8.GetString(DES.CreateDecryptor()
                   .TransformFinalBlock(buffer, 0, buffer.Length));
                return decrypt;
            }
            catch
            {
                return decrypt;
            }

        }

        //可将任意长度的Byte字符串加密
        public static byte[] ToTripleDESEncrypt(byte[] plainTextArray, byte[] Key, byte[] IV)
        {
            MemoryStream ms = new MemoryStream();
            TripleDESCryptoServiceProvider objDes3 = new TripleDESCryptoServiceProvider();
            // Uses the provider's default mode and padding (CBC, PKCS7), the same as the explicit
            // settings of the string overloads, so either pair can read the other's output given
            // the same key and IV.
            CryptoStream objCryptoStream = new CryptoStream(ms, objDes3.CreateEncryptor(Key, IV), CryptoStreamMode.Write);

            objCryptoStream.Write(plainTextArray, 0, plainTextArray.Length);
            // FlushFinalBlock writes the padded last block, so ToArray, taken before Close, holds
            // a multiple of 8 bytes.
            objCryptoStream.FlushFinalBlock();

            byte[] cryptoByte = ms.ToArray();
            objCryptoStream.Close();
            ms.Close();
            return cryptoByte;
        }
        //可将任意长度的Byte字符串解密
        public static byte[] FromTripleDESDecrypt(byte[] encryptedDataArray, byte[] key, byte[] IV)
        {
            MemoryStream ms = new MemoryStream(encryptedDataArray);
            TripleDESCryptoServiceProvider objDes3 = new TripleDESCryptoServiceProvider();
            CryptoStream objCryptoStream = new CryptoStream(ms, objDes3.CreateDecryptor(key, IV), CryptoStreamMode.Read);

            // Plaintext with padding removed is never longer than the ciphertext, so a buffer of
            // the ciphertext length is enough; the loop reads until the stream ends and
            // Array.Resize trims it, so 16 encrypted bytes holding 11 plaintext bytes end with
            // length 11.
            byte[] decryptedData = new byte[encryptedDataArray.Length];
            int length = 0;
            int read;
            while ((read = objCryptoStream.Read(decryptedData, length, decryptedData.Length - length)) > 0)
            {
                length += read;
            }
            Array.Resize(ref decryptedData, length);

            return decryptedData;
        }


        /// <summary> 
        /// 扩展密钥，生成176字节的轮密钥 
        /// </summary> 
        /// <param name="key"></param> 
        /// <returns></returns> 
        private static byte[] ExpandKey(object key)
        {
            System.Collections.Generic.List<byte> list = new System.Collections.Generic.List<byte>();
            // The key object must be a byte[], or the cast throws; its 16 bytes open the list and
            // serve as round key 0.
            list.AddRange((byte[])key);
            int round = 1;
            byte[] bytes = new byte[4];
            // Each pass appends four 4-byte words, 16 bytes in all, so a 16-byte key reaches 176
            // bytes, eleven round keys, after ten passes with round running from 1 to 10.
            while (list.Count < 176)
            {
                // The first word of a pass takes the last word, rotates and substitutes it with
                // Rcon[round] mixed in, then XORs it with the word 16 bytes back.
                list.CopyTo(list.Count - 4, bytes, 0, 4);
                RotSubWord(bytes, round);
                round++;
                XorWord(bytes, list, list.Count - 16);
                list.AddRange(bytes);
                // The other three words are the previous word XOR the word 16 bytes back, with no
                // rotation or substitution.
                for (int i = 0; i < 3; i++)
                {
                    list.CopyTo(list.Count - 4, bytes, 0, 4);
                    XorWord(bytes, list, list.Count - 16);
                    list.AddRange(bytes);
                }
            }
            return list.ToArray();
        }

        /// <summary> 
        /// 将字节数组转换为16进制数字组成的字符串 
        /// </summary> 
        /// <param name="bytes"></param> 
        /// <returns></returns> 
        public static string byteToHexStr(byte[] bytes)
        {
            // Two uppercase hex digits per byte, so {0x0A, 0xFF} gives "0AFF"; null gives an empty
            // string.
            string returnStr = "";
            if (bytes != null)
            {
                for (int i = 0; i < bytes.Length; i++)
                {
                    returnStr += bytes[i].ToString("X2");
                }
            }
            return returnStr;
        }

        private static byte[] HexStrToBytes(string hexStr)
        {
            // Spaces are removed first, so "0A FF" parses like "0AFF"; each pair of hex digits
            // then becomes one byte.
            hexStr = hexStr.Replace(" ", "");
            if ((hexStr.Length % 2) != 0)
            {
                hexStr += " ";
            }
            byte[] buffer = new byte[hexStr.Length / 2];
            for (int i = 0; i < buffer.Length; i++)
            {
                buffer[i] = Convert.ToByte(hexStr.Substring(i * 2, 2), 16);
            }
            return buffer;
        }

        private static void SubBytes(byte[] state)
        {
            // Replaces each byte in place by the SBox entry at that byte's value; it works on any
            // length, which lets RotSubWord apply it to a 4-byte word.
            for (int i = 0; i < state.Length; i++)
            {
                state[i] = SBox[state[i]];
            }
        }

        private static void RotSubWord(byte[] word, int round)
        {
            // Rotates the word left by one byte, so {a, b, c, d} becomes {b, c, d, a}, before
            // substitution; Rcon[round] then changes only the first byte.
            byte first = word[0];
            word[0] = word[1];
            word[1] = word[2];
            word[2] = word[3];
            word[3] = first;
            SubBytes(word);
            word[0] = (byte)(word[0] ^ Rcon[round]);
        }

        private static void XorWord(byte[] word, System.Collections.Generic.List<byte> expandedKey, int offset)
        {
            // XORs the word in place with the 4 expanded-key bytes starting at offset; ExpandKey
            // passes the position 16 bytes before the current end.
            for (int i = 0; i < word.Length; i++)
            {
                word[i] = (byte)(word[i] ^ expandedKey[offset + i]);
            }
        }

        private static void AddRoundKey(byte[] state, byte[] roundKeys, int round)
        {
            // Round r uses key bytes r*16 to r*16+15, so rounds 0 to 10 need the whole 176-byte
            // schedule.
            for (int i = 0; i < 0x10; i++)
            {
                state[i] = (byte)(state[i] ^ roundKeys[i + (round * 0x10)]);
            }
        }

        private static void ShiftRows(byte[] state)
        {
            // The copy is needed because each output byte reads from the state as it was before
            // any byte moved.
            byte[] buffer = new byte[16];
            Array.Copy(state, buffer, 16);
            for (int i = 0; i < 0x10; i++)
            {
                state[i] = buffer[ShiftRowsMap[i]];
            }
        }

        private static void MixColumn(byte[] state, int offset)
        {
            // All four bytes are read before any is written, since each output depends on the
            // whole column: each new byte is 2 times its own byte XOR 3 times the next one XOR the
            // other two, using the Mul2 and Mul3 tables.
            byte s0 = state[offset];
            byte s1 = state[offset + 1];
            byte s2 = state[offset + 2];
            byte s3 = state[offset + 3];
            state[offset] = (byte)(((Mul2[s0] ^ Mul3[s1]) ^ s2) ^ s3);
            state[offset + 1] = (byte)(((Mul2[s1] ^ Mul3[s2]) ^ s3) ^ s0);
            state[offset + 2] = (byte)(((Mul2[s2] ^ Mul3[s3]) ^ s0) ^ s1);
            state[offset + 3] = (byte)(((Mul2[s3] ^ Mul3[s0]) ^ s1) ^ s2);
        }

        private static void MixColumns(byte[] state)
        {
            // The 16-byte state is treated as four columns of four consecutive bytes, at offsets
            // 0, 4, 8 and 12.
            MixColumn(state, 0);
            MixColumn(state, 4);
            MixColumn(state, 8);
            MixColumn(state, 12);
        }

        private static byte[] EncryptBlock(string plainText, object key)
        {
            // The hex round trip gives back the same bytes as Encoding.Default.GetBytes, so the
            // result depends on the system's default encoding for non-ASCII text.
            byte[] ss = HexStrToBytes(byteToHexStr(Encoding.Default.GetBytes(plainText)));
            // The text is zero-padded to whole 16-byte blocks, at least one, each encrypted on its
            // own (ECB).
            byte[] block = new byte[Math.Max(16, (ss.Length + 15) / 16 * 16)];
            // Example: 5 text bytes give a 16-byte block with 11 trailing zeros, 16 bytes stay 16,
            // and 17 bytes become 32.
            Array.ConstrainedCopy(ss, 0, block, 0, ss.Length);
            // The key schedule is computed once and reused for every block.
            byte[] roundKeys = ExpandKey(key);

            for (int offset = 0; offset < block.Length; offset += 16)
            {
                byte[] state = new byte[16];
                Array.Copy(block, offset, state, 0, 16);
                // Round key 0 is XORed in first; nine full rounds follow with round keys 1 to 9,
                // and a final round without MixColumns uses round key 10.
                AddRoundKey(state, roundKeys, 0);
                for (int i = 0; i < 9; i++)
                {
                    SubBytes(state);
                    ShiftRows(state);
                    MixColumns(state);
                    AddRoundKey(state, roundKeys, i + 1);
                }
                SubBytes(state);
                ShiftRows(state);
                AddRoundKey(state, roundKeys, 10);
                // Each encrypted state overwrites its own block, so block serves as both input and
                // output; the returned length is a multiple of 16 and does not record the text
                // length.
                Array.Copy(state, 0, block, offset, 16);
            }
            return block;
        }

        public static byte[] EncryptWithString(string plainTxt)
        {
            // Null or empty text returns null rather than an all-zero block.
            if (plainTxt == null || plainTxt == "")
            {
                return null;
            }
            return EncryptBlock(plainTxt, AesKey);
        }

        /// <summary>
        /// The AES-128 key of EncryptWithString, which PELVONORCipher.INBAES shares.
        /// </summary>
        internal static readonly byte[] AesKey = new byte[] { 0x00, 0x01, 0x02, 0x03, 0x04, 0x05, 0x06, 0x07, 0x08, 0x09, 0x0A, 0x0B, 0x0C, 0x0D, 0x0E, 0x0F };

        /// <summary>
        /// Products in GF(2^8) under the AES polynomial x^8 + x^4 + x^3 + x + 1: table[i] = i * factor, factor 2 or 3.
        /// </summary>
        private static byte[] MulTable(int factor)
        {
            byte[] table = new byte[256];
            for (int i = 0; i < 256; i++)
            {
                // Doubling shifts left and, when the top bit was set, XORs 0x11B so the value fits
                // in a byte: 0x80 gives 0x100 XOR 0x11B = 0x1B.
                int twice = (i << 1) ^ ((i & 0x80) != 0 ? 0x11B : 0);
                // Any factor other than 2 yields twice XOR i, that is, times 3: 3 times 0x80 is
                // 0x1B XOR 0x80 = 0x9B.
                table[i] = (byte)(factor == 2 ? twice : twice ^ i);
            }
            return table;
        }

        #region 成员变量
        /// <summary>
        /// Round constants indexed by round; ExpandKey passes rounds 1 to 10, one per expansion
        /// pass.
        /// </summary>
        private static byte[] Rcon = { 0x00, 0x01, 0x02, 0x04, 0x08, 0x10, 0x20, 0x40, 0x80, 0x1B, 0x36 };
        /// <summary>
        /// 256 entries indexed by byte value, read by SubBytes for both the cipher state and the
        /// key schedule.
        /// </summary>
        private static byte[] SBox = {
            0x63, 0x7C, 0x77, 0x7B, 0xF2, 0x6B, 0x6F, 0xC5, 0x30, 0x01, 0x67, 0x2B, 0xFE, 0xD7, 0xAB, 0x76,
            0xCA, 0x82, 0xC9, 0x7D, 0xFA, 0x59, 0x47, 0xF0, 0xAD, 0xD4, 0xA2, 0xAF, 0x9C, 0xA4, 0x72, 0xC0,
            0xB7, 0xFD, 0x93, 0x26, 0x36, 0x3F, 0xF7, 0xCC, 0x34, 0xA5, 0xE5, 0xF1, 0x71, 0xD8, 0x31, 0x15,
            0x04, 0xC7, 0x23, 0xC3, 0x18, 0x96, 0x05, 0x9A, 0x07, 0x12, 0x80, 0xE2, 0xEB, 0x27, 0xB2, 0x75,
            0x09, 0x83, 0x2C, 0x1A, 0x1B, 0x6E, 0x5A, 0xA0, 0x52, 0x3B, 0xD6, 0xB3, 0x29, 0xE3, 0x2F, 0x84,
            0x53, 0xD1, 0x00, 0xED, 0x20, 0xFC, 0xB1, 0x5B, 0x6A, 0xCB, 0xBE, 0x39, 0x4A, 0x4C, 0x58, 0xCF,
            0xD0, 0xEF, 0xAA, 0xFB, 0x43, 0x4D, 0x33, 0x85, 0x45, 0xF9, 0x02, 0x7F, 0x50, 0x3C, 0x9F, 0xA8,
            0x51, 0xA3, 0x40, 0x8F, 0x92, 0x9D, 0x38, 0xF5, 0xBC, 0xB6, 0xDA, 0x21, 0x10, 0xFF, 0xF3, 0xD2,
            0xCD, 0x0C, 0x13, 0xEC, 0x5F, 0x97, 0x44, 0x17, 0xC4, 0xA7, 0x7E, 0x3D, 0x64, 0x5D, 0x19, 0x73,
            0x60, 0x81, 0x4F, 0xDC, 0x22, 0x2A, 0x90, 0x88, 0x46, 0xEE, 0xB8, 0x14, 0xDE, 0x5E, 0x0B, 0xDB,
            0xE0, 0x32, 0x3A, 0x0A, 0x49, 0x06, 0x24, 0x5C, 0xC2, 0xD3, 0xAC, 0x62, 0x91, 0x95, 0xE4, 0x79,
            0xE7, 0xC8, 0x37, 0x6D, 0x8D, 0xD5, 0x4E, 0xA9, 0x6C, 0x56, 0xF4, 0xEA, 0x65, 0x7A, 0xAE, 0x08,
            0xBA, 0x78, 0x25, 0x2E, 0x1C, 0xA6, 0xB4, 0xC6, 0xE8, 0xDD, 0x74, 0x1F, 0x4B, 0xBD, 0x8B, 0x8A,
            0x70, 0x3E, 0xB5, 0x66, 0x48, 0x03, 0xF6, 0x0E, 0x61, 0x35, 0x57, 0xB9, 0x86, 0xC1, 0x1D, 0x9E,
            0xE1, 0xF8, 0x98, 0x11, 0x69, 0xD9, 0x8E, 0x94, 0x9B, 0x1E, 0x87, 0xE9, 0xCE, 0x55, 0x28, 0xDF,
            0x8C, 0xA1, 0x89, 0x0D, 0xBF, 0xE6, 0x42, 0x68, 0x41, 0x99, 0x2D, 0x0F, 0xB0, 0x54, 0xBB, 0x16 };
        private static byte[] SpareTable;
        /// <summary>
        /// Built by static field initializers when the class is first used, before any encryption
        /// call reads them.
        /// </summary>
        private static byte[] Mul2 = MulTable(2);
        private static byte[] Mul3 = MulTable(3);
        /// <summary>
        /// Index table for ShiftRows: output position i takes input byte ShiftRowsMap[i], so
        /// position 1 takes byte 5 and position 5 takes byte 9.
        /// </summary>
        private static byte[] ShiftRowsMap = { 0, 5, 10, 15, 4, 9, 14, 3, 8, 13, 2, 7, 12, 1, 6, 11 };
        #endregion
    }
}
