/*
 * Converts between GDI+ Bitmap, WPF BitmapImage and raw bytes, and draws simple verification-code
 * images. A Bitmap becomes bytes in BMP format, a BitmapImage gives up the bytes of its
 * StreamSource, and the cross conversions chain these, so BitmapToBitmapImage goes from Bitmap to
 * BMP bytes to BitmapImage. RandomValidateCode produces a four-digit code text, and
 * CreateValidateImage renders a code string into a BitmapImage using the same byte path.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Resources;
using System.Security.Cryptography;
using System.Windows.Media.Imaging;

namespace TradeClient.Utils
{
    class ImageUtils
    {
        ///   <summary> 
        /// Bitmap转换成byte[] 
        ///   </summary> 
        ///   <param name="bmp"></param> 
        ///   <returns></returns> 
        public static byte[] BitmapToBytes(Bitmap bmp)
        {
            MemoryStream ms = new MemoryStream();
            bmp.Save(ms, System.Drawing.Imaging.ImageFormat.Bmp);
            // MemoryStream.ToArray still works after Close, so the BMP bytes are returned intact.
            ms.Close();
            return ms.ToArray();
        }

        ///   <summary> 
        /// byte[]转换成Bitmap 
        ///   </summary> 
        ///   <param name="bytes"></param> 
        ///   <returns></returns> 
        public static Bitmap BytesToBitmap(byte[] bytes)
        {
            // GDI+ reads the stream for as long as the bitmap lives, so it stays open.
            MemoryStream ms = new MemoryStream(bytes);
            Bitmap bmp = new Bitmap(ms);
            return bmp;
        }

        /// <summary> 
        /// BitmapImage转换成byte[] 
        /// </summary> 
        /// <param name="bmp"></param> 
        /// <returns></returns> 
        public static byte[] BitmapImageToBytes(BitmapImage bmp)
        {
            byte[] buff = null;
            Stream stream = bmp.StreamSource;
            // StreamSource must be set, as it is by BytesToBitmapImage, or this line throws;
            // Position is reset because the stream may already have been read to its end while
            // decoding.
            stream.Position = 0;
            // Disposing the reader also closes StreamSource, so a given image's bytes can be read
            // this way only once.
            using (BinaryReader br = new BinaryReader(stream))
            {
                buff = br.ReadBytes((int)stream.Length);
            }
            return buff;
        }

        /// <summary>
        /// byte[]转换成BitmapImage
        /// </summary>
        /// <param name="bytes"></param>
        /// <returns></returns>
        public static BitmapImage BytesToBitmapImage(byte[] bytes)
        {
            BitmapImage image = new BitmapImage();
            try
            {
                image.BeginInit();
                // The stream stays attached as StreamSource, which is what lets BitmapImageToBytes
                // read the bytes back later.
                MemoryStream ms = new MemoryStream(bytes);
                image.StreamSource = ms;
                image.EndInit();
            }
            catch (System.Exception ex)
            {
                CCLog.Error("获取位图失败：" + ex.Message);
                return null;
            }

            return image;
        }

        /// <summary>
        /// Bitmap转换成BitmapImage
        /// </summary>
        /// <param name="bitmap"></param>
        /// <returns></returns>
        public static BitmapImage BitmapToBitmapImage(Bitmap bitmap)
        {
            // Round trip through BMP-encoded bytes; a decoding failure yields null from
            // BytesToBitmapImage.
            return BytesToBitmapImage(BitmapToBytes(bitmap));
        }

        /// <summary>
        /// BitmapImage转换成Bitmap
        /// </summary>
        /// <param name="bitmapImage"></param>
        /// <returns></returns>
        public static Bitmap BitmapImageToBitmap(BitmapImage bitmapImage)
        {
            // The returned Bitmap keeps reading from a new MemoryStream over the extracted bytes.
            return BytesToBitmap(BitmapImageToBytes(bitmapImage));
        }

        #region 生成验证码图片

        public static string RandomValidateCode()
        {
            //字符组
            char[] characters = ("023456789").ToCharArray();
            string code = string.Empty;
            byte[] randomBytes = new byte[4];
            using (RNGCryptoServiceProvider rng = new RNGCryptoServiceProvider())
            {
                //生成四位随机数
                for (int i = 0; i < 4; i++)
                {
                    rng.GetBytes(randomBytes);
                    // The random 32-bit value modulo 9 picks one of the nine characters in the
                    // set.
                    char c = characters[(int)(BitConverter.ToUInt32(randomBytes, 0) % (uint)characters.Length)];
                    // A character already in the code is rejected and the same position is drawn
                    // again, so the result always holds 4 distinct characters: draws of 5, 5, 3,
                    // 8, 0 give "5380".
                    if (code.IndexOf(c) > -1)
                    {
                        i--;
                    }
                    else
                    {
                        code += c.ToString();
                    }
                }
            }
            return code;
        }

        public static BitmapImage CreateValidateImage(string checkCode)
        {
            //随机字符大小
            int newHeight = 20;
            // The width is 20 pixels per character and the height is 30, so a 4-character code
            // gives an 80 by 30 image.
            Bitmap valiCodeBp = new Bitmap(checkCode.Length * newHeight, 30);//新建一个图片
            Graphics g = Graphics.FromImage(valiCodeBp);//画布

            g.Clear(Color.White);
            Color[] colorSource =
            {
            Color.Black,
            Color.Red,
            Color.DarkBlue,
            Color.Green,
            Color.Chocolate,
            Color.Brown,
            Color.DarkCyan,
            Color.Purple,
            };//颜色数组
            Random rand = new Random();
            for (int i = 0; i < checkCode.Length; i++)
            {
                // Each character gets a random color index and is drawn at x = i * 20, one
                // character per 20-pixel column.
                int colorIndex = rand.Next(7);
                Font font = new System.Drawing.Font("Microsoft Sans Serif", newHeight);//字体
                Brush brush = new System.Drawing.SolidBrush(colorSource[colorIndex]);//字符画笔
                g.DrawString(checkCode.Substring(i, 1), font, brush, i * newHeight, 0, StringFormat.GenericDefault);
            }
            // A one-pixel black border is drawn inside the image edges.
            g.DrawRectangle(new Pen(Color.Black, 0), 0, 0, valiCodeBp.Width - 1, valiCodeBp.Height - 1);
            
            // The BitmapImage is built from BMP bytes copied out of the bitmap, so disposing the
            // Graphics and the Bitmap afterward leaves it usable.
            BitmapImage bitmapimage = BitmapToBitmapImage(valiCodeBp);
            g.Dispose();
            valiCodeBp.Dispose();
            return bitmapimage;
        }

        #endregion
    }
}
