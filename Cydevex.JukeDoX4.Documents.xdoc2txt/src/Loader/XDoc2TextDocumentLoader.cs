/*
 * Offers files to the document loading pipeline and turns them into plain-text documents. A file
 * is offered only when the xdoc2txt library is available, the file exists, the library reports its
 * type as supported and the setting is not Disable. GetCompatibilityAsync decides whether, and at
 * what priority, this loader claims a path. Load then extracts the text for an origin it receives.
 * Both read the option's current value on every call, so a changed setting takes effect without
 * rebuilding the loader.
 */
using System.IO;
using Microsoft.Extensions.Options;
using Cydevex.Documents.DataModel;
using Cydevex.Documents.DataModel.Loading;
using Cydevex.Documents.xdoc2txt;
using Cydevex.Extensions.IO;
using Cydevex.Extensions.Location;
using Cydevex.JukeDoX4.Documents.xdoc2txt.Interop;
using Cydevex.JukeDoX4.Documents.xdoc2txt.Setting;
using System.Runtime.CompilerServices;

namespace Cydevex.JukeDoX4.Documents.xdoc2txt.Loader
{
    internal sealed class XDoc2TextDocumentLoader : IDocumentDataLoader
    {
        private readonly IOptionsMonitor<XDoc2TxtOption> _optionOwner;

        private readonly DllAutoLoader _dllAutoLoader;

        public XDoc2TextDocumentLoader(IOptionsMonitor<XDoc2TxtOption> optionOwner, DllAutoLoader dllAutoLoader)
        {
            _optionOwner = optionOwner;
            _dllAutoLoader = dllAutoLoader;
        }

        public ValueTask<DocumentDataCompatibilities> GetCompatibilityAsync(string path, CancellationToken cancellationToken)
        {
            // An empty compatibility set means this loader claims nothing, so other loaders can
            // still take the path.
            if (_dllAutoLoader.XDoc2Txt.Value is null)
            {
                return ValueTask.FromResult(new DocumentDataCompatibilities());
            }

            if (File.Exists(path) is false)
            {
                return ValueTask.FromResult(new DocumentDataCompatibilities());
            }

            if (XDoc2Txt.IsSupported(path) && _optionOwner.CurrentValue.Mode is not XDoc2TxtMode.Disable)
            {
                // Prefer gets the higher of the two priority values and any other enabled mode
                // gets the lower, so Prefer ranks this loader above its normal standing.
                var priority = _optionOwner.CurrentValue.Mode is XDoc2TxtMode.Prefer ? 8388608 : 4194304;
                return ValueTask.FromResult(new DocumentDataCompatibilities(new DocumentDataCompatibility(new DocumentOrigin(path), priority)));
            }
            else
            {
                return ValueTask.FromResult(new DocumentDataCompatibilities());
            }
        }

        public ValueTask<IDocumentData?> Load(DocumentOrigin documentOrigin, CancellationToken cancellationToken)
        {
            var xDoc2Txt = _dllAutoLoader.XDoc2Txt.Value;
            // Returns null instead of throwing when the library is not available.
            if (xDoc2Txt is null)
            {
                return ValueTask.FromResult<IDocumentData?>(null);
            }

            // The whole current option object goes to the extraction call, not just the mode.
            var text = xDoc2Txt.ExtractTextEx(documentOrigin.FilePath, _optionOwner.CurrentValue);

            return ValueTask.FromResult<IDocumentData?>(new PlainTextDocumentData(documentOrigin, text));
        }
    }
}
