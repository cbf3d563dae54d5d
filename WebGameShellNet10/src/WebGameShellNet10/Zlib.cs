/*
 * Decompresses a zlib byte buffer in memory: the input is copied into a stream, read through
 * ZInputStream one byte at a time, and the collected bytes are returned as an array.
 */
namespace WebGameShellNet10
{
    public class Zlib
    {
        /// <summary>
        /// Unpacks a whole zlib buffer in memory; a null input throws at cdata.Length.
        /// </summary>
        public static byte[] decompressZlibData(byte[] cdata)
        {
            int ch;
            System.IO.MemoryStream ms = new System.IO.MemoryStream();
            ms.Write(cdata, 0, cdata.Length);
            // Rewind so ZInputStream reads the copied data from its start.
            ms.Position = 0;
            ZInputStream zIn = new ZInputStream(ms);
            System.IO.MemoryStream stringOutput = new System.IO.MemoryStream();

            while ((ch = zIn.Read()) != -1)
            {
                stringOutput.WriteByte((byte)ch);
            }
            // The array length comes from zIn.TotalOut, not from stringOutput.Length.
            byte[] result = new byte[zIn.TotalOut];
            stringOutput.Position = 0;
            stringOutput.Read(result, 0, result.Length);
            return result;
        }
    }
}
