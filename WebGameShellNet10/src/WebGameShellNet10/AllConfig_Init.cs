/*
 * Loads the embedded allconfig XML into AllConfig's static fields in two passes: first the first
 * child element named common, then the first element named agent_ followed by the AGENT value, so
 * agent-specific entries override common ones. After that, the update URL templates are filled
 * with the game and agent names and the full game title is built. For agent 51, a filename
 * parameter taken from setup.ini is appended to STARTURL.
 */
namespace WebGameShellNet10
{
    using System;
    using System.Text;
    using System.Xml;
    using System.IO;
    using System.Windows.Forms;
    using System.Web;
    using System.Management;

    public static partial class AllConfig
    {
        public static void Init()
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(Properties.Resources.allconfig);
            XmlElement root = doc.DocumentElement;

            foreach (XmlNode item in root.ChildNodes)
            {
                if (item.Name == "common")
                {
                    foreach (XmlNode tmpitem in item.ChildNodes)
                    {
                        ParseOneItem(tmpitem);
                    }
                    break;
                }
            }

            // AGENT is read only after the common pass, so the agent value from the common block
            // selects the section; if no element matches, only common values apply.
            string tagAgent = "agent_" + AGENT;
            foreach (XmlNode item in root.ChildNodes)
            {
                if (item.Name == tagAgent)
                {
                    foreach (XmlNode tmpitem in item.ChildNodes)
                    {
                        ParseOneItem(tmpitem);
                    }
                    break;
                }
            }

            // Placeholders {0}, {1} and {2} are filled; the CDN templates use GAMENAMESIMPLEAGENT
            // for {0} where the origin ones use GAMENAMESIMPLE. For example, a template
            // "x/{0}/{2}" with GAMENAMESIMPLE "ab" and AGENT "51" becomes "x/ab/51", and a
            // placeholder above {2} throws FormatException.
            UPDATEURLORG = string.Format(UPDATEURLORG, GAMENAMESIMPLE, GAMENAMESIMPLE, AGENT);
            UPDATEURLCDN = string.Format(UPDATEURLCDN, GAMENAMESIMPLEAGENT, GAMENAMESIMPLE, AGENT);
            UPDATEURLORG4 = string.Format(UPDATEURLORG4, GAMENAMESIMPLE, GAMENAMESIMPLE, AGENT);
            UPDATEURLCDN4 = string.Format(UPDATEURLCDN4, GAMENAMESIMPLEAGENT, GAMENAMESIMPLE, AGENT);
            // The agent name comes first, followed by the game name inside CJK double angle
            // brackets.
            GAMEFULLNAME = AGENTNAME + "\u300A" + GAMENAME + "\u300B";

            if (AGENT == "51")
            {
                string setup = Path.Combine(Program.appPath, "setup.ini");
                try
                {
                    if (File.Exists(setup))
                    {
                        // The file is read as GB2312, so non-ASCII names in it decode correctly.
                        string[] lines = File.ReadAllLines(setup, Encoding.GetEncoding("gb2312"));
                        foreach (var line in lines)
                        {
                            string tmpTag = "ExtractFileName";
                            if (line != null && line.StartsWith(tmpTag))
                            {
                                // Skips the tag and one separator character, so the line
                                // ExtractFileName=Game.zip yields Game.zip, then Game.exe, which
                                // is URL-encoded and appended as &filename=Game.exe. Only the
                                // first matching line is used. A line that is exactly the tag
                                // makes Substring throw, and the empty catch then leaves STARTURL
                                // as it was.
                                string value = line.Substring(tmpTag.Length + 1);
                                value = Path.GetFileNameWithoutExtension(value) + ".exe";
                                STARTURL = STARTURL + "&filename=" + HttpUtility.UrlEncode(value);
                                break;
                            }
                        }
                    }
                }
                catch (Exception)
                {
                }
            }
        }
    }
}
