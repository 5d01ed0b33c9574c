/*
 * Owns the XDoc2TxtOption settings and hands the JSON setting registry to the OptionsOwner base;
 * this class declares no members of its own.
 */
using Cydevex.Documents.DataModel.Loading;
using Cydevex.Documents.xdoc2txt;
using Cydevex.Extensions.Location;
using Cydevex.Extensions.Options;
using Cydevex.SourceGenerators.Options;

namespace Cydevex.JukeDoX4.Documents.xdoc2txt.Setting
{
    [RecordObservableMember(typeof(XDoc2TxtOption))]
    public sealed partial class XDoc2TxtOptionOwner : OptionsOwner<XDoc2TxtOption>
    {
        public XDoc2TxtOptionOwner(JsonSettingRegistry settingRegistry) : base(settingRegistry)
        {
        }
    }
}
