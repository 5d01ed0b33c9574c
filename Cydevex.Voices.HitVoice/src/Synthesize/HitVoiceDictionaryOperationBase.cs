/*
 * Wraps a native user-dictionary API from HitVoiceDll: the constructor opens the dictionary in the
 * data folder and registers a default entry, word methods call the native functions, and Save or
 * Dispose closes it. A static one-slot semaphore lets only one instance of each closed generic
 * type exist at a time; the constructor takes it without waiting, and Dispose or a failed
 * constructor gives it back. Every native result code goes through TErrorHandler, except that an
 * existing word on registration and a missing word on deletion are only logged. The methods ending
 * in 2 call newer entry points when the DLL supplies them and otherwise fall back to the older
 * calls.
 */
using Microsoft.Extensions.Logging;
using Cydevex.Extensions.Logging;
using Cydevex.Voices.HitVoice.Interop;
using System.Text;
using Cydevex.Voices.HitVoice.Dictionary;

namespace Cydevex.Voices.HitVoice.Synthesize;

/// <inheritdoc cref="IHitVoiceDictionaryOperation" />
public abstract class HitVoiceDictionaryOperationBase<TErrorHandler> : IHitVoiceDictionaryOperation where TErrorHandler : IHitVoiceDictionaryOperationErrorHandler, new()
{
    protected static readonly Microsoft.Extensions.Logging.ILogger<HitVoiceDictionaryOperationBase<TErrorHandler>> _logger = LogManager.LoggerFactory.CreateLogger<HitVoiceDictionaryOperationBase<TErrorHandler>>();
    /// <summary>
    /// Being static in a generic class, there is one semaphore per TErrorHandler type argument, so
    /// instances with different handlers do not block each other.
    /// </summary>
    protected static readonly SemaphoreSlim SemaphoreSlim = new(1, 1);
    protected readonly HitVoiceDll _dll;
    protected readonly string _dataFolderPath;
    protected readonly TErrorHandler _errorHandler;

    /// <summary>
    /// <see cref="HitVoiceDictionaryOperationBase{TErrorHandler}"/> クラスのインスタンスを作成します。
    /// </summary>
    /// <param name="dataFolderPath"></param>
    /// <exception cref="InvalidOperationException"></exception>
    protected HitVoiceDictionaryOperationBase(HitVoiceDll dll, string dataFolderPath)
    {
        // The handler is created before the semaphore check so that it exists even on paths that
        // go on to throw.
        _errorHandler = new TErrorHandler();
        // Wait(0) returns false at once if another instance holds the slot; this path throws
        // without releasing, because nothing was acquired.
        if (!SemaphoreSlim.Wait(0))
        {
            throw new InvalidOperationException($"複数の{GetType().Name}を同時に作成することはできません。");
        }

        _dll = dll;
        _dataFolderPath = dataFolderPath;
        // If opening or registration fails, the dictionary is closed and the semaphore released
        // here, because Dispose never runs on a constructor that threw.
        try
        {
            var result = _dll.HVDicOpen(_dataFolderPath);
            _errorHandler.HandleError(result);

            // Opening is set before the default entry is registered, so the catch block still
            // closes the dictionary if that registration throws.
            Opening = true;
            RegisterDefaultEntry();
        }
        catch
        {
            try
            {
                if (Opening)
                {
                    // Closes with 0, the same argument Dispose uses, whereas Save passes 1 before
                    // updating the user dictionary.
                    _dll.HVDicClose(0);
                    Opening = false;
                }
            }
            finally
            {
                SemaphoreSlim.Release();
            }
            throw;
        }
    }

    private bool _disposed;

    /// <summary>
    /// True from a successful HVDicOpen until the first close by Save, Dispose or a failed
    /// constructor; the word methods do not check it.
    /// </summary>
    public bool Opening { get; private set; }
    public void RegWord(DictionaryWord dictionaryWord)
    {
        var result = _dll.HVDicRegWord(dictionaryWord.Hyoki,
            dictionaryWord.Yomi,
            dictionaryWord.AccMae,
            dictionaryWord.AccAto);

        var err = _errorHandler;
        // A duplicate word is logged and skipped; any other failure code is passed to HandleError.
        if (err.IsExistWord(result))
        {
            _logger.OnDebug()?.LogDebug("{0} はすでに登録されています。", dictionaryWord.Hyoki);
            return;
        }
        err.HandleError(result);
    }

    public DictionaryWord GetWord(string hyoki)
    {
        // The native call writes the reading into this buffer, created with a capacity of 64
        // characters; the notation buffers elsewhere use 32.
        var yomi = new StringBuilder(64);
        var result = _dll.HVDicGetWord(hyoki, yomi, out var accMae, out var accAto);
        _errorHandler.HandleError(result);
        return new DictionaryWord()
        {
            Hyoki = hyoki,
            Yomi = yomi.ToString(),
            AccMae = accMae,
            AccAto = accAto,
        };
    }

    public DictionaryWord ListWord(int recNo)
    {
        var hyoki = new StringBuilder(32);
        var yomi = new StringBuilder(64);
        var result = _dll.HVDicListWord(recNo, hyoki, yomi, out var accMae, out var accAto);

        _errorHandler.HandleError(result);
        return new DictionaryWord()
        {
            Hyoki = hyoki.ToString(),
            Yomi = yomi.ToString(),
            AccMae = accMae,
            AccAto = accAto,
        };
    }

    public void DeleteWord(string hyoki)
    {
        var result = _dll.HVDicDelWord(hyoki);
        var err = _errorHandler;
        // Deleting a word that is not registered is logged rather than treated as an error.
        if (err.IsNotFound(result))
        {
            _logger.OnDebug()?.LogDebug("{0} は登録されていません。", hyoki);
            return;
        }
        _errorHandler.HandleError(result);
    }

    public int CountWords()
    {
        var result = _dll.HVDicGetCount(out var count);
        _errorHandler.HandleError(result);
        return count;
    }

    public void RegWordEx(HitVoiceEntry dictionaryWord)
    {
        WordOption option = dictionaryWord.WordOption;
        var result = _dll.HVDicRegWordEx(dictionaryWord.Word,
            dictionaryWord.Reading,
            (int)dictionaryWord.Hinshi,
            option);

        var err = _errorHandler;
        if (err.IsExistWord(result))
        {
            _logger.OnDebug()?.LogDebug("{0} はすでに登録されています。", dictionaryWord.Word);
            return;
        }
        err.HandleError(result);
    }

    public HitVoiceEntry ListWordEx(int recNo)
    {
        var hyoki = new StringBuilder(32);
        var yomi = new StringBuilder(64);
        var option = new WordOption();
        var result = _dll.HVDicListWordEx(recNo, hyoki, yomi, out var hinshi, option);

        _errorHandler.HandleError(result);
        return new HitVoiceEntry(hyoki.ToString(),
            yomi.ToString(),
            (HitVoiceHinshi)hinshi,
            option);
    }

    /// <summary>
    /// Every exception is swallowed here, including those raised by HandleError, so a failed close
    /// or update never reaches the caller.
    /// </summary>
    public virtual void Save()
    {
        try
        {
            if (Opening)
            {
                var res = _dll.HVDicClose(1);
                _errorHandler.HandleError(res);
                // A missing dictionary file after a reported successful close is only logged, not
                // thrown.
                if (!HitVoiceUserDicFile.Exists(_dataFolderPath))
                {
                    _logger.OnError()?.LogError(_dataFolderPath + " フォルダ内に辞書ファイルが見つかりません。不正な項目により、辞書ファイルが破損している可能性があります。");
                }
                // Once Save has closed the dictionary, Dispose skips HVDicClose but still releases
                // the semaphore.
                Opening = false;
            }

            // HVUpdateUserDic runs even when the dictionary was already closed before Save was
            // called.
            var result = _dll.HVUpdateUserDic();
            _errorHandler.HandleError(result);
        }
        catch
        {
            // 失敗しても、単に保護のため更新ができていないだけなので、以降を実行します
        }
    }

    /// <summary>
    /// 全ての登録を削除します。
    /// </summary>
    public void Clear()
    {
        // The count is read once, and each pass lists and deletes the entry at index 0, so the
        // remaining entries move up; with 3 words, three passes each remove the current first
        // word.
        var count = CountWords();

        for (int i = 0; i < count; i++)
        {
            var word = ListWordEx(0);
            DeleteWord(word.Word);
        }
        // The loop also deletes the default entry, so it is registered again here.
        RegisterDefaultEntry();
    }

    /// <inheritdoc/>
    public void Dispose()
    {
        // The flag makes a second Dispose return before Release; releasing a SemaphoreSlim whose
        // maximum is 1 a second time would throw SemaphoreFullException.
        if (_disposed)
        {
            return;
        }
        _disposed = true;
        try
        {
            if (Opening)
            {
                _dll.HVDicClose(0);
                Opening = false;
            }
        }
        finally
        {
            SemaphoreSlim.Release();
        }
    }

    /// <summary>
    /// デフォルトの登録を行います
    /// </summary>
    private void RegisterDefaultEntry()
    {
        // Registered with a kanagaki value of 1; when HVDicRegWordEx2 is absent, RegWordEx2 drops
        // that value.
        RegWordEx2(new HitVoiceEntry("ＤｕｍｍｙＷｏｒｄ", "ダミーワード", HitVoiceHinshi.固有名詞, new WordOption(HitVoiceHinshi.固有名詞)), 1);
    }

    /// <summary>
    /// カナギレ・文節記号付きで単語を辞書に登録します。単語品詞オプションは指定できます。
    /// </summary>
    public void RegWord2(DictionaryWord dictionaryWord)
    {
        // Without the newer entry point, registration falls back to RegWord and the Kanagaki value
        // is not passed.
        if (_dll.HVDicRegWord2 is null) { RegWord(dictionaryWord); return; }

        // A null Kanagaki is sent as 0.
        var result = _dll.HVDicRegWord2(dictionaryWord.Hyoki,
            dictionaryWord.Yomi,
            dictionaryWord.AccMae,
            dictionaryWord.AccAto,
            dictionaryWord.Kanagaki ?? 0);

        {
            var err = _errorHandler;
            if (err.IsExistWord(result))
            {
                _logger.OnDebug()?.LogDebug("{0} はすでに登録されています。", dictionaryWord.Hyoki);
                return;
            }
            err.HandleError(result);
        }
    }

    /// <summary>
    /// 指定した表記の単語の登録情報をカナギレ・文節記号付きで返します。
    /// </summary>
    /// <param name="hyoki">取得したい単語の表記</param>
    /// <returns>新旧どちらの辞書でも使用します。旧辞書では、<see cref="DictionaryWord.Kanagaki"/> を null に設定します。</returns>
    public DictionaryWord GetWord2(string hyoki)
    {
        // The fallback builds its result without setting Kanagaki.
        if (_dll.HVDicGetWord2 is null) { return GetWord(hyoki); }

        var yomi = new StringBuilder(64);
        var result = _dll.HVDicGetWord2(hyoki, yomi, out var accMae, out var accAto, out var kanagaki);

        _errorHandler.HandleError(result);
        return new DictionaryWord()
        {
            Hyoki = hyoki,
            Yomi = yomi.ToString(),
            AccMae = accMae,
            AccAto = accAto,
            Kanagaki = kanagaki,
        };
    }

    /// <summary>
    /// 指定したIndex番目の単語の登録情報をカナギレ・文節記号付きで返します。
    /// </summary>
    /// <param name="recNo">取得したい単語の登録Index番号（0から）</param>
    /// <returns>新旧どちらの辞書でも使用します。旧辞書では、<see cref="DictionaryWord.Kanagaki"/> を null に設定します。</returns>
    public DictionaryWord ListWord2(int recNo)
    {
        // recNo is the zero-based registration index, used the same way by the fallback ListWord.
        if (_dll.HVDicListWord2 is null) { return ListWord(recNo); }
        var hyoki = new StringBuilder(32);
        var yomi = new StringBuilder(64);
        var result = _dll.HVDicListWord2(recNo, hyoki, yomi, out var accMae, out var accAto, out var kanagaki);

        _errorHandler.HandleError(result);
        return new DictionaryWord()
        {
            Hyoki = hyoki.ToString(),
            Yomi = yomi.ToString(),
            AccMae = accMae,
            AccAto = accAto,
            Kanagaki = kanagaki
        };
    }

    /// <summary>
    /// Duplicate handling matches RegWordEx; only the extra kanagaki argument differs.
    /// </summary>
    public void RegWordEx2(HitVoiceEntry dictionaryWord, int kanagaki)
    {
        if (_dll.HVDicRegWordEx2 is null) { RegWordEx(dictionaryWord); return; }
        WordOption option = dictionaryWord.WordOption;
        var result = _dll.HVDicRegWordEx2(dictionaryWord.Word,
            dictionaryWord.Reading,
            (int)dictionaryWord.Hinshi,
            option,
            kanagaki);

        var err = _errorHandler;
        if (err.IsExistWord(result))
        {
            _logger.OnDebug()?.LogDebug("{0} はすでに登録されています。", dictionaryWord.Word);
            return;
        }
        err.HandleError(result);
    }

    public HitVoiceEntry ListWordEx2(int recNo, out int kanagaki)
    {
        // Without HVDicListWordEx2, kanagaki is reported as 0 and the entry comes from ListWordEx.
        if (_dll.HVDicListWordEx2 is null) { kanagaki = 0; return ListWordEx(recNo); }
        var hyoki = new StringBuilder(32);
        var yomi = new StringBuilder(64);
        var option = new WordOption();
        var result = _dll.HVDicListWordEx2(recNo, hyoki, yomi, out var hinshi, option, out kanagaki);

        _errorHandler.HandleError(result);
        return new HitVoiceEntry(hyoki.ToString(),
            yomi.ToString(),
            (HitVoiceHinshi)hinshi,
            option);
    }

    /// <summary>
    /// As an iterator, this calls CountWords only when enumeration starts, and each item is read by
    /// index, so registering or deleting words mid-enumeration shifts which entries are returned.
    /// </summary>
    public IEnumerable<HitVoiceEntry> ListWordsEx()
    {
        int count = CountWords();
        for (var i = 0; i < count; i++)
        {
            yield return ListWordEx(i);
        }
    }

}
