using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using Cydevex.Documents.EPUB;
using Cydevex.Documents.EPUB3.Book;
using Cydevex.Documents.EPUB3.Package;

namespace Cydevex.Documents.EPUB3;

/// <summary>
/// EPUB3.xを開くためのクラスです。
/// </summary>
public static class Epub3
{
	/// <summary>
	/// EPUB3.xにサポートしているかを返します。
	/// </summary>
	/// <param name="file"></param>
	/// <returns></returns>
	public static bool IsSupported(string file)
		=> IsContained(file);

	/// <summary>
	/// EPUB3.xにサポートしているかを返します。
	/// </summary>
	/// <param name="file"></param>
	/// <param name="rootFilePath"></param>
	/// <returns></returns>
	public static bool IsSupported(string file, string rootFilePath)
		=> IsContained(file, rootFilePath);

	/// <summary>
	/// Only the file name is checked, case-insensitively; a ".zip" or ".epub" name says nothing
	/// about the archive's contents.
	/// </summary>
	public static bool IsSupportedExtension(string file)
	{
		if (Path.GetExtension(file).Equals(".zip", StringComparison.InvariantCultureIgnoreCase))
			return true;

		if (Path.GetExtension(file).Equals(".epub", StringComparison.InvariantCultureIgnoreCase))
			return true;

		return false;
	}

	/// <summary>
	/// EPUB3.xを含めているかを返します。
	/// </summary>
	/// <param name="file"></param>
	/// <returns></returns>
	public static bool IsContained(string file)
	{
		// Rejecting by extension first avoids opening arbitrary files as ZIP archives.
		if (!IsSupportedExtension(file))
			return false;

		// Any failure while opening or probing the archive, such as a corrupt or non-ZIP file, is
		// reported as false instead of thrown.
		try
		{
			using var zip = ZipFile.OpenRead(file);
			return IsContained(zip);
		}
		catch
		{
			return false;
		}
	}

	/// <summary>
	/// EPUB3.xを含めているかを返します。
	/// </summary>
	/// <param name="file"></param>
	/// <param name="rootFilePath"></param>
	/// <returns></returns>
	public static bool IsContained(string file, string rootFilePath)
	{
		if (!IsSupportedExtension(file))
			return false;

		try
		{
			using var zip = ZipFile.OpenRead(file);
			return IsContained(zip, rootFilePath);
		}
		catch
		{
			return false;
		}
	}

	/// <summary>
	/// EPUB3.xを含めているかを返します。
	/// </summary>
	/// <param name="zip"></param>
	public static bool IsContained(ZipArchive zip)
	{
		var versions = Epub.DetectVersion(zip);
		return versions.Any(x => x.Version is EpubVer.Ver3);
	}

	/// <summary>
	/// EPUB3.xを含めているかを返します。
	/// </summary>
	/// <param name="zip"></param>
	/// <param name="rootFilePath"></param>
	public static bool IsContained(ZipArchive zip, string rootFilePath)
	{
		var versions = Epub.DetectVersion(zip);
		// Matches only a root file whose full path equals rootFilePath exactly, so case or
		// separator differences give false.
		return versions.Any(x => x.Version is EpubVer.Ver3 && x.RootFile.FullPath == rootFilePath);
	}

	/// <summary>
	/// ファイルからEPUB3.xとして読み込みます。サポートしていない場合は<see cref="IOException"/>になります。
	/// </summary>
	/// <param name="path"></param>
	/// <returns></returns>
	public static IEpub3Package Open(string path)
	{
		// Uses the check without a root file path, so any EPUB 3 root file in the archive is
		// enough to pass.
		if (IsSupported(path))
			return OpenFile(path);

		throw new IOException();
	}

	/// <summary>
	/// ファイルからEPUB3.xとして読み込みます。
	/// </summary>
	/// <param name="file"></param>
	public static IEpub3Package OpenFile(string file)
	{
		// The archive is disposed when this method returns, so the returned package must not rely
		// on reading from it afterwards.
		using var zip = ZipFile.OpenRead(file);
		return OpenZip(zip);
	}

	/// <summary>
	/// ZipArchiveからEPUB3.xとして読み込みます。
	/// </summary>
	/// <param name="zip"></param>
	public static IEpub3Package OpenZip(ZipArchive zip)
		=> new ZippedEpub3Package(zip);

	/// <summary>
	/// ファイルからEPUB3.xのBookとして読み込みます。
	/// </summary>
	/// <param name="file"></param>
	/// <param name="rootPath"></param>
	public static IEpub3Book OpenBook(string file, string rootPath)
	{
		// The archive is not disposed here because the returned book keeps reading from it.
		var zip = ZipFile.OpenRead(file);
		return new Epub3Book(zip, rootPath);
	}
}
