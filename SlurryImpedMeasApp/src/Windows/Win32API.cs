/*
 * Declares the Shell32 and User32 entry points, the COM IMalloc interface and the struct and enums
 * used to get file icons, display names, special-folder locations and known-folder paths. The
 * enums carry the native flag and CSIDL values. KnownFolderIdDictionary maps the managed
 * KnownFolderId names to the FOLDERID GUIDs that SHGetKnownFolderPath takes.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Windows {
	/// <summary>
	/// Win32 API (Shell32 / User32) の宣言。IconFunction が使うものだけ。
	/// </summary>
	public static class Win32API {
		/// <summary>
		/// シェルのメモリアロケータ (COM IMalloc)。
		/// vtable の順序どおりに、Free までを宣言する。
		/// </summary>
		[ComImport]
		[Guid("00000002-0000-0000-C000-000000000046")]
		[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
		public interface IMalloc {
			/// <summary>
			/// PreserveSig returns each native result as is, and the methods must keep this order
			/// because COM calls them by vtable slot.
			/// </summary>
			[PreserveSig]
			IntPtr Alloc(UIntPtr cb);
			[PreserveSig]
			IntPtr Realloc(IntPtr pv, UIntPtr cb);
			[PreserveSig]
			void Free(IntPtr pv);
		}

		/// <summary>
		/// SHGetFileInfo の結果
		/// </summary>
		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
		public struct SHFILEINFO {
			public IntPtr hIcon;
			public int iIcon;
			public uint dwAttributes;
			/// <summary>
			/// The fixed lengths must match the native struct, so that the marshalled size passed
			/// as cbFileInfo is right.
			/// </summary>
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
			public string szDisplayName;
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 80)]
			public string szTypeName;
		}

		public static class Shell32 {
			[DllImport("shell32.dll")]
			public static extern int SHGetMalloc(out IMalloc ppMalloc);

			[DllImport("shell32.dll", CharSet = CharSet.Unicode)]
			public static extern int ExtractIconEx(string lpszFile, int nIconIndex, out IntPtr phiconLarge, out IntPtr phiconSmall, int nIcons);

			[DllImport("shell32.dll", CharSet = CharSet.Unicode)]
			public static extern IntPtr SHGetFileInfo(string pszPath, uint dwFileAttributes, ref SHFILEINFO psfi, uint cbFileInfo, SHGFI uFlags);

			/// <summary>
			/// The pidl overload serves items without a file path, such as those from
			/// SHGetSpecialFolderLocation, and is used together with SHGFI_PIDL.
			/// </summary>
			[DllImport("shell32.dll", CharSet = CharSet.Unicode)]
			public static extern IntPtr SHGetFileInfo(IntPtr pidl, uint dwFileAttributes, ref SHFILEINFO psfi, uint cbFileInfo, SHGFI uFlags);

			[DllImport("shell32.dll")]
			public static extern int SHGetSpecialFolderLocation(IntPtr hwndOwner, CSIDL nFolder, out IntPtr ppidl);

			/// <summary>
			/// LPStruct passes the Guid by reference, as the native call expects. The returned path
			/// string is allocated by the shell and must be freed by the caller.
			/// </summary>
			[DllImport("shell32.dll")]
			public static extern int SHGetKnownFolderPath([MarshalAs(UnmanagedType.LPStruct)] Guid rfid, KnownFolderFlag dwFlags, IntPtr hToken, out IntPtr ppszPath);
		}

		public static class User32 {
			/// <summary>
			/// Icon handles from ExtractIconEx or from SHGetFileInfo with SHGFI_ICON belong to the
			/// caller and are released here.
			/// </summary>
			[DllImport("user32.dll")]
			public static extern bool DestroyIcon(IntPtr hIcon);
		}

		/// <summary>
		/// KnownFolderId と FOLDERID の対応
		/// </summary>
		public static readonly IDictionary<KnownFolderId, Guid> KnownFolderIdDictionary = new Dictionary<KnownFolderId, Guid> {
			{ KnownFolderId.ComputerFolder, new Guid("0AC0837C-BBF8-452A-850D-79D08E667CA7") },
			{ KnownFolderId.Desktop, new Guid("B4BFCC3A-DB2C-424C-B029-7FE99A87C641") },
			{ KnownFolderId.Documents, new Guid("FDD39AD0-238F-46AF-ADB4-6C85480369C7") },
			{ KnownFolderId.Downloads, new Guid("374DE290-123F-4565-9164-39C4925E467B") },
		};
	}

	/// <summary>
	/// SHGetFileInfo のフラグ
	/// </summary>
	[Flags]
	public enum SHGFI : uint {
		SHGFI_SMALLICON = 0x000000001,
		SHGFI_PIDL = 0x000000008,
		SHGFI_ICON = 0x000000100,
		SHGFI_DISPLAYNAME = 0x000000200,
		SHGFI_TYPENAME = 0x000000400,
		SHGFI_ATTRIBUTES = 0x000000800,
	}

	/// <summary>
	/// 特殊フォルダ (SHGetSpecialFolderLocation)
	/// </summary>
	public enum CSIDL : int {
		CSIDL_DESKTOP = 0x0000,
		CSIDL_PERSONAL = 0x0005,
		CSIDL_DRIVES = 0x0011,
	}

	/// <summary>
	/// SHGetKnownFolderPath のフラグ
	/// </summary>
	[Flags]
	public enum KnownFolderFlag : uint {
		KF_FLAG_NO_ALIAS = 0x00001000,
		KF_FLAG_DONT_UNEXPAND = 0x00002000,
		KF_FLAG_DONT_VERIFY = 0x00004000,
	}

	/// <summary>
	/// 既知フォルダ (Win32API.KnownFolderIdDictionary のキー)
	/// </summary>
	public enum KnownFolderId {
		ComputerFolder,
		Desktop,
		Documents,
		Downloads,
	}
}
