using Cydevex.Extensions.Options;
using Cydevex.SourceGenerators.Options;

namespace Cydevex.JukeDoX4.Documents.Text;

[RecordObservableMember(typeof(TextDocumentLoaderSetting))]
public sealed partial class TextDocumentLoaderSettingOwner(JsonSettingRegistry settingRegistry) : OptionsOwner<TextDocumentLoaderSetting>(settingRegistry)
{
}
