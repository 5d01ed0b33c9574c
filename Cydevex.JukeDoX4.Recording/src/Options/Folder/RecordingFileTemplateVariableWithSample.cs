/*
 * Pairs a template variable with one unit so its sample text is computed lazily and cached.
 */
namespace Cydevex.JukeDoX4.Recording.Options.Folder;

public sealed record RecordingFileTemplateVariableWithSample(RecordingFileTemplateVariable Variable, RecordingUnit Source)
{
    public string Sample => _sample.Value;
    private readonly Lazy<string> _sample = new(() => Variable.Func.Invoke(Source));
}
