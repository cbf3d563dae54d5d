/*
 * Passes action strings between processes through files in a shared folder. The sender writes each
 * action into its own uniquely named .cpa file. A FileSystemWatcher on the receiving side reads
 * that file, deletes it and hands the text to a callback on the form's UI thread. Init must run
 * first: it fixes the form and callback and builds the folder path from the root and the id, and
 * an id of zero leaves the path empty so StartWatch does nothing. StartWatch creates the folder
 * and starts the watcher, while Clear stops it and tries to remove the folder.
 */
using System;
using System.IO;
using System.Windows.Forms;

namespace CrossProcess
{
    public class CrossProcessNotice
    {
        public delegate void CallbackOnAction(string action);
        public const string FILE_EXT_NAME = "cpa";

        Form uiThreadForm;
        string watchDir;
        FileSystemWatcher fsw;
        CallbackOnAction callbackAction;
        public void Init(string dirRoot, Form form, int id, CallbackOnAction callback)
        {
            // Once a folder path is set, later Init calls change nothing; while it is still empty
            // (for example after an id of 0), a later call can replace the form and callback and
            // set the path.
            if (!String.IsNullOrEmpty(watchDir))
            {
                return;//ignore
            }
            this.uiThreadForm = form;
            this.callbackAction = callback;
            if (id == 0)
            {
                return;
            }
            // Example: root "C:\data" and id 42 give "C:\data\crossnotice\42", so the sender and
            // the receiver meet only when both use the same root and id.
            this.watchDir = Path.Combine(dirRoot, "crossnotice");
            this.watchDir = Path.Combine(this.watchDir, id.ToString());
        }

        public void Clear()
        {
            if (fsw != null)
            {
                // Events are switched off before Dispose so no further notices are raised while
                // the watcher is torn down.
                fsw.EnableRaisingEvents = false;
                fsw.Dispose();
                fsw = null;
                try
                {
                    // Without the recursive flag this delete fails on a folder that still holds
                    // files; the error is swallowed and the folder stays.
                    Directory.Delete(watchDir);                    
                }
                catch (Exception ex)
                {                    
                }
            }
        }

        public void StartWatch()
        {
            if (String.IsNullOrEmpty(watchDir))
            {
                return;
            }            
            try
            {
                Directory.Delete(watchDir);
            }
            catch (Exception ex)
            {
            }
            try
            {
                Directory.Delete(watchDir);
            }
            catch (Exception ex)
            {                
            }
            try
            {
                if (!Directory.Exists(watchDir))
                {
                    Directory.CreateDirectory(watchDir);
                }
            }
            catch (Exception ex)
            {               
            }
            fsw = new FileSystemWatcher();
            fsw.Path = watchDir;
            fsw.IncludeSubdirectories = false;
            // Only .cpa names pass the filter, so the ".tmp" files written by NoticeAction raise
            // no event.
            fsw.Filter = "*."+FILE_EXT_NAME;
            fsw.Created += new FileSystemEventHandler(fsw_Created);
            // NoticeAction renames each finished file to .cpa: Windows raises Renamed for that.
            fsw.Renamed += new RenamedEventHandler(fsw_Created);
            fsw.EnableRaisingEvents = true;
        }

        public void NoticeAction(string action)
        {
            if (action == null || action == "")
            {
                return;
            }
            DateTime now = DateTime.Now;
            // The file time plus a random name keeps two notices written in the same clock tick
            // from sharing a file name.
            string fileName = now.ToFileTime() + "_" + Path.GetRandomFileName() + "." + FILE_EXT_NAME;
            string targetFile = Path.Combine(watchDir, fileName);
            // Written under another name first, so the watcher never sees a half-written .cpa file.
            File.WriteAllText(targetFile + ".tmp", action);
            File.Move(targetFile + ".tmp", targetFile);
        }
        /// <summary>
        /// Runs on a watcher thread; if the read or delete fails, for example because the file is
        /// still locked, that notice is dropped silently.
        /// </summary>
        void fsw_Created(object sender, FileSystemEventArgs e)
        {
            string cmd = null;
            try
            {
                cmd = File.ReadAllText(e.FullPath);
                File.Delete(e.FullPath);
            }
            catch (Exception ex)
            {
                cmd = null;
            }         
            // With a null callback, notices are still read and deleted but go nowhere.
            if (cmd != null && callbackAction != null)
            {
                if (uiThreadForm.InvokeRequired)
                {
                    // Invoke marshals the call to the form's thread and blocks this watcher thread
                    // until the callback returns.
                    uiThreadForm.Invoke(callbackAction, new object[1] { cmd });
                }
                else
                {
                    callbackAction(cmd);
                }
            }
        }
    }
}
