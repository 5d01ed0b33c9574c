namespace Cydevex.Voices.HitVoice.Tags;
/// <summary>
/// 音声合成タグ
/// </summary>
public enum HitVoiceTag
    {
    /// <summary>
    /// 機能実行
    /// </summary>
    VK = 0,
    /// <summary>
    /// １レベル浅い位置の発音記号へのアクセス
    /// </summary>
    VS,
    /// <summary>
    /// 単語アクセント処理(^)
    /// </summary>
    VV,
    /// <summary>
    /// イントネーション処理(])
    /// </summary>
    VA,
    /// <summary>
    /// １オクターブ上げる
    /// </summary>
    Up,
    /// <summary>
    /// １オクターブ下げる
    /// </summary>
    Down,
    /// <summary>
    /// 指定したバイナリデータの挿入
    /// </summary>
    VB,
    /// <summary>
    /// 音声終了(閉じ)
    /// </summary>
    VE,
    /// <summary>
    /// 指定した音声効果に切り替える
    /// </summary>
    VF,
    /// <summary>
    /// 相対ピッチの設定(-200～200)
    /// </summary>
    VI,
    /// <summary>
    /// 文末の挿入時間指定
    /// </summary>
    VL,
    /// <summary>
    /// ポーズ表現指定(Nx,Nw,Nn,NrNs,Nq)
    /// </summary>
    VN,
    /// <summary>
    /// ポーズ表現を全体に指定
    /// </summary>
    VP,
    /// <summary>
    /// 指定した音量(０～22000)
    /// </summary>
    VT,
    /// <summary>
    /// 音声のユーザー辞書登録
    /// </summary>
    VU,
    /// <summary>
    /// 音声記号(発音記号)変換の開始、終了
    /// </summary>
    Sym
    }
