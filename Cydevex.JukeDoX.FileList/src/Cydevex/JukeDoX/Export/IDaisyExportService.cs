/*
 * Offers two export procedures: one parameterized by a FileListItem and one taking no parameter.
 */
using Cydevex.Extensions.Modularity;
using Cydevex.JukeDoX.FileList;

namespace Cydevex.JukeDoX.Export;

/// <summary>
/// DAISY 2.02 形式で出力する機能を表します。
/// </summary>
public interface IDaisyExportService
{
    ParameterizedModelProcedure<FileListItem> ExportFile { get; }

    ModelProcedure ExportSelectedFile { get; }
}
