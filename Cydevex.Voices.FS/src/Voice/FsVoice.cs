/*
 * Describes one installed Japanese voice: name, description, sample rate and the paths of the
 * three dictionary files it needs. Name is its identity, because Id, IdText and DisplayName all
 * return it.
 */
using Cydevex.Extensions.Languages;
using Cydevex.Voices;

namespace Cydevex.Voices.FS.Voice;

public sealed record FsVoice : IVoice, IVoiceId<string>
{
    public const string Engine = "個人向け高品質日本語音声";

    public FsVoice(string name, string description, int sampleRate, string langDic, string waveDic, string prosDb)
    {
        Name = name;
        Description = description;
        SampleRate = sampleRate;
        LangDic = langDic;
        WaveDic = waveDic;
        ProsDb = prosDb;
        // Language has no setter or init accessor, so it can only be assigned here.
        Language = KnownLanguageTags.Japanese;
    }

    public string Name { get; init; }

    public string Description { get; init; }

    public int SampleRate { get; init; }

    public string LangDic { get; init; }

    public string WaveDic { get; init; }

    public string ProsDb { get; init; }

    public string DisplayName => Name;

    public LanguageTag Language { get; }

    public string DisplayEngineName => Engine;

    public string IdText => Id;

    public int EnginePriority { get; } = 1;

    public bool IsEmbedded { get; } = true;

    /// <summary>
    /// Never assigned, so it is always false.
    /// </summary>
    public bool IsCloud { get; }

    /// <summary>
    /// string.Equals is ordinal and case-sensitive, and it compares against Name only.
    /// </summary>
    public bool Is(string nameOrId) => Name.Equals(nameOrId);

    public string Id => Name;
}
