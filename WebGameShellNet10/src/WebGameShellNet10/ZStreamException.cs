/*
 * An IOException subtype whose two constructors pass either no message or the given message to the
 * base.
 */
using System.IO;

namespace WebGameShellNet10
{
    public class ZStreamException : System.IO.IOException
    {
        public ZStreamException()
            : base()
        {
        }
        public ZStreamException(string s)
            : base(s)
        {
        }
    }
}
