/*
 * Derives an auth key as the hex SHA-1 of "token_key:session_key" in UTF-8, always 40 characters.
 */
using System.Security.Cryptography;
using System.Text;

namespace Caltenex.WebNetwork
{
    internal static class Utility
    {
        public static string GetAuthKey(string session_key, string token_key)
        {
            var result = string.Empty;

            var sha1 = new SHA1CryptoServiceProvider();
            var bytes = Encoding.UTF8.GetBytes(token_key + ":" + session_key);
            var computeData = sha1.ComputeHash(bytes);
            foreach (var ele in computeData)
            {
                // x2 writes each byte as two lowercase hex digits, e.g. 10 becomes "0a".
                result += string.Format("{0,0:x2}", ele);
            }

            return result;
        }
    }
}
