// Stand-in for the outside res-helper update library, which is not to be had here. It only
// starts the helper program that the real library keeps in the data folder, when it is there.
using System.Diagnostics;
using System.IO;

namespace reshelperupdate
{
    public class ResHelperUpdate
    {
        public static void AutoStart(string game, string agent, string dataPath)
        {
            string helper = Path.Combine(dataPath, "helperupdate.exe");
            if (File.Exists(helper))
            {
                Process.Start(helper, game + " " + agent);
            }
        }
    }
}
