using System;
using System.IO;

namespace Renrador.Mobile.Core.Helpers
{
    public static class StreamHelper
    {
        public static byte[] ToByteArray(this Stream stream)
        {
            if (stream == null)
            {
                return null;
            }

            int length = stream.Length > int.MaxValue ? int.MaxValue : Convert.ToInt32(stream.Length);
            byte[] bytes = new byte[length];

            stream.Read(bytes, 0, length);

            return bytes;
        }
    }
}
