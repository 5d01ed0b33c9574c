using CommunityToolkit.Mvvm.ComponentModel;
using Cydevex.Extensions.DataStore;
using Cydevex.Extensions.Languages;
using Cydevex.Extensions.Text;

namespace Cydevex.Voices.Dictionary.Sapi;

/// <summary>
/// 辞書編集用のデータレコード構造
/// </summary>
public sealed partial class SapiEntryEditor :
    ObservableObject,
    IDataStoreItemEditor<SapiEntry>
{
	/// <summary>
    /// 指定された値でインスタンスを初期化する
    /// </summary>
    /// <param name="word"></param>
    /// <param name="reading"></param>
    /// <param name="language"></param>
    /// <param name="narrator"></param>
    public SapiEntryEditor(string word, string reading, LanguageTag language, string? narrator = null)
    {
        _word = word;
        _reading = reading;
        _language = language;
        _narrator = narrator;
    }

	/// <summary>
	/// 既定値でインスタンスを初期化する
	/// </summary>
	public SapiEntryEditor()
    {
        // A new editor has an empty word, so IsValidate stays false until Word is set.
        _word = "";
        _reading = "reading";
        _language = KnownLanguageTags.English;
        _narrator = null;
    }

	/// <summary>
	/// 指定された値で内部値を更新する
	/// </summary>
	/// <param name="self"></param>
	public void UpdateAll(SapiEntry self)
	{
        // Backing fields are written directly so that only one notification is raised; the empty
        // name tells bindings that every property changed.
        _word = self.Word;
		_reading = self.Reading;
		_language = self.Language;
		_narrator = self.Narrator;
        OnPropertyChanged(string.Empty);
	}

	/// <summary>
	/// キーを取得する
	/// </summary>
	/// <returns></returns>
	public object[] GetKey()
        => [Word, Language];

    /// <summary>
    /// 項目の値は正規化されているか
    /// </summary>
    /// <returns></returns>
    public bool IsValidate()
        => Word.IsNotNullOrEmpty();

    /// <summary>
    /// この編集レコードに対応する辞書レコードを生成する
    /// </summary>
    /// <returns></returns>
    public SapiEntry GetResult()
        => new (Word, Reading, Language, Narrator);

    /// <summary>
    /// 指定された値で内部値を更新する
    /// </summary>
    /// <param name="self"></param>
    public void UpdateValues(SapiEntry self)
    {
        // Unlike UpdateAll, the current Word is kept; reading, language and narrator come from
        // self.
        _reading = self.Reading;
        _language = self.Language;
        _narrator = self.Narrator;
        OnPropertyChanged(string.Empty);
    }

    /// <summary>
    /// 項目名（複合キー）
    /// </summary>
    [ObservableProperty]
    private string _word;

    /// <summary>
    /// 読み方
    /// </summary>
    [ObservableProperty]
    private string _reading;

    /// <summary>
    /// 言語（複合キー）
    /// </summary>
    [ObservableProperty]
    private LanguageTag _language;

	/// <summary>
	/// 話者
	/// </summary>
	[ObservableProperty]
    private string? _narrator;
}
