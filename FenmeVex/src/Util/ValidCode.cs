/*
 * Builds a captcha. The constructor picks a random code of capital letters of the given length,
 * and CreateCheckCodeImage draws it as a PNG, with silver lines and coloured dots around slightly
 * shifted letters. One shared Random serves both the code and the noise.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Text;

namespace FenmeVex.Util
{
    /// <summary>
    /// A captcha: a random code and a picture of it that a person can read and a script cannot
    /// easily.
    /// </summary>
    public class ValidCode
    {
        public enum CodeType
        {
            Alphas
        }

        private const string Letters = "ABCDEFGHIJKLMNOPQRSTUVWXYZ";
        private static readonly Random random = new Random();

        /// <summary>
        /// type is not read: every code uses the 26 capital letters, and a length of 0 gives an
        /// empty code.
        /// </summary>
        public ValidCode(int length, CodeType type)
        {
            string chars = Letters;
            StringBuilder code = new StringBuilder();
            for (int i = 0; i < length; i++)
            {
                code.Append(chars[random.Next(chars.Length)]);
            }
            CheckCode = code.ToString();
        }

        public string CheckCode { get; }

        /// <summary>The code drawn on a noisy background, as a PNG stream at position 0.</summary>
        public MemoryStream CreateCheckCodeImage()
        {
            // Each letter gets a 20-pixel cell, plus 10 pixels of margin: 4 letters give 90
            // pixels.
            int width = CheckCode.Length * 20 + 10;
            const int height = 32;
            using (Bitmap image = new Bitmap(width, height))
            using (Graphics g = Graphics.FromImage(image))
            using (Font font = new Font(FontFamily.GenericSansSerif, 16, FontStyle.Bold | FontStyle.Italic))
            {
                g.Clear(Color.White);
                for (int i = 0; i < 12; i++)
                {
                    g.DrawLine(Pens.Silver, random.Next(width), random.Next(height), random.Next(width), random.Next(height));
                }
                for (int i = 0; i < CheckCode.Length; i++)
                {
                    // Letter i starts at x = 5 + 20·i, with a random drop of 0 to 5 pixels.
                    g.DrawString(CheckCode[i].ToString(), font, Brushes.DarkBlue, 5 + i * 20, random.Next(0, 6));
                }
                for (int i = 0; i < 80; i++)
                {
                    image.SetPixel(random.Next(width), random.Next(height), Color.FromArgb(random.Next(256), random.Next(256), random.Next(256)));
                }
                MemoryStream stream = new MemoryStream();
                image.Save(stream, ImageFormat.Png);
                // The caller owns the stream; it is rewound so reading starts at the PNG's first
                // byte.
                stream.Position = 0;
                return stream;
            }
        }
    }
}
