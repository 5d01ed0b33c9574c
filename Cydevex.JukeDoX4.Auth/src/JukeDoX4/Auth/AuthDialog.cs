using Cydevex.Extensions.IO;
using Cydevex.Extensions.Linq;
using Cydevex.Extensions.WPF.Dialogs;
using Cydevex.Extensions.Windows.Dialogs;
using Cydevex.JukeDoX4.Authentication;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System;

#if !NET7_0_OR_GREATER
using Microsoft.Win32;
#else
using Ookii.Dialogs.Wpf;
#endif

namespace Cydevex.JukeDoX4.Auth;

/// <summary>
/// 認証・証明書入手ダイアログ
/// </summary>
public sealed class AuthDialog : IAuthDialog
{
    public FilePath? SaveOfflineRequestDialog()
    {
        var filePath = WpfFileDialog.ShowSaveFileDialog(dialog =>
        {
            // 初期では、デスクトップを表示 
            var desktop = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
            var dateTime = DateTime.Now.ToString("yyyyMMdd") + ".oar";
            var filter = Path.Combine(desktop, dateTime);
            dialog.InitialDirectory = desktop;
            dialog.FileName = filter;
            dialog.CreatePrompt = false;
            dialog.OverwritePrompt = true;
            dialog.Filter = new DialogFilter("オフライン認証請求ファイル", "*.oar").Filter;
            dialog.DefaultExt = ".oar";
            dialog.AddExtension = true;
        });

        return filePath is not null ? (FilePath)filePath : null;
    }

    public FilePath? ShowOfflineResponse()
    {
        var filePath = WpfFileDialog.ShowOpenFileDialog(dialog =>
        {
            // 初期では、デスクトップを表示 
            var desktop = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
            var dateTime = DateTime.Now.ToString("yyyyMMdd") + ".oar";
            var filter = Path.Combine(desktop, dateTime);
            dialog.InitialDirectory = desktop;
            dialog.FileName = filter;
            dialog.CheckFileExists = true;
            dialog.Filter = new DialogFilter("オフライン認証ファイル", "*.ofa").Filter;
        });

        return filePath is not null ? (FilePath)filePath : null;
    }
    public void ShowResult(bool success, IReadOnlyList<string> errors)
    {
        var instruction = success ? "認証が完了しました。" : "認証に失敗しました。";
        var content = errors.JoinString("\r\n");
        WpfFileDialog.ShowInformationTaskDialog(instruction, content, "情報");
    }
}
