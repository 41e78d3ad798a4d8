/*
 * Turns Windows shell resources into managed System.Drawing.Icon objects: icons by index from a
 * file, icons in the .mun files of the Windows SystemResources folder, the icon the shell
 * associates with a path, and icons of special folders named by CSIDL, known-folder GUID or
 * KnownFolderId. Each native call returns an icon handle, which is wrapped in a new Icon and then
 * destroyed in a finally block, so callers hold only the managed Icon. Lookups return null when
 * the shell yields no icon.
 */
using System;
using System.Drawing;
using System.Management;
using Windows;
using System.IO;

namespace Windows {
	public class IconFunction {
		/// <summary>
		/// Picks which of the two handles from ExtractIconEx is used, or whether SHGFI_SMALLICON is
		/// added for SHGetFileInfo.
		/// </summary>
		public enum IconSize {
			Small,
			Large,
		}
		/// <summary>
		/// Win32API.Shell32.SHGetMalloc()を取得
		/// </summary>
		/// <returns></returns>
		private static Win32API.IMalloc GetSHMalloc() {
            // Shell allocator that GetSpecialFolderAssociatedImage(CSIDL) uses to free the PIDL it
            // receives.
            Win32API.IMalloc pcMalloc;
			Win32API.Shell32.SHGetMalloc( out pcMalloc );
			return pcMalloc;
		}
        /// <summary>
		/// SystemResourcesのファイル情報を取得する。
		/// </summary>
		/// <param name="searchPattern"></param>
		/// <returns></returns>
		public static string[] GetSystemResourcesMunFiles(string searchPattern = "*.mun")
		{
			// Searches only the top level of the Windows SystemResources folder; if that folder is
			// absent, Directory.GetFiles throws to the caller.
			return Directory.GetFiles(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Windows), "SystemResources"), searchPattern);
		}
        /// <summary>
        /// SystemResourcesの１Fileを指定して、アイコンの個数を取得する
        /// </summary>
        /// <param name="searchPattern"></param>
        /// <returns></returns>
        public static int GetSystemResourcesMunFileIconTotalNum(string searchPattern)
        {
            var files = IconFunction.GetSystemResourcesMunFiles(searchPattern);
            // A pattern matching no files or several files returns 0, so the pattern has to pick
            // out exactly one file.
            if (files.Length == 1)
            {
                return IconFunction.GetIconTotalNum(files[0]);
            }
            return 0;
        }
		/// <summary>
		/// SystemResourcesに存在する、ファイル、インデックスを指定して、アイコンを取得する。
		/// </summary>
		/// <param name="searchPattern"></param>
		/// <param name="index"></param>
		/// <param name="size"></param>
		/// <returns></returns>
		public static Icon GetSystemResourcesMunFileIcon(string searchPattern, int index, IconSize size)
		{
			var files = IconFunction.GetSystemResourcesMunFiles(searchPattern);
			if (files.Length == 1)
			{
				var file = files[0];
				var total = IconFunction.GetIconTotalNum(file);
                // An index at or past the file's icon count returns null without calling GetIcon.
                if (index < total)
                {
                    return IconFunction.GetIcon(file, index, size);
                }
            }
			return null;
		}
		/// <summary>
		/// ファイルに登録されているアイコン数を調べる。
		/// </summary>
		/// <param name="path"></param>
		/// <returns></returns>
		public static int GetIconTotalNum(string path)
		{
			System.IntPtr phiconLarge = IntPtr.Zero;
			System.IntPtr phiconSmall = IntPtr.Zero;
			try
			{
				// Index -1 asks ExtractIconEx for the number of icons in the file rather than
				// extracting one; the finally block still destroys any handle that comes back.
				return Win32API.Shell32.ExtractIconEx(path, -1, out phiconLarge, out phiconSmall, 1);
			}
			finally
			{
				if (phiconLarge != IntPtr.Zero)
				{
					Win32API.User32.DestroyIcon(phiconLarge);
				}
				if (phiconSmall != IntPtr.Zero)
				{
					Win32API.User32.DestroyIcon(phiconSmall);
				}
			}
		}
		/// <summary>
		/// アイコンを取得する。
		/// </summary>
		/// <param name="path"></param>
		/// <param name="index"></param>
		/// <param name="size"></param>
		/// <returns></returns>
		public static Icon GetIcon(string path, int index, IconSize size)
		{
			System.IntPtr phiconLarge = IntPtr.Zero;
			System.IntPtr phiconSmall = IntPtr.Zero;
			try
			{
				// Extracts the icon at index in both sizes; only the handle matching size is used,
				// and both are destroyed in finally.
				Win32API.Shell32.ExtractIconEx(path, index, out phiconLarge, out phiconSmall, 1);
				if (size == IconSize.Small)
				{
					if (phiconSmall != IntPtr.Zero)
					{
						Icon icon = Icon.FromHandle( phiconSmall );
						// The finally block destroys the native handle after this return, so a new
						// Icon is built from the handle-backed one and that is what is returned.
						return new Icon( icon, icon.Size);
					}
				}
				else
				{
					if (phiconLarge != IntPtr.Zero)
					{
						Icon icon = Icon.FromHandle( phiconLarge );
						return new Icon( icon, icon.Size);
					}
				}
			}
			finally
			{
				if (phiconLarge != IntPtr.Zero)
				{
					Win32API.User32.DestroyIcon(phiconLarge);
				}
				if (phiconSmall != IntPtr.Zero)
				{
					Win32API.User32.DestroyIcon(phiconSmall);
				}
			}
			return null;
		}
		/// <summary>
		/// 拡張子単位のアイコンを取得
		/// </summary>
		/// <param name="path"></param>
		/// <param name="size"></param>
		/// <returns></returns>
		public static Icon GetFileAssociatedIcon(string path, IconSize size)
		{
			Win32API.SHFILEINFO info = new Win32API.SHFILEINFO();
			// Only SHGFI_ICON matters to the result; display name, type name and attributes are
			// filled into info but not read here. Without SHGFI_SMALLICON the shell supplies the
			// large icon.
			SHGFI flags =
				SHGFI.SHGFI_ICON
				| SHGFI.SHGFI_DISPLAYNAME
				| SHGFI.SHGFI_TYPENAME
				| SHGFI.SHGFI_ATTRIBUTES;

			if (size == IconSize.Small)
			{
				flags |= SHGFI.SHGFI_SMALLICON;
			}

			try
			{
				// A zero return means the shell could not resolve path, and the method falls
				// through to null.
				if (Win32API.Shell32.SHGetFileInfo(path, 0, ref info, (uint)System.Runtime.InteropServices.Marshal.SizeOf( typeof(Win32API.SHFILEINFO) ), flags) != IntPtr.Zero)
				{
					if (info.hIcon != System.IntPtr.Zero)
					{
						Icon icon = Icon.FromHandle( info.hIcon );
						return new Icon (icon, icon.Size);
					}
				}
			}
			finally
			{
				if (info.hIcon != System.IntPtr.Zero)
				{
					Win32API.User32.DestroyIcon(info.hIcon);
				}
			}
			return null;
		}
		/// <summary>
		/// システムのアイコンを取得（マイコンピュータなど）
		/// </summary>
		/// <param name="csidl"></param>
		/// <param name="size"></param>
		/// <returns></returns>
		public static Icon GetSpecialFolderAssociatedImage(CSIDL csidl, IconSize size)
		{
			Win32API.SHFILEINFO info = new Win32API.SHFILEINFO();
			SHGFI flags =
				SHGFI.SHGFI_ICON
				| SHGFI.SHGFI_DISPLAYNAME
				| SHGFI.SHGFI_TYPENAME
				| SHGFI.SHGFI_ATTRIBUTES
				| SHGFI.SHGFI_PIDL;

			if (size == IconSize.Small)
			{
				flags |= SHGFI.SHGFI_SMALLICON;
			}

			System.IntPtr pidl = System.IntPtr.Zero;
			try
			{
				// SHGFI_PIDL makes SHGetFileInfo treat this pidl as an item ID list instead of a
				// path string.
				Win32API.Shell32.SHGetSpecialFolderLocation(System.IntPtr.Zero, csidl, out pidl);
				if (Win32API.Shell32.SHGetFileInfo(pidl, 0, ref info, (uint)System.Runtime.InteropServices.Marshal.SizeOf(typeof(Win32API.SHFILEINFO)), flags) != IntPtr.Zero)
				{
					if (info.hIcon != System.IntPtr.Zero)
					{
						Icon icon = Icon.FromHandle( info.hIcon );
						return new Icon( icon, icon.Size);
					}
				}
			}
			finally
			{
				if (info.hIcon != System.IntPtr.Zero)
				{
					Win32API.User32.DestroyIcon(info.hIcon);
				}
				if (pidl != System.IntPtr.Zero)
				{
					// The PIDL was allocated by the shell, so it is released with the shell
					// allocator.
					GetSHMalloc().Free(pidl);
				}
			}
			return null;
		}
		/// <summary>
		/// システムのアイコンを取得する（2010/10/06現在、推薦方法）
		/// </summary>
		/// <param name="guid"></param>
		/// <param name="size"></param>
		/// <returns></returns>
		public static Icon GetSpecialFolderAssociatedImage(System.Guid guid, IconSize size)
		{
			// KF_FLAG_DONT_VERIFY lets a path come back even if the folder does not exist on disk.
			KnownFolderFlag flags = KnownFolderFlag.KF_FLAG_DONT_VERIFY | KnownFolderFlag.KF_FLAG_DONT_UNEXPAND | KnownFolderFlag.KF_FLAG_NO_ALIAS;

			System.IntPtr pszPath = System.IntPtr.Zero;
			try
			{
				Win32API.Shell32.SHGetKnownFolderPath(guid, flags, System.IntPtr.Zero, out pszPath);
				// The known folder's path goes to GetFileAssociatedIcon, so the result is the icon
				// the shell shows for that path.
				return GetFileAssociatedIcon(System.Runtime.InteropServices.Marshal.PtrToStringUni(pszPath), size);
			}
			finally
			{
				if (pszPath != System.IntPtr.Zero)
				{
					// SHGetKnownFolderPath allocates the string with the COM task allocator, so it
					// is freed here even when the icon lookup fails.
					System.Runtime.InteropServices.Marshal.FreeCoTaskMem(pszPath);
				}
			}
		}
		/// <summary>
		/// KnownFolderIdクラスから取得したものを利用
		/// </summary>
		/// <param name="enKnownFolderId"></param>
		/// <param name="size"></param>
		/// <returns></returns>
		public static Icon GetSpecialFolderAssociatedImage(KnownFolderId enKnownFolderId, IconSize size)
		{
			// A KnownFolderId missing from Win32API.KnownFolderIdDictionary returns null instead
			// of throwing KeyNotFoundException.
			if (Win32API.KnownFolderIdDictionary.ContainsKey(enKnownFolderId))
			{
				return GetSpecialFolderAssociatedImage(Win32API.KnownFolderIdDictionary[enKnownFolderId], size);
			}
			return null;
		}
	}
}
