/*
 * String helpers. Encrypt returns the Base64 form of the text's UTF-8 bytes, which
 * Convert.FromBase64String turns back into those bytes.
 */
using System;

namespace LionOfNemea.Core.Net
{
    using System.Security.Cryptography;
    using System.Text;

    internal class SecurityHelper
    {
        private static string PadToMultipleOf(string src, int pad)
        {
            string result = "";
            // Rounds the length up to the next multiple of pad and then appends spaces: length 5
            // with pad 4 gives 8, so three spaces are added; pad 0 throws DivideByZeroException.
            int len = (src.Length + pad - 1) / pad * pad;
            if (len != src.Length)
            {
                result = src;
                while (result.Length != len)
                {
                    result = result + ' ';
                }
            }
            else
            {
                result = src;
            }
            return result;
        }
        
        public static string Encrypt(string dataToEncrypt)
        {
            var base64encoded = Convert.ToBase64String(Encoding.UTF8.GetBytes(dataToEncrypt));
            return base64encoded;
        }
    }
}
