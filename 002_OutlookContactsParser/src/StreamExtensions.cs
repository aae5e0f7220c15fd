using System.IO;

namespace OutlookContactsParser
{
    public static class StreamExtensions
    {
        /// <summary>
        /// Writes the whole buffer, as the newer frameworks' Stream.Write(byte[]) does.
        /// </summary>
        public static void Write(this Stream stream, byte[] buffer)
        {
            stream.Write(buffer, 0, buffer.Length);
        }
    }
}
