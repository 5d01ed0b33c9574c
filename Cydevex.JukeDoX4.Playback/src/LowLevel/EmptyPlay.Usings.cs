using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using ZLogger;

using Reactive.Bindings;
using Reactive.Bindings.Extensions;

using Cydevex.Documents.DataModel;
using Cydevex.Documents.DataModel.Chapter;
using Cydevex.Documents.DataModel.Text;
using Cydevex.Extensions.System.Environment;
using Cydevex.JukeDoX;
using Cydevex.JukeDoX.Text;
using Cydevex.JukeDoX.Utilities;
using Cydevex.Voices.Playback;
using Cydevex.SourceGenerators.Disposable;

namespace Cydevex.JukeDoX4.Playback.LowLevel;
