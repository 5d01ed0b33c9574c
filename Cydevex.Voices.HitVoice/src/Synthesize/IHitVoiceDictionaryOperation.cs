/*
 * Disposable contract for editing a word dictionary. Entries are looked up and deleted by written
 * form and listed by record number. Plain, Ex and 2 variants work on DictionaryWord or
 * HitVoiceEntry.
 */
using Cydevex.Voices.HitVoice.Dictionary;
using System.Collections.Generic;
namespace Cydevex.Voices.HitVoice.Synthesize;

/// <summary>
/// 辞書へのアクセスを提供する
/// </summary>
public interface IHitVoiceDictionaryOperation : IDisposable
	{
	void RegWord(DictionaryWord dictionaryWord);
	DictionaryWord GetWord(string hyoki);
	DictionaryWord ListWord(int recNo);
	void DeleteWord(string hyoki);
	int CountWords();
	void RegWordEx(HitVoiceEntry dictionaryWord);
	HitVoiceEntry ListWordEx(int recNo);
	void RegWord2(DictionaryWord dictionaryWord);
	DictionaryWord GetWord2(string hyoki);
	DictionaryWord ListWord2(int recNo);
	void RegWordEx2(HitVoiceEntry dictionaryWord, int kanagaki);
	/// <summary>
	/// The entry is returned with kanagaki through an out parameter.
	/// </summary>
	HitVoiceEntry ListWordEx2(int recNo, out int kanagaki);
	IEnumerable<HitVoiceEntry> ListWordsEx();
	void Clear();
	void Save();
	}
