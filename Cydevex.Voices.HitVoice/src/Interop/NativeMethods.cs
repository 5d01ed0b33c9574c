/*
 * Declares kernel32 bindings for loading a native library at runtime, finding its exported
 * functions by name, and releasing it. LoadLibrary gives a module handle, or zero on failure. That
 * handle goes to GetProcAddress, which gives a function pointer or zero, and later to FreeLibrary
 * to release the module.
 */
using System.Runtime.InteropServices;
namespace Cydevex.Voices.HitVoice.Interop;

/// <summary>
/// Export names are sent as ANSI with best-fit mapping turned off, so an unmappable character
/// throws instead of being changed quietly.
/// </summary>
internal static class NativeMethods
	{
	/// <summary>
	/// Dllを動的なロードする。成功すれば参照値、失敗すればゼロ
	/// </summary>
	/// <param name="lpFileName"></param>
	/// <returns></returns>
	[DllImport("kernel32", EntryPoint = "LoadLibrary", CharSet = CharSet.Auto, BestFitMapping = false, ThrowOnUnmappableChar = true)]
	public static extern IntPtr LoadLibrary([MarshalAs(UnmanagedType.LPTStr)] string lpFileName);
	/// <summary>
	/// Dllを動的に読み込んだメソッド参照子を取得する。成功すれば参照値、失敗すればゼロ
	/// </summary>
	/// <param name="hModule"></param>
	/// <param name="lpProcName"></param>
	/// <returns></returns>
	[DllImport("kernel32", EntryPoint = "GetProcAddress", ExactSpelling = true, CharSet = CharSet.Ansi, BestFitMapping = false, ThrowOnUnmappableChar = true)]
	public static extern IntPtr GetProcAddress(IntPtr hModule, [MarshalAs(UnmanagedType.LPStr)] string lpProcName);
	/// <summary>
	/// Dllを解放する。成功したら真、失敗したら偽
	/// </summary>
	/// <param name="hModule"></param>
	/// <returns></returns>
	[DllImport("kernel32", EntryPoint = "FreeLibrary", ExactSpelling = true)]
	[return: MarshalAs(UnmanagedType.Bool)]
	public static extern bool FreeLibrary(IntPtr hModule);
	}
