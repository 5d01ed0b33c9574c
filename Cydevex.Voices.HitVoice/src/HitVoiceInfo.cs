using Cydevex.Extensions.Languages;
using Cydevex.Voices.HitVoice.Settings;

namespace Cydevex.Voices.HitVoice;

/// <summary>
/// HIT-VOICE 話者の情報を表すレコードです。
/// </summary>
public sealed record HitVoiceInfo : IVoice, IVoiceId<int> {
	/// <summary>
	/// レガシーエンジン名を表す文字列です。
	/// </summary>
	public const string Engine = "法人向け日本語音声";

	/// <summary>
	/// v4 エンジン名を表す文字列です。
	/// </summary>
	public const string EngineV4 = "法人向け超高品質日本語音声";

	/// <summary>
	/// v3 エンジン名を表す文字列です。
	/// </summary>
	public const string EngineV3 = "法人向け高品質日本語音声";

	/// <inheritdoc/>
	public VoiceKind EngineType => VoiceKind.Hit;

	/// <summary>
	/// <see cref="HitVoiceInfo"/> クラスのインスタンスを初期化します。
	/// </summary>
	/// <param name="kind">HIT-VOICE 話者の識別子値です。</param>
	/// <param name="name">HIT-VOICE 話者の名前です。</param>
	/// <param name="fileName">HIT-VOICE 話者の音声モデルファイル名です。</param>
	/// <param name="standardTypeNumber">HIT-VOICE 標準話者の番号を表す整数値です。</param>
	/// <param name="isCompact">コンパクト版の形式かどうかを示す真偽値です。</param>
	public HitVoiceInfo(int kind, string name, string fileName, int standardTypeNumber, bool isCompact) {
		// The three-argument overload passes kind again as StandardTypeNumber and false for
		// IsCompact.
		Kind = kind;
		Name = name;
		FileName = fileName;
		StandardTypeNumber = standardTypeNumber;
		IsCompact = isCompact;
	}

	/// <inheritdoc cref="HitVoiceInfo(int, string, string, int, bool)"/>
	/// <param name="kind"><inheritdoc cref="HitVoiceInfo(int, string, string, int, bool)"/></param>
	/// <param name="name"><inheritdoc cref="HitVoiceInfo(int, string, string, int, bool)"/></param>
	/// <param name="fileName"><inheritdoc cref="HitVoiceInfo(int, string, string, int, bool)"/></param>
	public HitVoiceInfo(int kind, string name, string fileName) : this(kind, name, fileName, kind, false) { }

	/// <summary>
	/// HIT-VOICE 話者の識別子値です。
	/// </summary>
	public int Kind { get; init; }

	/// <summary>
	/// HIT-VOICE 話者の名前です。
	/// </summary>
	public string Name { get; init; } = "";

	/// <summary>
	/// HIT-VOICE 話者の音声モデルファイル名です。
	/// </summary>
	public string FileName { get; init; } = "";

	/// <summary>
	/// HIT-VOICE 標準話者の番号を表す整数値です。
	/// </summary>
	public int StandardTypeNumber { get; init; }

	/// <summary>
	/// コンパクト版の形式かどうかを示す真偽値です。
	/// </summary>
	public bool IsCompact { get; init; }

	/// <summary>
	/// 優先順位を表す整数値です。
	/// </summary>
	public int Priority {
		get {
			var k = Kind;
			// Only v4 kinds keep their own value as priority, while every other kind is pushed up
			// by 10000 so it sorts after them. For example, a non-v4 kind 3 gives priority 10003.
			return HitVoiceKind.IsV4Kind(k) ? k : Kind + 10000;
		}
	}

	/// <summary>
	/// v3 音声話者かどうかを表す値です。
	/// </summary>
	public bool IsV3 => !HitVoiceKind.IsV4Kind(Kind);

	/// <summary>
	/// v4 音声話者かどうかを表す値です。
	/// </summary>
	public bool IsV4 => HitVoiceKind.IsV4Kind(Kind);

	/// <summary>
	/// ネイティブの話者識別子を取得します。
	/// </summary>
	public int NativeKind => IsV3 ? Kind : HitVoiceKind.ToV4NativeKind(Kind);

	/// <inheritdoc/>
	public string DisplayName => Name;

	/// <inheritdoc/>
	public string IdText => Name;

	/// <inheritdoc/>
	public LanguageTag Language { get; } = KnownLanguageTags.Japanese;

	/// <inheritdoc/>
	public int EnginePriority { get; }

	/// <inheritdoc/>
	public bool IsEmbedded { get; } = true;

	/// <inheritdoc/>
	public bool IsCloud { get; }

	/// <inheritdoc/>
	public string DisplayEngineName => IsV4 ? EngineV4 : EngineV3;

	/// <summary>
	/// 指定された識別子と現在の識別子が等しいかどうかを示す値を返します。
	/// </summary>
	/// <param name="nameOrId">HIT-VOICE 話者の名前または HIT-VOICE 話者の番号。</param>
	/// <returns>
	/// 指定された識別子と現在の識別子が等しい場合は true、そうでない場合は false。
	/// </returns>
	public bool Is(string nameOrId) {
		// 名前が一致するか?
		if (nameOrId.Equals(IdText)) {
			// The name is compared ordinally and case-sensitively. Failing that, only an all-digit
			// string is parsed, so "+5" or " 5" never match even though int.TryParse accepts them.
			// An empty string passes the digit check but fails to parse, so it returns false.
			return true;
		}

		// 番号が一致するか?
		return nameOrId.All(char.IsDigit) && int.TryParse(nameOrId, out var id) && id == Kind;
	}

	/// <inheritdoc/>
	public int Id => Kind;
}
