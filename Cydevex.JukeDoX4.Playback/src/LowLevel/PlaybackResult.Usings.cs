using Cydevex.Documents.DataModel.Chapter.Nodes.Visuals;
using Cydevex.Extensions.Collections.Bidimensional;
using Cydevex.JukeDoX;
using Cydevex.JukeDoX.Compatibility;
using Cydevex.JukeDoX.FileList;
using Cydevex.JukeDoX.FileList.Records;
using Cydevex.JukeDoX4.Playback.LowLevel.FileList;
