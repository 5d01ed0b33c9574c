/*
 * Bundles everything one playback run needs: the file-list item and chapter, the visual support
 * services, the audio data factory and plans, the paragraph factory, the options, an optional
 * speaker and two flags. All values are set once in the constructor. AudioDataFactory, AudioPlans
 * and SpeakerIndex also have init accessors, so an object initializer can replace them when an
 * instance is created.
 */
using System.Runtime.CompilerServices;
using Cydevex.Documents.DataModel.Chapter;
using Cydevex.JukeDoX;
using Cydevex.JukeDoX.FileList;
using Cydevex.JukeDoX.FileList.Records;
using Cydevex.JukeDoX4.Documents;
using Cydevex.JukeDoX4.Playback.ListLike;
using Cydevex.JukeDoX4.Playback.LowLevel.FileList;
using Cydevex.Voices.Playback;

namespace Cydevex.JukeDoX4.Playback.LowLevel;

public sealed class PlayParameter
{
    /// <summary>
    /// isReadingTitle defaults to true, so callers that omit it get the opening dummy entry. The
    /// other arguments are stored exactly as given, with no null checks.
    /// </summary>
    public PlayParameter(
        FileListItem fileListItem,
        IChapterLike chapter,
        ListLikeContext listLikeContext,
        IPlayVisualSupportService playVisualSupportService,
        IVisualDataSupportService visualDataSupportService,
        AudioDataFactory audioDataFactory,
        IReadOnlyList<IAudioPlan> audioPlans,
        bool isFileListRefreshRequired,
        IParagraphFactory paragraphFactory,
        JukeDoXPlaybackOptions playbackOptions,
        int? speakerIndex,
        bool isReadingTitle = true
        )
    {
        FileListItem = fileListItem;
        Chapter = chapter;
        ListLikeContext = listLikeContext;
        PlayVisualSupportService = playVisualSupportService;
        VisualDataSupportService = visualDataSupportService;
        // Supplies the character interval, the minimum display time and the reading-unit factory
        // used while units are shown.
        PlaybackOptions = playbackOptions;
        
        AudioDataFactory = audioDataFactory;
        AudioPlans = audioPlans;

        IsFileListRefreshRequired = isFileListRefreshRequired;
        ParagraphFactory = paragraphFactory;
        SpeakerIndex = speakerIndex;
        IsReadingTitle = isReadingTitle;
    }
    
    public FileListItem FileListItem { get; }
    
    public IChapterLike Chapter{ get; }
    public ListLikeContext ListLikeContext { get; }
    public IPlayVisualSupportService PlayVisualSupportService { get; }
    public IVisualDataSupportService VisualDataSupportService { get; }
    public JukeDoXPlaybackOptions PlaybackOptions { get; }
    
    /// <summary>
    /// 必要に応じ、上位でIReadingUnitの作成前にAudioDataに対して何かをやりたい場合のファクトリ
    /// </summary>
    public AudioDataFactory AudioDataFactory { get; init; }
    
    /// <summary>
    /// 必要に応じ、上位でIReadingUnitの作成前にIAudioPlanに対して何かをやりたい場合のリスト
    /// </summary>
    public IReadOnlyList<IAudioPlan> AudioPlans { get; init; }
    
    /// <summary>
    /// FileList に対して、Namesの更新を行うかどうかを決める
    /// </summary>
    public bool IsFileListRefreshRequired { get; }
    
    /// <summary>
    /// 必要に応じてパラグラフを作成するためのファクトリ
    /// あえて与えなければ、ひとつのセンテンスが与えられるいわばDummyファクトリ
    /// 上位でページ分割などをしたい場合に利用される
    /// </summary>
    public IParagraphFactory? ParagraphFactory { get;  }
    
    /// <summary>
    /// Nullable. A null is stored as given, and no default speaker is chosen here.
    /// </summary>
    public int? SpeakerIndex { get; init; }
    
    /// <summary>
    /// FileList に30x(as1)などの開始用のダミーを入力するかどうかを決める (as2 の場合には入力される。)
    /// </summary>
    public bool IsReadingTitle { get; }

}
