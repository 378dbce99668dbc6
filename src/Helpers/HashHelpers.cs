/*
 * Computes the MD5 hash of a string's UTF-8 bytes with PCLCrypto and returns it as 32 lowercase
 * hex characters, two per byte through the "x2" format.
 */
using PCLCrypto;
using System.Text;

namespace Renrador.Mobile.Core.Helpers
{
    public static class HashHelpers
    {
        public static string GetMD5Hash(this string input)
        {
            var algorithm = WinRTCrypto.HashAlgorithmProvider.OpenAlgorithm(HashAlgorithm.Md5);

            var bytes = Encoding.UTF8.GetBytes(input);
            var hash = algorithm.HashData(bytes);

            var sb = new StringBuilder();
            for (int i = 0; i < hash.Length; i++)
                sb.Append(hash[i].ToString("x2"));

            return sb.ToString();
        }
    }
}
