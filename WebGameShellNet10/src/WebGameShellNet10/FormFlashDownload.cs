/*
 * Shows a small progress window that downloads one file, trying the URLs in
 * FlashCheckTool.UPDATE_FLASH_URLS in order until one returns data. The Shown event starts the
 * first attempt, and each failed attempt moves on to the next URL. When data arrives, its MD5 is
 * compared with FlashCheckTool.UPDATE_FLASH_MD5 and, if it matches, the data is written to
 * flash.dat under Program.appPath. The caller learns the outcome from DialogResult, which is Yes
 * only after a verified save, and from ErrString.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Net;
using System.Net.Cache;
using System.Windows.Forms;

namespace WebGameShellNet10
{

    /// <summary>
    /// flash下载窗口类
    /// </summary>
    public class FormFlashDownload : Form
    {
        //错误信息
        private String errString = null;

        public string ErrString
        {
            get { return errString; }
        }

        /// <summary>
        /// Index of the next URL to try. While it is 0, no attempt has started yet.
        /// </summary>
        private int urlIdx = 0;
        private IContainer components;
        private ProgressBar progressBar1;

        public FormFlashDownload()
        {
            InitializeComponent();
        }

        private void FormFlashDownload_Load(object sender, EventArgs e)
        {
            // Resets state on each Load, so the form can be shown again and start from the first
            // URL.
            urlIdx = 0;
            errString = null;
        }

        private void FormFlashDownload_Shown(object sender, EventArgs e)
        {
            // Starts only if no attempt has been made, so Shown cannot begin a second download
            // chain.
            if (urlIdx == 0)
            {
                DoDownloadNextUrl();
            }
        }

        private void SetError(String s)
        {
            errString = s;
        }

        private void DoDownloadNextUrl()
        {
            // Ends the chain once the list runs out. For example, with two URLs, this fires when
            // urlIdx reaches 2, after both have failed.
            if (FlashCheckTool.UPDATE_FLASH_URLS == null || urlIdx >= FlashCheckTool.UPDATE_FLASH_URLS.Length)
            {
                SetError("下载文件失败");
                Close();
                return;
            }
            // The post-increment means a retry after any failure moves on to the following URL.
            string url = FlashCheckTool.UPDATE_FLASH_URLS[urlIdx++];
            WebClient wc = null;

            try
            {
                progressBar1.Value = 0;
                // Clears the process-wide default proxy as well as this client's proxy.
                // NoCacheNoStore makes each attempt fetch fresh bytes and not read from or fill
                // the cache.
                WebRequest.DefaultWebProxy = null;
                wc = new WebClient();
                wc.CachePolicy = new System.Net.Cache.RequestCachePolicy(RequestCacheLevel.NoCacheNoStore);
                wc.Proxy = null;
                wc.DownloadDataCompleted += new DownloadDataCompletedEventHandler(webclient_DownloadDataCompleted);
                wc.DownloadProgressChanged += new DownloadProgressChangedEventHandler(webclient_DownloadProgressChanged);
                wc.DownloadDataAsync(new Uri(url));
            }
            catch (Exception ex)
            {
                // Covers synchronous failures, such as a URL the Uri constructor rejects. The
                // client is detached and disposed, then the next URL is tried.
                Tool.LogError(ex);
                try
                {
                    wc.DownloadDataCompleted -= new DownloadDataCompletedEventHandler(webclient_DownloadDataCompleted);
                    wc.DownloadProgressChanged -= new DownloadProgressChangedEventHandler(webclient_DownloadProgressChanged);
                    wc.Dispose();
                }
                catch (Exception ex2)
                {
                    Tool.LogError(ex2);
                }

                DoDownloadNextUrl();
            }
        }

        private void webclient_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            // ProgressPercentage runs from 0 to 100, which matches the ProgressBar's default
            // range.
            progressBar1.Value = e.ProgressPercentage;
        }

        private void webclient_DownloadDataCompleted(object sender, DownloadDataCompletedEventArgs e)
        {
            WebClient wc = (WebClient)sender;
            if (wc == null)
            {
                SetError("严重错误 (wc == null)");
                Close();
                return;
            }
            // Detaches handlers so this client raises no further events into the form.
            wc.DownloadDataCompleted -= new DownloadDataCompletedEventHandler(webclient_DownloadDataCompleted);
            wc.DownloadProgressChanged -= new DownloadProgressChangedEventHandler(webclient_DownloadProgressChanged);


            // A download error, cancellation or empty result all fall through to trying the next
            // URL.
            if (e.Error == null && e.Result.Length > 0 && !e.Cancelled)
            {
                //检测MD5
                byte[] filedata = e.Result;

                // Lowercased, so the check succeeds only if UPDATE_FLASH_MD5 is also written in
                // lowercase.
                String md5str = Tool.GetMemMD5(filedata).ToLower();
                bool checkMd5 = md5str == FlashCheckTool.UPDATE_FLASH_MD5;
                // A mismatch does not try another URL. The form closes with the error set and
                // DialogResult not Yes.
                if (!checkMd5)
                {
                    SetError($"文件下载后md5不匹配 数据长度：{e.Result.Length} {md5str}:{FlashCheckTool.UPDATE_FLASH_MD5}");
                }
                if (checkMd5 && DoSaveFile(filedata))
                {
                    DialogResult = System.Windows.Forms.DialogResult.Yes;
                }
                Close();
            }
            else
            {
                DoDownloadNextUrl();
            }
        }

        //保存数据到文件
        private bool DoSaveFile(byte[] filedata)
        {
            // Any existing file is removed first. File.Delete does not throw when the file is
            // absent; a failure at either step makes the method return false.
            String flashSavedPath = Path.Combine(Program.appPath, "flash.dat");

            try
            {
                File.Delete(flashSavedPath);
            }
            catch (Exception)
            {
                return false;
            }

            try
            {
                File.WriteAllBytes(flashSavedPath, filedata);
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        ///  清理所有正在使用的资源。
        /// </summary>
        /// <param name="disposing">如果应释放托管资源，为 true；否则为 false。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows 窗体设计器生成的代码

        /// <summary>
        /// 设计器支持所需的方法 - 不要
        /// 使用代码编辑器修改此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            this.progressBar1 = new System.Windows.Forms.ProgressBar();
            this.SuspendLayout();
            // 
            // progressBar1
            // 
            this.progressBar1.Location = new System.Drawing.Point(12, 12);
            this.progressBar1.Name = "progressBar1";
            this.progressBar1.Size = new System.Drawing.Size(260, 23);
            this.progressBar1.TabIndex = 0;
            // 
            // FormFlashDownload
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(284, 47);
            this.ControlBox = false;
            this.Controls.Add(this.progressBar1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormFlashDownload";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "优化程序下载中，清稍后...";
            this.Load += new System.EventHandler(this.FormFlashDownload_Load);
            this.Shown += new System.EventHandler(this.FormFlashDownload_Shown);
            this.ResumeLayout(false);

        }

        #endregion
    }
}
