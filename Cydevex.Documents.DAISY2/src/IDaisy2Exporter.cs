/*
 * Exposes an observable flag for export availability and an export call.
 */
using Cydevex.Documents.DataModel;
using Reactive.Bindings;

namespace Cydevex.Documents.DAISY2;

public interface IDaisy2Exporter
{
    IReadOnlyReactiveProperty<bool> CanExport { get; }

    void Export(IDocumentData documentData);
}
