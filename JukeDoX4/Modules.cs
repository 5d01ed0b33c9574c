using Cydevex.JukeDoX4.Auth;
using Cydevex.JukeDoX4.Documents;
using Cydevex.JukeDoX4.Documents.xdoc2txt;
using Cydevex.JukeDoX4.Edit.DataGrid;
using Cydevex.JukeDoX4.Edit.TextEditor;
using Cydevex.JukeDoX4.Exports.Daisy;
using Cydevex.JukeDoX4.Playback;
using Cydevex.JukeDoX4.Recording;
using Cydevex.JukeDoX4.Tags;
using Cydevex.JukeDoX4.Translation.Azure;
using Cydevex.JukeDoX4.Voices;
using Cydevex.JukeDoX4.Voices.Azure;
using Cydevex.JukeDoX4.Voices.FS;
using Cydevex.JukeDoX4.Voices.HitVoice;
using Prism.Modularity;

namespace Cydevex.JukeDoX4;

/// <summary>
/// アプリケーションが読み込むモジュールの一覧を表します。
/// </summary>
internal static class Modules
{
    /// <summary>
    /// 読み込むモジュールを登録順に作成します。
    /// </summary>
    public static IModule[] Create() =>
    [
        new AuthModule(),
        new DocumentModule(),
        new XDoc2TextModule(),
        new TagModule(),
        new VoicesModule(),
        new AzureTranslationModule(),
        new AzureVoiceModule(),
        new FsVoiceModule(),
        new HitVoiceModule(),
        new TextEditModule(),
        new DataGridEditModule(),
        new PlaybackModule(),
        new RecordingModule(),
        new DaisyExportModule(),
    ];
}
