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
    }
}
