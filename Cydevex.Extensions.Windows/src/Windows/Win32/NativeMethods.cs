using System.CodeDom.Compiler;
using System.Runtime.InteropServices;
using System.Runtime.Versioning;

namespace Windows.Win32;

[GeneratedCode(
	"Microsoft.Windows.CsWin32",
	"0.3.106+a37a0b4b70"
)]
internal class FreeLibrarySafeHandle : SafeHandle
{
	private static readonly nint INVALID_HANDLE_VALUE =
		new IntPtr(
			0
		);
	internal FreeLibrarySafeHandle() : base(
		INVALID_HANDLE_VALUE,
		true
	)
	{ }

	internal FreeLibrarySafeHandle(
		nint preexistingHandle,
		bool ownsHandle = true
	) : base(
		INVALID_HANDLE_VALUE,
		ownsHandle
	) => SetHandle(
		preexistingHandle
	);

	public override bool IsInvalid => handle.ToInt64() == 0;

	protected override bool ReleaseHandle() =>
		NativeMethods.FreeLibrary(
			(Windows.Win32.Foundation.HMODULE)handle
		);
}

[GeneratedCode(
	"Microsoft.Windows.CsWin32",
	"0.3.106+a37a0b4b70"
)]
internal static class NativeMethods
{
	[SupportedOSPlatform("windows5.1.2600")]
	internal static Windows.Win32.Foundation.BOOL FreeLibrary(
		Windows.Win32.Foundation.HMODULE hLibModule
	)
	{
		Marshal.SetLastSystemError(
			0
		);
		Windows.Win32.Foundation.BOOL __result = FreeLibraryNative(
			hLibModule
		);
		Marshal.SetLastPInvokeError(
			(int)Marshal.GetLastSystemError()
		);
		return __result;
	}

	[SupportedOSPlatform("windows5.0")]
	internal static Windows.Win32.Foundation.BOOL CloseHandle(
		Windows.Win32.Foundation.HANDLE hObject
	)
	{
		Marshal.SetLastSystemError(
			0
		);
		Windows.Win32.Foundation.BOOL __result = CloseHandleNative(
			hObject
		);
		Marshal.SetLastPInvokeError(
			(int)Marshal.GetLastSystemError()
		);
		return __result;
	}

	[SupportedOSPlatform("windows5.0")]
	[DllImport(
		"OLE32.dll",
		EntryPoint = "CoInitialize",
		ExactSpelling = true
	)]
	[DefaultDllImportSearchPaths(
		DllImportSearchPath.System32
	)]
	internal static extern unsafe Windows.Win32.Foundation.HRESULT CoInitialize(
		[Optional] void* pvReserved
	);

	[SupportedOSPlatform("windows5.0")]
	internal static unsafe Windows.Win32.Foundation.HRESULT CoInitialize() =>
		CoInitialize(
			null
		);

	[SupportedOSPlatform("windows5.0")]
	[DllImport(
		"OLE32.dll",
		EntryPoint = "CoTaskMemFree",
		ExactSpelling = true
	)]
	[DefaultDllImportSearchPaths(
		DllImportSearchPath.System32
	)]
	internal static extern unsafe void CoTaskMemFree(
		[Optional] void* pv
	);

	[SupportedOSPlatform("windows5.1.2600")]
	internal static unsafe FreeLibrarySafeHandle ShellExecute(
		Windows.Win32.Foundation.HWND hwnd,
		string lpOperation,
		string lpFile,
		string lpParameters,
		string lpDirectory,
		Windows.Win32.UI.WindowsAndMessaging.SHOW_WINDOW_CMD nShowCmd
	)
	{
		fixed ( char* lpDirectoryPtr = lpDirectory )
		fixed ( char* lpParametersPtr = lpParameters )
		fixed ( char* lpFilePtr = lpFile )
		fixed ( char* lpOperationPtr = lpOperation )
			return new FreeLibrarySafeHandle(
				(nint)ShellExecute(
					hwnd,
					(Windows.Win32.Foundation.PCWSTR)lpOperationPtr,
					(Windows.Win32.Foundation.PCWSTR)lpFilePtr,
					(Windows.Win32.Foundation.PCWSTR)lpParametersPtr,
					(Windows.Win32.Foundation.PCWSTR)lpDirectoryPtr,
					nShowCmd
				),
				true
			);
	}

	[SupportedOSPlatform("windows5.1.2600")]
	[DllImport(
		"SHELL32.dll",
		EntryPoint = "ShellExecuteW",
		ExactSpelling = true
	)]
	[DefaultDllImportSearchPaths(
		DllImportSearchPath.System32
	)]
	internal static extern Windows.Win32.Foundation.HINSTANCE ShellExecute(
		Windows.Win32.Foundation.HWND hwnd,
		Windows.Win32.Foundation.PCWSTR lpOperation,
		Windows.Win32.Foundation.PCWSTR lpFile,
		Windows.Win32.Foundation.PCWSTR lpParameters,
		Windows.Win32.Foundation.PCWSTR lpDirectory,
		Windows.Win32.UI.WindowsAndMessaging.SHOW_WINDOW_CMD nShowCmd
	);

	[SupportedOSPlatform("windows5.1.2600")]
	[DllImport(
		"SHELL32.dll",
		EntryPoint = "SHOpenFolderAndSelectItems",
		ExactSpelling = true
	)]
	[DefaultDllImportSearchPaths(
		DllImportSearchPath.System32
	)]
	internal static extern unsafe Windows.Win32.Foundation.HRESULT
		SHOpenFolderAndSelectItems(
			Windows.Win32.UI.Shell.Common.ITEMIDLIST* pidlFolder,
			uint cidl,
			[Optional] Windows.Win32.UI.Shell.Common.ITEMIDLIST** apidl,
			uint dwFlags
		);

	[SupportedOSPlatform("windows5.1.2600")]
	internal static unsafe Windows.Win32.Foundation.HRESULT SHOpenFolderAndSelectItems(
		in Windows.Win32.UI.Shell.Common.ITEMIDLIST pidlFolder,
		uint cidl,
		Windows.Win32.UI.Shell.Common.ITEMIDLIST** apidl,
		uint dwFlags
	)
	{
		fixed ( Windows.Win32.UI.Shell.Common.ITEMIDLIST* pidlFolderLocal = &pidlFolder )
			return SHOpenFolderAndSelectItems(
				pidlFolderLocal,
				cidl,
				apidl,
				dwFlags
			);
	}

	[SupportedOSPlatform("windows5.1.2600")]
	internal static unsafe Windows.Win32.Foundation.HRESULT SHParseDisplayName(
		string pszName,
		Windows.Win32.System.Com.IBindCtx* pbc,
		out Windows.Win32.UI.Shell.Common.ITEMIDLIST* ppidl,
		uint sfgaoIn,
		uint* psfgaoOut
	)
	{
		fixed ( Windows.Win32.UI.Shell.Common.ITEMIDLIST** ppidlLocal = &ppidl )
		fixed ( char* pszNamePtr = pszName )
			return SHParseDisplayName(
				(Windows.Win32.Foundation.PCWSTR)pszNamePtr,
				pbc,
				ppidlLocal,
				sfgaoIn,
				psfgaoOut
			);
	}

	[SupportedOSPlatform("windows5.1.2600")]
	[DllImport(
		"SHELL32.dll",
		EntryPoint = "SHParseDisplayName",
		ExactSpelling = true
	)]
	[DefaultDllImportSearchPaths(
		DllImportSearchPath.System32
	)]
	internal static extern unsafe Windows.Win32.Foundation.HRESULT SHParseDisplayName(
		Windows.Win32.Foundation.PCWSTR pszName,
		[Optional] Windows.Win32.System.Com.IBindCtx* pbc,
		Windows.Win32.UI.Shell.Common.ITEMIDLIST** ppidl,
		uint sfgaoIn,
		[Optional] uint* psfgaoOut
	);

	[DllImport(
		"KERNEL32.dll",
		ExactSpelling = true,
		EntryPoint = "FreeLibrary"
	)]
	internal static extern Windows.Win32.Foundation.BOOL FreeLibraryNative(
		Windows.Win32.Foundation.HMODULE hLibModule
	);

	[DllImport(
		"KERNEL32.dll",
		ExactSpelling = true,
		EntryPoint = "CloseHandle"
	)]
	internal static extern Windows.Win32.Foundation.BOOL CloseHandleNative(
		Windows.Win32.Foundation.HANDLE hObject
	);
}
