/*
 * Writes a wave stream, from its current position to the end, to a file in a folder on the
 * desktop, then puts the position back. Because the method is marked Conditional DEBUG, calls to
 * it are removed from builds without that symbol.
 */
using NAudio.Wave;
using Cydevex.Extensions.IO;

namespace Cydevex.Extensions.Audio.Wave;

[System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE1006:命名スタイル", Justification = "<保留中>")]
internal static class WaveStreamDump
{
    [System.Diagnostics.Conditional("DEBUG")]
    public static void Dump(WaveStream ws, string folder)
    {
        var currentPosition = ws.Position;
        var dumpDirPath = Directory.CreateDirectory(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Desktop), folder)).FullName.AsDirectoryPath();
        var dumpFile = dumpDirPath.GetFile("dumpWave.wav").EnsureNotExists();
        using (var fs = File.Create(dumpFile.GetWritePathOrThrow()))
        {
            WaveFileWriter.WriteWavFileToStream(fs, ws);
            // Writing consumes the stream, so the saved position is restored; if the write throws,
            // the position stays wherever the write stopped.
            ws.Position = currentPosition;
        }
    }
}
