/*
 * Builds zlib buffers by hand and checks that Zlib.decompressZlibData inflates them and rejects a
 * wrong Adler-32 trailer. The assembly attribute turns off parallel test runs, since the tests
 * share static state such as Program's paths, AllConfig, Tool.CloseWinButHide and the fixed
 * listener port.
 */
using System.IO;
using System.IO.Compression;
using System.Text;
using WebGameShellNet10;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace WebGameShellNet10.Tests
{
    public class ZlibTests
    {
        static byte[] ZlibBuffer(byte[] plain, long adler)
        {
            MemoryStream ms = new MemoryStream();
            // 0x78 0x9c gives CM 8, and 0x789c is 30876, which is 31 × 996, so the header check
            // passes.
            ms.WriteByte(0x78);
            ms.WriteByte(0x9c);
            // leaveOpen keeps ms usable: disposing the deflater flushes the deflate data, and the
            // trailer is then written after it.
            using (DeflateStream deflater = new DeflateStream(ms, CompressionMode.Compress, true))
            {
                deflater.Write(plain, 0, plain.Length);
            }
            // The Adler-32 trailer is written big-endian, high byte first.
            ms.Write(new[] { (byte)(adler >> 24), (byte)(adler >> 16), (byte)(adler >> 8), (byte)adler }, 0, 4);
            return ms.ToArray();
        }

        [Fact]
        public void DecompressZlibDataInflatesAndChecksTheAdler32()
        {
            byte[] plain = Encoding.UTF8.GetBytes(new string('x', 3000) + "游戏数据");
            long adler = new Adler32().adler32(1L, plain, 0, plain.Length);

            Assert.Equal(plain, Zlib.decompressZlibData(ZlibBuffer(plain, adler)));
            // A trailer off by one must fail the data check.
            Assert.Throws<ZStreamException>(() => Zlib.decompressZlibData(ZlibBuffer(plain, adler + 1)));
        }
    }
}
