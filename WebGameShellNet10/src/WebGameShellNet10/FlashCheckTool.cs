using System.IO;

namespace WebGameShellNet10
{
    public class FlashCheckTool
    {
        /// <summary>
        /// flash下载地址，按顺序尝试
        /// </summary>
        public static string[] UPDATE_FLASH_URLS = null;
        /// <summary>
        /// Lowercase hex, as FormFlashDownload compares it.
        /// </summary>
        public static string UPDATE_FLASH_MD5 = null;

        //! flash.dat 不存在或MD5不同时需要下载
        public static bool NeedDownloadFlash()
        {
            string flashPath = Path.Combine(Program.appPath, "flash.dat");
            return !File.Exists(flashPath) || Tool.GetFileMD5(flashPath).ToLower() != UPDATE_FLASH_MD5;
        }
    }
}
