/*
 * Holds the Daisy export defaults: a "daisy" folder under the user's Documents, the current OS
 * user name as creator, and both finish options on. The init-only properties let callers replace
 * any default through an object initializer or `with`.
 */
using System;
using System.IO;

using Cydevex.Extensions.IO;

namespace Cydevex.JukeDoX4.Exports.Daisy
{
    public sealed record DaisyExportSetting
    {
        public DaisyExportSetting() => (SaveFolderBase, DefaultCreator, DefaultCloseDialogOnFinish, DefaultOpenExplorerOnFinish) = (Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "daisy"), Environment.UserName, true, true);

        public DirectoryPath SaveFolderBase { get; init; }

        public string DefaultCreator { get; init; }
        public bool DefaultCloseDialogOnFinish { get; init; }
        public bool DefaultOpenExplorerOnFinish { get; init; }
    }
}
