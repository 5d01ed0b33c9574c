/*
 * Reports the EPUB version of each package document listed in an archive's META-INF/container.xml.
 * The path overload checks the extension, opens the zip and materializes the results before the
 * archive is disposed. The zip overload lazily reads the root files and classifies each package's
 * version.
 */
using System.IO.Compression;
using Cydevex.Documents.EPUB.OCF;
using Cydevex.Documents.OPF;

namespace Cydevex.Documents.EPUB;

/// <summary>
/// Entry point for EPUB library!
/// </summary>
public static class Epub
{
	public static IEnumerable<EpubInfo> DetectVersion(string @file)
	{
		if (!IsEpubFile(@file)) return Enumerable.Empty<EpubInfo>();

		using ZipArchive zip = ZipFile.OpenRead(@file);

		// ToArray forces the lazy iterator to run now, before the using block disposes the archive
		// it reads from.
		return DetectVersion(zip).ToArray();
	}

	public static bool IsEpubFile(string @file)
	{
		// Only the extension is checked, so a ".zip" file with any content passes.
		if (Path.GetExtension(@file).Equals(".zip", StringComparison.InvariantCultureIgnoreCase))
			return true;

		if (Path.GetExtension(@file).Equals(".epub", StringComparison.InvariantCultureIgnoreCase))
			return true;

		return false;
	}

	public static IEnumerable<EpubInfo> DetectVersion(ZipArchive zip)
	{
		ZipArchiveEntry? entry = zip.GetEntry("META-INF/container.xml");
		if (entry == null) yield break;

		using Stream documentStream = entry.Open();
		IEnumerable<OcfRootFile> rootFiles = Ocf.GetRootFiles(documentStream);
		foreach (OcfRootFile rootFile in rootFiles)
		{
			ZipArchiveEntry? contentDocumentEntry = zip.GetEntry(rootFile.FullPath);
			// A root file whose path has no archive entry, or whose version is null, yields
			// nothing, so results can be fewer than root files.
			if (contentDocumentEntry is null) continue;

			using Stream contentDocumentStream = contentDocumentEntry.Open();
			string? version = Opf.GetVersion(contentDocumentStream);

			if (version is not null)
			{
				switch (version)
				{
					// The prefix decides the case: "2.0" gives Ver2, "3.0" gives Ver3, "1.0" gives
					// Unknown.
					case { } when version.StartsWith("2"):
						yield return new EpubInfo(rootFile, EpubVer.Ver2);
						break;
					case { } when version.StartsWith("3"):
						yield return new EpubInfo(rootFile, EpubVer.Ver3);
						break;
					default:
						yield return new EpubInfo(rootFile, EpubVer.Unknown);
						break;
				}
			}
		}
	}
}
