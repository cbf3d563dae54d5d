/*
 * Holds the shell's configuration as public static fields and maps one XML element to one field.
 * ParseOneItem compares the element name with a fixed set of lowercase tags; a match stores the
 * element text and returns, and an unknown tag is ignored. A tag that appears in both the common
 * and the agent section therefore ends with the later value. Most values are trimmed, URL-style
 * values are URL-decoded, startwinsize is parsed into a Size, and the flash entries are written to
 * FlashCheckTool's fields.
 */
namespace WebGameShellNet10
{
    using System;
    using System.Xml;
    using System.Drawing;
    using System.Windows.Forms;
    using System.Web;
    using System.Management;

    public static partial class AllConfig
    {
        public static string AGENT = "";
        public static string AGENTNAME = "";
        public static string STARTURL = "";
        public static string VERSION = "";
        public static string GAMENAME = "";
        public static string UPDATEURLORG = "";
        public static string UPDATEURLCDN = "";
        public static string UPDATEURLORG4 = "";
        public static string UPDATEURLCDN4 = "";
        /// <summary>
        /// Default that is kept unless a startwinsize element overwrites it.
        /// </summary>
        public static Size STARTWINSIZE = new Size(1540, 900);
        public static string GAMENAMESIMPLE = "";
        public static string GAMENAMESIMPLEAGENT = "";
        public static string GAMEFULLNAME = "";
        public static string CLOSEBACK = "";
        public static string AUTOSETUP = "";
        public static string ALONEWEB = "";
        public static string SHELLSLIENTSETUP = "";
        public static string LOGOWEB = "";
        public static string LOGODOWN = "";

        public static string SERVER_ID = "";
        public static string PLAYERNAME = "";
        public static string ACCOUNT = "";
        public static string IE_VERSION = "";

        private static void ParseOneItem(XmlNode item)
        {
            if (item.Name == "agent")
            {
                AGENT = item.InnerText.Trim();
                return;
            }
            if (item.Name == "agentname")
            {
                AGENTNAME = item.InnerText.Trim();
                return;
            }
            if (item.Name == "closeback")
            {
                CLOSEBACK = item.InnerText.Trim();
                return;
            }
            if (item.Name == "aloneweb")
            {
                ALONEWEB = item.InnerText.Trim();
                return;
            }
            if (item.Name == "autosetup")
            {
                AUTOSETUP = item.InnerText.Trim();
                return;
            }
            if (item.Name == "shellslientsetup")
            {
                SHELLSLIENTSETUP = item.InnerText.Trim();
                return;
            }
            if (item.Name == "starturl")
            {
                STARTURL = HttpUtility.UrlDecode(item.InnerText);
                return;
            }
            if (item.Name == "version")
            {
                VERSION = item.InnerText.Trim();
                return;
            }
            if (item.Name == "gamename")
            {
                GAMENAME = item.InnerText.Trim();
                return;
            }
            if (item.Name == "gamenamesimple")
            {
                GAMENAMESIMPLE = item.InnerText.Trim();
                return;
            }
            if (item.Name == "gamenamesimpleagent")
            {
                GAMENAMESIMPLEAGENT = item.InnerText.Trim();
                return;
            }
            if (item.Name == "startwinsize")
            {
                // Expects "width,height", so "1280,800" gives Width 1280 and Height 800. int.Parse
                // accepts surrounding whitespace, but a missing comma throws
                // IndexOutOfRangeException and a non-number throws FormatException, and either one
                // propagates out of Init. Width and Height can be set directly because
                // STARTWINSIZE is a field, not a property.
                string[] tmpSplit = item.InnerText.Split(',');
                STARTWINSIZE.Width = int.Parse(tmpSplit[0]);
                STARTWINSIZE.Height = int.Parse(tmpSplit[1]);
                return;
            }
            if (item.Name == "updateurlorg")
            {
                UPDATEURLORG = HttpUtility.UrlDecode(item.InnerText);
                return;
            }
            if (item.Name == "updateurlcdn")
            {
                UPDATEURLCDN = HttpUtility.UrlDecode(item.InnerText);
                return;
            }
            if (item.Name == "updateurlorg4")
            {
                UPDATEURLORG4 = HttpUtility.UrlDecode(item.InnerText);
                return;
            }
            if (item.Name == "updateurlcdn4")
            {
                UPDATEURLCDN4 = HttpUtility.UrlDecode(item.InnerText);
                return;
            }
            if (item.Name == "flashurls")
            {
                // Splits on '#' and then URL-decodes each piece, so an encoded '#' survives:
                // "a%23b#c" gives the two URLs "a#b" and "c".
                FlashCheckTool.UPDATE_FLASH_URLS = Array.ConvertAll(item.InnerText.Trim().Split('#'), u => HttpUtility.UrlDecode(u));
                return;
            }
            if (item.Name == "flashmd5")
            {
                // Stored in lowercase, so an uppercase hex value in the XML ends up identical to
                // its lowercase form.
                FlashCheckTool.UPDATE_FLASH_MD5 = item.InnerText.Trim().ToLower();
                return;
            }
            if (item.Name == "logoweb")
            {
                // Logo values are stored exactly as written: neither trimmed nor decoded.
                LOGOWEB = item.InnerText;
                return;
            }
            if (item.Name == "logodown")
            {
                LOGODOWN = item.InnerText;
                return;
            }
        }
    }
}
