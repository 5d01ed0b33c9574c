/*
 * Holds the current PptxDocumentLoadSetting in a JsonSettingRegistry-backed OptionsOwner; the
 * attribute marks the setting's CurrentValue for the partial class's generated members.
 */
using System.Collections.Immutable;

using Cydevex.Extensions.Options;

using Cydevex.SourceGenerators.Options;

namespace Cydevex.JukeDoX4.Documents.Pptx;

[RecordObservableMember(typeof(PptxDocumentLoadSetting), "CurrentValue")]
public sealed partial class PptxDocumentLoadSettingOwner : OptionsOwner<PptxDocumentLoadSetting>
{
    public PptxDocumentLoadSettingOwner(JsonSettingRegistry settingRegistry) : base(settingRegistry)
    { }
}
