// Stand-in for PCLCrypto (not served here): the MD5 hash the app core takes of file ids, computed
// by System.Security.Cryptography.MD5, which gives the same bytes.
using System.Security.Cryptography;

namespace PCLCrypto
{
    /// <summary>
    /// Entry point of the WinRT-style crypto API.
    /// </summary>
    public static class WinRTCrypto
    {
        public static IHashAlgorithmProviderFactory HashAlgorithmProvider { get; } = new HashAlgorithmProviderFactory();

        private class HashAlgorithmProviderFactory : IHashAlgorithmProviderFactory
        {
            public IHashAlgorithmProvider OpenAlgorithm(HashAlgorithm algorithm)
            {
                return new Md5Provider();
            }
        }

        private class Md5Provider : IHashAlgorithmProvider
        {
            public byte[] HashData(byte[] data)
            {
                using (var md5 = MD5.Create())
                {
                    return md5.ComputeHash(data);
                }
            }
        }
    }

    /// <summary>
    /// Opens a hash algorithm by name.
    /// </summary>
    public interface IHashAlgorithmProviderFactory
    {
        IHashAlgorithmProvider OpenAlgorithm(HashAlgorithm algorithm);
    }

    /// <summary>
    /// An opened hash algorithm.
    /// </summary>
    public interface IHashAlgorithmProvider
    {
        byte[] HashData(byte[] data);
    }

    /// <summary>
    /// The hash algorithms the app uses.
    /// </summary>
    public enum HashAlgorithm
    {
        Md5
    }
}
