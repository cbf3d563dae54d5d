/*
 * Carries text commands between processes as files in a folder named by id under a shared root.
 * Init fixes the folder, StartWatch readies it and begins watching, NoticeAction drops a command
 * file there, and fsw_Created reads, deletes and forwards each file's text to the callback on the
 * form's thread. Init has to run before StartWatch and NoticeAction, because both use the folder
 * it sets. Clear stops the watcher and removes the folder only when it is empty.
 */
namespace CrossProcess
{
    using System;
    using System.IO;
    using System.Windows.Forms;

    public class CrossProcessNotice
    {
        public const string FILE_EXT_NAME = "cpa";

        private Form uiThreadForm;

        private string watchDir;

        private FileSystemWatcher fsw;

        public delegate void CallbackOnAction(string action);

        private CallbackOnAction callbackAction;

        public void Init(string dirRoot, Form form, int id, CallbackOnAction callback)
        {
            // Once a folder is set, later calls return here, so the first form, callback and
            // folder stay in use.
            if (!string.IsNullOrEmpty(watchDir))
            {
                return;
            }
            this.uiThreadForm = form;
            this.callbackAction = callback;

            // 设置监控目录
            if (id != 0)
            {
                // With id 0 no folder is set and StartWatch does nothing; root D:\r with id 7
                // gives D:\r\crossnotice\7.
                watchDir = Path.Combine(dirRoot, "crossnotice");
                watchDir = Path.Combine(watchDir, id.ToString());
            }
        }

        public void Clear()
        {
            if (fsw != null)
            {
                fsw.EnableRaisingEvents = false;
                fsw.Dispose();
                fsw = null;
                try
                {
                    // Only an empty folder is removed; leftover files make this throw, and the
                    // error is ignored.
                    Directory.Delete(watchDir);
                }
                catch (Exception) { }
            }
        }

        public void StartWatch()
        {
            if (string.IsNullOrEmpty(watchDir))
            {
                return;
            }

            // 清除历史遗留文件
            try
            {
                // A non-recursive delete removes only an empty folder; leftover command files make
                // it throw, and they stay in place.
                Directory.Delete(watchDir);
            }
            catch (Exception) { }

            // 确保目录存在
            try
            {
                Directory.Delete(watchDir);
            }
            catch (Exception) { }
            try
            {
                // Creation errors are swallowed; if the folder is still missing, setting the
                // watcher's Path below throws.
                if (!Directory.Exists(watchDir))
                {
                    Directory.CreateDirectory(watchDir);
                }
            }
            catch (Exception) { }

            // 创建监视
            fsw = new FileSystemWatcher();
            fsw.Path = watchDir;
            fsw.IncludeSubdirectories = false;
            // The .tmp files that NoticeAction writes do not match this filter, so only finished
            // .cpa names raise events.
            fsw.Filter = "*." + FILE_EXT_NAME;

            fsw.Created += fsw_Created;
            // Renaming .tmp to .cpa raises Renamed rather than Created, so both events go to the
            // same handler.
            fsw.Renamed += fsw_Created;

            fsw.EnableRaisingEvents = true;
        }

        public void NoticeAction(string action)
        {
            if (action == null || action == "")
            {
                return;
            }
            var dt = DateTime.Now;
            // File time plus a random name keeps two notices in one tick apart, e.g. time 1000
            // gives 1000_<random>.cpa.
            string fileName = dt.ToFileTime() + "_" + Path.GetRandomFileName() + "." + FILE_EXT_NAME;
            string file = Path.Combine(watchDir, fileName);
            // Writing under .tmp first means the watcher sees a .cpa name only once the text is
            // complete.
            File.WriteAllText(file + ".tmp", action);
            File.Move(file + ".tmp", file);
        }

        /// <summary>
        /// Runs on a watcher thread; a failed read or delete drops the command, and Invoke blocks
        /// until the callback returns on the form's thread.
        /// </summary>
        private void fsw_Created(object sender, FileSystemEventArgs e)
        {
            string str = null;
            try
            {
                str = File.ReadAllText(e.FullPath);
                File.Delete(e.FullPath);
            }
            catch (Exception) { str = null; }

            if (str != null && callbackAction != null)
            {
                if (uiThreadForm.InvokeRequired)
                {
                    uiThreadForm.Invoke(callbackAction, new object[] { str });
                }
                else
                {
                    callbackAction(str);
                }
            }
        }
    }
}
