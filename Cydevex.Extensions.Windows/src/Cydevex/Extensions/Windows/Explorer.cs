/*
 * Shows paths in Windows Explorer by launching explorer.exe through the shell; a missing file
 * falls back to its folder, and a missing folder falls back one level to its Directory().
 */
using System.Diagnostics;

using Cydevex.Extensions.IO;

namespace Cydevex.Extensions.Windows;

public static class Explorer
{
	public static void Open(string path)
	{
		// A path that is neither an existing file nor an existing folder is ignored.
		if (File.Exists(path))
		{
			OpenFile(path);
		}
		else if (Directory.Exists(path))
		{
			OpenFolder(path);
		}
	}

	public static void OpenFolder(DirectoryPath directoryPath)
	{
		if (directoryPath.Exists() && directoryPath.ToString() is { } valueFolder)
		{
			ProcessStartInfo psi = new("explorer.exe", valueFolder)
			{
				UseShellExecute = true,
			};
			using var p = Process.Start(psi);
		}
		else
		{
			DirectoryPath fixedFolder = directoryPath.Directory();
			if (fixedFolder.Exists() && fixedFolder.ToString() is { } valueFixedFolder)
			{
				ProcessStartInfo psi = new("explorer.exe", valueFixedFolder)
				{
					UseShellExecute = true,
				};
				using var p = Process.Start(psi);
			}
		}
	}

	public static void OpenFile(FilePath filePath)
	{
		if (filePath.Exists() && filePath.ToString() is { } value)
		{
			// The /select, switch opens the containing folder with the file highlighted.
			ProcessStartInfo psi = new("explorer.exe", "/select," + value)
			{
				UseShellExecute = true,
			};
			using var p = Process.Start(psi);
		}
		else
		{
			var folder = filePath.Directory();
			OpenFolder(folder);
		}
	}
}
