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

            // A read may return fewer bytes than asked for, so reading goes on until the array is
            // full or the stream ends.
            int offset = 0, read;
            while (offset < length && (read = stream.Read(bytes, offset, length - offset)) > 0)
            {
                offset += read;
            }

            return bytes;
        }
    }
}
