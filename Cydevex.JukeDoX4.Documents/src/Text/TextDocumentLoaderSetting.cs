/*
 * Immutable settings record for loading text documents, holding one flag fixed at initialization.
 */
using Cydevex.Extensions.WPF.ViewModels;
using Cydevex.SourceGenerators.Disposable;
using Cydevex.SourceGenerators.Logging;
using System.Text.Json.Serialization;

namespace Cydevex.JukeDoX4.Documents.Text;

public sealed record TextDocumentLoaderSetting
{
    public bool AllowOverWrite { get; init; }
}
