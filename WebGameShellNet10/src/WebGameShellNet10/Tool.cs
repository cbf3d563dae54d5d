/*
 * Shared static helpers for the game shell, chiefly the update check and the conversions, hashes
 * and page lookups around it. CheckUpdate resets and fills UPDATE_MD5 and UPDATE_EXE_URLS from a
 * downloaded record and compares that hash with the running program's file, so callers read those
 * fields only after it returns 1. Most helpers catch their own errors and pass them to LogError or
 * a message box instead of throwing.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.IO.Ports;
using System.Web;
using System.Security.Cryptography;

namespace WebGameShellNet10
{
	/// <summary>
	/// 公共的静态类
	/// </summary>
	public class Tool
	{
		/// <summary>
		/// RemoveAllOldExe deletes every file in the program folder whose extension ends with this.
		/// </summary>
		public static readonly string OLD_EXE_EXT = ".exeold";
		public static readonly string EXE_EXT = ".exe";
		public static readonly string NEW_EXE_EXT = ".exenew";
		public static readonly string RES_UPDATE_NAME = "helperupdate.exe";

		public const int WS_CLIPCHILDREN = 0x02000000;
		public const int WS_MINIMIZEBOX = 0x00020000; 
		public const int WS_MAXIMIZEBOX = 0x00010000; 
		public const int WS_SYSMENU = 0x00080000; 
		public const int CS_DBLCLKS = 0x8; 

		[DllImport("KERNEL32.DLL", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
		internal static extern bool SetProcessWorkingSetSize(IntPtr pProcess, int dwMinimumWorkingSetSize, int dwMaximumWorkingSetSize);

		[DllImport("KERNEL32.DLL", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
		internal static extern IntPtr GetCurrentProcess();

		public static void Log(string s)
		{
		}


		public static void LogError(string s)
		{
		}

		public static void LogError(Exception ex)
		{
		}

		/// <summary>
		/// The bitmap is cloned so the result no longer needs the stream closed below; bad data
		/// yields a blank 4x4 bitmap, never null.
		/// </summary>
		public static Bitmap BytesToBmp(byte[] data)
		{
			MemoryStream ms = null;
			Bitmap mbitmap = null;
			try
			{
				ms = new MemoryStream(data);
				using (Bitmap streamBitmap = new Bitmap(ms))
				{
					mbitmap = (Bitmap)streamBitmap.Clone();
				}
			}
			catch (Exception ex)
			{
				mbitmap = new Bitmap(4, 4);
			}
			finally
			{
				if (ms != null)
				{
					ms.Close();
					ms = null;
				}
			}
			return mbitmap;
		}


		/// <summary>
		/// Returns null when the bytes are not an image.
		/// </summary>
		public static Image BytesToImage(byte[] data)
		{
			MemoryStream ms = null;
			Image mbitmap = null;
			try
			{
				ms = new MemoryStream(data);
				mbitmap = Image.FromStream(ms, true, true);
			}
			catch (Exception ex)
			{
			}
			finally
			{
				// An image reads its stream while it lives: the stream is closed only when none was made.
				if (ms != null && mbitmap == null)
				{
					ms.Close();
					ms = null;
				}
			}
			return mbitmap;
		}

		/// <summary>
		/// Returns null if the conversion throws.
		/// </summary>
		public static Image IconToImage(Icon icon)
		{
			Image outImage = null;
			try
			{
				outImage = icon.ToBitmap();
			}
			catch (Exception ex)
			{
			}
			return outImage;
		}


		/// <summary>
		/// The data folder is created first because its path is handed to the helper update
		/// starter.
		/// </summary>
		public static void StartResHelper()
		{
			if (!Directory.Exists(Program.appDataPath))
			{
				Directory.CreateDirectory(Program.appDataPath);
			}
			reshelperupdate.ResHelperUpdate.AutoStart(AllConfig.GAMENAMESIMPLE, AllConfig.GAMENAMESIMPLEAGENT, Program.appDataPath);
		}

		//! 内存瘦身
		public static void ReleaseWeb()
		{
			try
			{
				GC.Collect();
				// Passing -1 for both sizes asks Windows to trim the working set; collecting
				// before and after frees managed memory around the trim.
				SetProcessWorkingSetSize(GetCurrentProcess(), -1, -1);
				GC.Collect();
			}
			catch (Exception ex)
			{
			}
		}


		public static void OpenUrlOutside(string url)
		{
			try
			{
				// Any string goes to the shell as it is; a failure is only logged.
				System.Diagnostics.Process.Start(url);
			}
			catch (Exception ex)
			{
				LogError(ex.Message);
			}
		}



		public static bool ShowCheckQuit()
		{
			// True only when the player picks Yes.
			return MessageBox.Show("确认要退出游戏吗？", AllConfig.GAMEFULLNAME, MessageBoxButtons.YesNo,
				MessageBoxIcon.Question) == DialogResult.Yes;
		}

        //清楚缓存
        public static void ClearCache()
        {
            try
            {
                System.Diagnostics.Process p = new System.Diagnostics.Process();
                p.StartInfo.FileName = "RunDll32.exe";
                p.StartInfo.Arguments = "InetCpl.cpl,ClearMyTracksByProcess 255";
                p.StartInfo.UseShellExecute = false;
                p.StartInfo.RedirectStandardInput = true;
                p.StartInfo.RedirectStandardOutput = true;
                p.StartInfo.RedirectStandardError = true;
                p.StartInfo.CreateNoWindow = true;
                p.Start();
                // Blocks the calling thread until the cleaner exits, then shows the done message.
                p.WaitForExit();
                MessageBox.Show("清理完毕");
            }
            catch (Exception e)
            {
                LogError(e.Message);
            }
        }

		//! 清理旧版本的exe
		public static void RemoveAllOldExe()
		{
			try
			{
				DirectoryInfo dinfo = new DirectoryInfo(Program.appPath);
				//获取文件或文件夹名称
				FileInfo[] fileArr = dinfo.GetFiles();
				foreach (FileInfo file in fileArr)
				{
					// For "game.exeold" Extension is ".exeold", so it matches; a file that cannot
					// be deleted is logged and the loop goes on.
					if (file.Extension.EndsWith(OLD_EXE_EXT))
					{
						try
						{
							file.Delete();
						}
						catch (Exception ex)
						{
							LogError(ex.Message + " RemoveAllOldExe1");
						}
					}
				}
			}
			catch (Exception ex)
			{
				LogError(ex.Message + " RemoveAllOldExe2");
			}
		}

		//! 获取本地文件MD5
		public static string GetFileMD5(string path)
		{
			MD5 md5 = System.Security.Cryptography.MD5.Create();
			FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read);
			byte[] hash = md5.ComputeHash(fs);
			fs.Close(); 
			// Gives 32 uppercase hex characters, so callers lowercase it before comparing.
			return System.BitConverter.ToString(hash).Replace("-", "");
		}

		public static string GetMemMD5(byte[] data)
		{
			MD5 md5 = System.Security.Cryptography.MD5.Create();
			MemoryStream ms = new MemoryStream(data);
			byte[] hash = md5.ComputeHash(ms);
			ms.Close();
			return System.BitConverter.ToString(hash).Replace("-", "");
		}


		public static HtmlElement GetElementsByClassName(HtmlDocument doc,string className){
			System.Windows.Forms.HtmlElementCollection all = doc.All;
			// Returned when nothing matches, so callers get an empty element rather than null.
			HtmlElement emptyElem = doc.CreateElement("");
			foreach (HtmlElement e in all)
			{
				if (e.GetAttribute("classname") == className)
				{
					return e;
				}
			}
			return emptyElem;		
		}		
		
		//! 获取Dom对象通过id
		public static HtmlElement GetElementsRefById(HtmlDocument doc, string id)
		{
			return findElementsById(doc.All, id);
		}


		//! 获取Dom对象递归
		public static HtmlElement findElementsById(HtmlElementCollection collection, string id)
		{
			HtmlElement result = null;

			// Depth-first search; unlike GetElementsByClassName it returns null when no element
			// has the id.
			foreach (HtmlElement e in collection)
			{
				if (e.GetAttribute("id") == id)
				{
					return e;
				}
				else 
				{
					result = findElementsById(e.All,id);
					if (result!=null)
					return result;
				}
				
			}
			return null;
		}






		public static int CheckUpdate()
		{
			//   0 无须更新
			//   1 普通更新
			//   2 有错误 需要联系程序员
			try
			{
				string surl = AllConfig.UPDATEURLORG;
				string surlCDN = AllConfig.UPDATEURLCDN;

				// On a version 4 or later runtime the second pair of update addresses is used.
				if (System.Environment.Version.Major >= 4)
				{
					surl = AllConfig.UPDATEURLORG4;
					surlCDN = AllConfig.UPDATEURLCDN4;
				}


				// With no update address configured the check reports no update.
				if (string.IsNullOrEmpty(surl) || string.IsNullOrEmpty(surlCDN))
				{
					return 0;
				}

				string exeName = Path.GetFileNameWithoutExtension(Program.appPathName);
				if (exeName.StartsWith("WebGameShellNet"))//!测试程序
				{
					return 0;
				}
				//从网络下载文本文件 格式为 md5|url#url
				string sdata = null;
				string sfileMD5 = null;
				// Cleared first so a failed check leaves no stale hash from an earlier run.
				UPDATE_MD5 = null;

				//不使用代理
				System.Net.WebRequest.DefaultWebProxy = null;

				//先访问cdn  再访问下载
				try
				{
					System.Net.WebClient wc = new System.Net.WebClient();
					wc.CachePolicy = new System.Net.Cache.RequestCachePolicy(System.Net.Cache.RequestCacheLevel.NoCacheNoStore);
					wc.Proxy = null;
					// The CDN is tried first; only its failure leads to the origin address, and if
					// that fails too the result is 0.
					sdata = wc.DownloadString(surlCDN);
				}
				catch(Exception e)
				{
					sdata = null;
				}
			
            	if (sdata==null)
			    {
				try
				{
					System.Net.WebClient wc = new System.Net.WebClient();
					wc.CachePolicy = new System.Net.Cache.RequestCachePolicy(System.Net.Cache.RequestCacheLevel.NoCacheNoStore);
					wc.Proxy = null;
					sdata = wc.DownloadString(surl);
				}
				catch (Exception ex)
				{
					sdata = null;
					LogError(ex.Message);
					return 0;
				}
			}


				//! 检查本地 md5 和远端
				try
				{
					// The record is "md5|url#url": for "AB12|u1#u2" the hash is AB12 and the
					// addresses are u1 and u2, each URL-decoded below.
					string[] all = sdata.Split('|');
					if (all.Length < 2)
					{
						MessageBox.Show("更新版本数据长度错误");
						return 0;
					}
					UPDATE_MD5 = all[0];
					UPDATE_EXE_URLS = all[1].Split('#');

					if (string.IsNullOrEmpty(UPDATE_MD5) || UPDATE_EXE_URLS == null || UPDATE_EXE_URLS.Length == 0)
					{
						MessageBox.Show("更新版本数据内容错误");
						return 0;
					}

					//! 解码
					for (int i = 0; i < UPDATE_EXE_URLS.Length; i++)
					{
						UPDATE_EXE_URLS[i] = System.Web.HttpUtility.UrlDecode(UPDATE_EXE_URLS[i]);
						// Any decoded address shorter than 2 characters makes the whole check
						// report no update.
						if (UPDATE_EXE_URLS[i].Length < 2)
						{
							return 0;
						}
					}

					UPDATE_MD5 = UPDATE_MD5.ToLower();
				}
				catch (Exception ex)
				{
					MessageBox.Show("获取本地文件MD5失败" + sdata);
					LogError(ex.Message);
					return 0;
				}

				try
				{
					// Both hashes are lowercase here, so a hex-case difference never forces an
					// update.
					sfileMD5 = GetFileMD5(Program.appPathName).ToLower();
				}
				catch (Exception ex)
				{
					MessageBox.Show("获取本地文件MD5失败");
					LogError(ex.Message);
					return 0;
				}

				if (UPDATE_MD5 != sfileMD5)
				{
					return 1;
				}
				else
				{
					return 0;
				}
			}
			catch (Exception ex)
			{
				LogError(ex.Message);
				// 2 is reached only by an error that the inner handlers did not catch.
				return 2;		
			}
		}



		///////////////////////////////////////////////////////////////////////
		//
		//! 变量
		/// <summary>
		/// 更新的时候用的URL
		/// </summary>
		public static string[] UPDATE_EXE_URLS = null;
		/// <summary>
		/// Lowercase hash from the last CheckUpdate, or null if the check failed before reading it.
		/// </summary>
		public static string UPDATE_MD5 = null;
		public static bool CloseWinButHide = false;
	}

}
