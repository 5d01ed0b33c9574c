/*
 * Implements IShell by forwarding folder and file requests unchanged to Explorer.
 */
using Cydevex.Extensions.Interaction;
using Cydevex.Extensions.IO;

namespace Cydevex.Extensions.Windows;

public sealed class Shell : IShell
{
	public void OpenFolder(DirectoryPath directoryPath)
	{
		Explorer.OpenFolder(directoryPath);
	}

	public void OpenFile(FilePath filePath)
	{
		Explorer.OpenFile(filePath);
	}
}
