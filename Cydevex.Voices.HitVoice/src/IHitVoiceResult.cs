namespace Cydevex.Voices.HitVoice;

/// <summary>
/// HitVoiceから返却されるresult値の例外処理を各層に分散させず、このインターフェースを継承した各エンジンApiクラスで処理できるようにするために作成したもの
/// また、各メソッドの説明に書かれている原因以外の内容を持つ例外が発生した場合にはプラグインではなくHitVoiceの内部で問題が発生しているので、ユーザーに連絡できるようにする
/// </summary>
public interface IHitVoiceResult
{
    /// <summary>
    /// Engine result codes as properties, so each implementing class supplies the numbers and
    /// callers compare raw results against them.
    /// </summary>
    int HverrNo { get; }

    /// <summary>
    /// Members without a summary are compared by value only. No cause for them is stated in this
    /// interface.
    /// </summary>
    int HverrParam { get; }

    /// <summary>
    /// &quot;daxdat&quot;ファイルが見つからなかった
    /// </summary>
    int HverrDaxdat { get; }

    /// <summary>
    /// &quot;pcxdat&quot;ファイルが見つからなかった
    /// </summary>
    int HverrPcxdat { get; }

    /// <summary>
    /// &quot;dicusr&quot;ファイルが見つからなかった
    /// </summary>
    int HverrDicusr { get; }

    /// <summary>
    /// 入力したテキストが長すぎる
    /// </summary>
    int HverrToolong { get; }

    /// <summary>
    /// シンセサイザーのテキストバッファがいっぱい
    /// </summary>
    int HverrBuffull { get; }

    int HverrFileio { get; }

    int HverrMemory { get; }

    int HverrInvalsym { get; }

    int HverrNotbufsize { get; }

    int HverrNotinit { get; }

    int HverrNottext { get; }


    /// <summary>
    /// Has no summary. Treat it as a code to compare against, not as a known cause.
    /// </summary>
    int HverrWavend { get; }

    /// <summary>
    /// 残処理中に次の残処理が入り込んだ
    /// </summary>
    int HverrBusy { get; }

    /// <summary>
    /// LikeAPIの初期化に失敗
    /// </summary>
    int HverrInithtts { get; }

    /// <summary>
    /// シンセサイザーの処理区間の確保に失敗
    /// </summary>
    int HverrLaapi { get; }

    /// <summary>
    /// シンセサイザーの処理に失敗
    /// </summary>
    int HverrTtsapi { get; }

    /// <summary>
    /// The option and dictionary-update codes below carry no stated cause either.
    /// </summary>
    int HverrGetopt { get; }

    int HverrSetopt { get; }

    int HverrUpdatedic { get; }

    /// <summary>
    /// サウンドドライバの初期化に失敗
    /// </summary>
    int HverrDevopen { get; }

    /// <summary>
    /// 辞書ファイルが開かれていない
    /// </summary>
    int HverrDicnotopen { get; }

    int HverrReaddic { get; }

    int HverrWritedic { get; }

    /// <summary>
    /// 登録見出し語の文字数が制限オーバー
    /// </summary>
    int HverrHyoki { get; }

    int HverrYomi { get; }

    int HverrAccent { get; }

    /// <summary>
    /// すでに辞書が最大数登録されている
    /// </summary>
    int HverrMaxword { get; }

    /// <summary>
    /// 登録済みのデータを登録しようとした
    /// </summary>
    int HverrExistword { get; }

    /// <summary>
    /// 検索単語を辞書内から検索できなかった
    /// </summary>
    int HverrNotfound { get; }

    /// <summary>
    /// Codes from here through HverrSharedmemory have no stated cause.
    /// </summary>
    int HverrSystem { get; }

    int HverrSohen { get; }

    int HverrDicsys { get; }

    int HverrDurdat { get; }

    int HverrF0Dat { get; }

    int HverrExtraSohen { get; }

    int HverrSohenWave { get; }

    int HverrConnDiff { get; }

    int HverrSharedmemory { get; }

    /// <summary>
    /// LaApiの初期化に失敗
    /// </summary>
    int HverrInitla { get; }

    /// <summary>
    /// TTSApiの初期化に失敗
    /// </summary>
    int HverrInittts { get; }

    /// <summary>
    /// VoiceText用のメモリ確保に失敗
    /// </summary>
    void ThrowHVWorkBufSizeFailed(int result);

    /// <summary>
    /// リンカー連結エラー
    /// LaApiの初期化に失敗
    /// TTSApiの初期化に失敗
    /// </summary>
    /// <param name="result"></param>
    void ThrowHVInitLibFailed(int result);

    /// <summary>
    /// シリアルナンバー不一致
    /// テキストが設定されていない
    /// 処理区間の確保に失敗
    /// 音声合成に失敗
    /// </summary>
    /// <param name="result"></param>
    /// <returns></returns>
    bool HVMakeSymNeedRetry(int result);

    /// <summary>
    /// VoiceText用のメモリ確保に失敗
    /// シリアルナンバー不一致
    /// テキストが設定されていない
    /// 処理区間の確保に失敗
    /// 音声合成に失敗
    /// </summary>
    /// <param name="result"></param>
    void ThrowHVMakeSymFailed(int result);

    /// <summary>
    /// 他に辞書がオープンされている
    /// 必要なパスが登録されていない
    /// 辞書ファイルの読み込みに失敗
    /// VoiceText用のメモリ確保に失敗
    /// </summary>
    /// <param name="result"></param>
    void ThrowHVDicOpenFailed(int result);

    /// <summary>
    /// 辞書ファイルのクローズに失敗
    /// </summary>
    /// <param name="result"></param>
    void ThrowHVDicCloseFailed(int result);

    /// <summary>
    /// 辞書ファイルが開かれていない
    /// 辞書ファイルの読み込みに失敗
    /// </summary>
    /// <param name="result"></param>
    void ThrowHVUpdateUserDicFailed(int result);

    /// <summary>
    /// すでに辞書が最大数登録されている
    /// 辞書ファイルが開かれていない
    /// 登録済みのデータを登録しようとした
    /// 辞書ファイルの書き込みに失敗
    /// </summary>
    /// <param name="result"></param>
    void ThrowHVDicRegWordExFailed(int result);

    /// <summary>
    /// 辞書ファイルが開かれていない
    /// 検索単語を辞書内から検索できなかった
    /// 辞書ファイルの書き込みに失敗
    /// </summary>
    void ThrowHvDicRegWordEx2Failed(int result);

    /// <summary>
    /// 音声バッファに制限オーバー
    /// </summary>
    /// <param name="result"></param>
    void ThrowHVTextPresetFailed(int result);

    /// <summary>
    /// Three members classify one wave-out result. HVWaveOutSucceed reports success,
    /// HVWaveOutNeedRetry reports a repeatable result, and this method handles the rest.
    /// </summary>
    void ThrowHVWaveOutFailed(int result);

    /// <summary>
    /// Takes the raw int returned by the wave-out call.
    /// </summary>
    bool HVWaveOutSucceed(int result);

    /// <summary>
    /// Takes the same raw int as HVWaveOutSucceed.
    /// </summary>
    bool HVWaveOutNeedRetry(int result);

    void ThrowHVSymPresetFailed(int result);

    /// <summary>
    /// 声の種類の設定に失敗
    /// </summary>
    /// <param name="result"></param>
    void ThrowHVSetKindExFailed(int result);

    /// <summary>
    /// 音声の速度の設定に失敗
    /// </summary>
    /// <param name="result"></param>
    void ThrowHVSetSpeedExFailed(int result);

    /// <summary>
    /// 音声のピッチの設定に失敗
    /// </summary>
    /// <param name="result"></param>
    void ThrowHVSetPitchExFailed(int result);

    /// <summary>
    /// 音声の音量設定に失敗
    /// </summary>
    /// <param name="result"></param>
    void ThrowHVSetVolumeExFailed(int result);

    /// <summary>
    /// 再生設定に失敗
    /// </summary>
    /// <param name="result"></param>
    void ThrowHVSetFormatExFailed(int result);

    void ThrowHVSetEmotionExFailed(int result);

    void ThrowHVSetEffectExFailed(int result);

    void ThrowHVSetIntonationExFailed(int result);

    void ThrowHVSetUnvoiceExFailed(int result);

    /// <summary>
    /// ポーズ時間の設定に失敗
    /// </summary>
    /// <param name="result"></param>
    void ThrowHVSetEndPauseExFailed(int result);

    /// <summary>
    /// Each ThrowHVSetRead* method checks the raw result of its own setter call only.
    /// </summary>
    void ThrowHVSetReadTimeExFailed(int result);

    void ThrowHVSetReadDateExFailed(int result);

    void ThrowHVSetReadTelExFailed(int result);

    void ThrowHVSetReadMDateExFailed(int result);

    void ThrowHVSetReadDayExFailed(int result);

    void ThrowHVSetReadAlphaExFailed(int result);

    void ThrowHVSetReadNumExFailed(int result);

    void ThrowHVSetReadSignFailed(int result);

    /// <summary>
    /// 定義モードで設定しない値を設定した
    /// </summary>
    /// <param name="result"></param>
    void HVSetDelimiterFailed(int result);

    /// <summary>
    /// Like the other Throw methods, takes the raw int result of one engine call.
    /// </summary>
    void ThrowHVSetFilterExFailed(int result);

    void ThrowHVSetNasalEx(int result);
}
