using System.IO;
using System.IO.Compression;

namespace WebGameShellNet10
{
    /// <summary>
    /// Reads a whole zlib stream: a 2-byte header, deflate data and the big-endian Adler-32 of the
    /// output. The data is inflated and checked when the stream is opened.
    /// </summary>
    public class ZInputStream
    {
        private byte[] outData;
        private int outPos = 0;

        public ZInputStream(Stream input)
        {
            MemoryStream whole = new MemoryStream();
            input.CopyTo(whole);
            byte[] data = whole.ToArray();
            // CM 8 (deflate) and a header that is a multiple of 31, as zlib requires.
            if (data.Length < 6 || (data[0] & 0x0f) != 8 || ((data[0] << 8) | data[1]) % 31 != 0)
            {
                throw new ZStreamException("incorrect header check");
            }
            MemoryStream output = new MemoryStream();
            using (DeflateStream inflater = new DeflateStream(new MemoryStream(data, 2, data.Length - 6), CompressionMode.Decompress))
            {
                inflater.CopyTo(output);
            }
            outData = output.ToArray();
            int end = data.Length - 4;
            long expected = ((long)data[end] << 24) | ((long)data[end + 1] << 16) | ((long)data[end + 2] << 8) | data[end + 3];
            if (new Adler32().adler32(1L, outData, 0, outData.Length) != expected)
            {
                throw new ZStreamException("incorrect data check");
            }
        }

        /// <summary>
        /// 读取一个字节，结束时返回 -1
        /// </summary>
        public int Read()
        {
            if (outPos >= outData.Length)
            {
                return -1;
            }
            return outData[outPos++];
        }

        public long TotalOut
        {
            get { return outPos; }
        }
    }
}
