/*
 * Carries the JSON request body, endpoint, access token and Translator query options, and turns
 * the options into a URL query string. BuildQuery always adds api-version and to, then adds each
 * optional property only when it is non-null. The key for each optional property comes from its
 * QueryParameter attribute, so the key string is not repeated. GetQueryParameterName ties a
 * property lambda to that attribute, so a new option needs both the attribute and a matching
 * AddOption line in BuildQuery.
 */
using System.Collections.Specialized;
using System.Linq.Expressions;
using System.Web;
using Cydevex.Extensions.MetaProgramings;
using Cydevex.Translators.Azure.Attributes;

namespace Cydevex.Translators.Azure.Translation;

public sealed record TranslateParameters
{
    /// <summary>
    /// UTF-8 JSON request body, such as the output of TranslateSource.ToJson; BuildQuery does not
    /// read it.
    /// </summary>
    public required byte[] Json { get; init; }

    /// <summary>
    /// このパラメータよりポインターを渡しているため、一切の変更を禁ずる
    /// </summary>
    public required string EndPoint { get; init; }
    /// <summary>
    /// Left out of both BuildQuery and ToString output.
    /// </summary>
    public required string AccessToken { get; init; }

    /// <summary>
    /// Defaults to "3.0" when the initializer does not set it, and BuildQuery sends it
    /// unconditionally.
    /// </summary>
    [QueryParameter("api-version", "クライアントによって要求される API のバージョン。 値は 3.0 とする必要があります。")]
    public string ApiVersion { get; init; } = "3.0";

    /// <summary>
    /// Required and always sent; BuildQuery adds it as a single value, so the whole string is
    /// URL-encoded as one entry.
    /// </summary>
    [QueryParameter("to", "出力テキストの言語を指定します。 ターゲット言語は、translation スコープに含まれているサポートされている言語のいずれかとする必要があります。 たとえば、ドイツ語に翻訳するには to=de を使用します。\r\nクエリ文字列内でパラメーターを繰り返すことにより、同時に複数の言語に翻訳することができます。 たとえば、ドイツ語とイタリア語に翻訳するには、to=de&to=it を使用します。")]
    public required string To { get; init; }

    [QueryParameter("from", "入力テキストの言語を指定します。 translation スコープを使用してサポートされている言語を検索することにより、翻訳することができるソース言語を確認します。 from パラメーターが指定されていない場合は、自動言語検出が適用されてソース言語が特定されます。\r\n\r\n動的ディクショナリ機能を使用する場合は、自動検出ではなく、from パラメーターを使用する必要があります。")]
    public string? From { get; init; }

    /// <summary>
    /// プレーンテキスト&lt;TEXT]か、HTMLテキストかを指定できる。
    /// </summary>
    [QueryParameter("textType", "翻訳するテキストがプレーン テキストか、それとも HTML テキストかを定義します。 HTML の場合は、適切な形式の完全な要素である必要があります。 指定可能値: plain (既定値) または html.")]
    public string? TextType { get; init; }

    [QueryParameter("category", "翻訳のカテゴリ (ドメイン) を指定する文字列。 このパラメーターは、Custom Translator でビルドしたカスタマイズされたシステムから翻訳を取得するために使用します。 デプロイ済みのカスタマイズされたシステムを使用するには、カスタム翻訳ツール プロジェクトの詳細からこのパラメーターにカテゴリ ID を追加します。 既定値は general です。")]
    public string? Category { get; init; }

    [QueryParameter("profanityAction", "翻訳での不適切な表現の処理方法を指定します。 指定できる値は NoAction (既定値)、Marked、または Deleted です。 不適切な表現の処理方法を理解するには、不適切な表現の処理に関するセクションを参照してください。")]
    public string? ProfanityAction { get; init; }

    [QueryParameter("profanityMarker", "翻訳での不適切な表現のマーキング方法を指定します。 指定できる値は Asterisk (既定値) または Tag です。 不適切な表現の処理方法を理解するには、不適切な表現の処理に関するセクションを参照してください。")]
    public string? ProfanityMarker { get; init; }

    /// <summary>
    /// <see cref="To"/>で翻訳した内容を<see cref="From"/>の形式に合わせて、アライメント情報を付与するかを指定できる。
    /// </summary>
    [QueryParameter("includeAlignment", "ソース テキストから翻訳済みテキストへのアライメント プロジェクションを含めるかどうかを指定します。 指定できる値は true または false (既定値) です。")]
    public string? IncludeAlignment { get; init; }

    [QueryParameter("includeSentenceLength", "入力テキストと翻訳済みテキストに対して文の境界を含めるかどうかを指定します。 指定できる値は true または false (既定値) です。")]
    public string? IncludeSentenceLength { get; init; }
    [QueryParameter("suggestedFrom", "入力テキストの言語を識別できない場合のフォールバック言語を指定します。 from パラメーターが省略されている場合は、言語自動検出が適用されます。 検出に失敗した場合は、suggestedFrom 言語と見なされます。")]
    public string? SuggestedFrom { get; init; }

    [QueryParameter("fromScript", "入力テキストのスクリプトを指定します。")]
    public string? FromScript { get; init; }

    [QueryParameter("toScript", "翻訳済みテキストのスクリプトを指定します。")]
    public string? ToScript { get; init; }

    [QueryParameter("allowFallback", "カスタム システムが存在しない場合に、サービスが一般的なシステムにフォールバックできるかどうかを指定します。 指定できる値は true (既定値) または false です。\r\n\r\nallowFallback=false は、要求によって指定された category 向けにトレーニングされているシステムのみを翻訳で使用することを指定します。 言語 X から言語 Y への翻訳で、中心言語 E を経由するチェーン処理が必要な場合、チェーン内のすべてのシステム (X->E と E->Y) はカスタムであり、同じカテゴリを持っている必要があります。 特定のカテゴリを持つシステムが見つからない場合、要求は 400 状態コードを返します。 allowFallback=true は、カスタム システムが存在しない場合は、サービスが一般的なシステムにフォールバックできることを指定します。")]
    public string? AllowFallback { get; init; }
    /// <summary>
    /// Starts from an empty collection from HttpUtility.ParseQueryString, whose ToString
    /// URL-encodes keys and values and joins them with '&amp;' in insertion order. For example,
    /// ApiVersion "3.0", To "ja", From "en" and all others null gives
    /// "api-version=3.0&amp;to=ja&amp;from=en".
    /// </summary>
    public string BuildQuery()
    {
        #region MyRegion

        var c = HttpUtility.ParseQueryString("");
        c.Add("api-version", ApiVersion);
        c.Add("to", To);
        // A null option is skipped entirely, while an empty string is still added as a key with an
        // empty value.
        AddOption(c, GetQueryParameterName(o => o.From), From);
        AddOption(c, GetQueryParameterName(o => o.TextType), TextType);
        AddOption(c, GetQueryParameterName(o => o.Category), Category);
        AddOption(c, GetQueryParameterName(o => o.ProfanityAction), ProfanityAction);
        AddOption(c, GetQueryParameterName(o => o.ProfanityMarker), ProfanityMarker);
        AddOption(c, GetQueryParameterName(o => o.IncludeAlignment), IncludeAlignment);
        AddOption(c, GetQueryParameterName(o => o.IncludeSentenceLength), IncludeSentenceLength);
        AddOption(c, GetQueryParameterName(o => o.SuggestedFrom), SuggestedFrom);
        AddOption(c, GetQueryParameterName(o => o.FromScript), FromScript);
        AddOption(c, GetQueryParameterName(o => o.ToScript), ToScript);
        AddOption(c, GetQueryParameterName(o => o.AllowFallback), AllowFallback);
        // NameValueCollection.ToString is declared as possibly null, so a null result becomes an
        // ArgumentException to keep the return type non-null.
        return c.ToString() ?? throw new ArgumentException();
        #endregion
    }
    /// <summary>
    /// Shared guard for every optional parameter: a null value leaves the collection unchanged.
    /// </summary>
    private void AddOption(NameValueCollection col, string name, string? value)
    {
        if (value != null)
        {
            col.Add(name, value);
        }
    }
    /// <summary>
    /// Looks up the QueryParameter attribute for the property the lambda selects and returns its
    /// ParameterName. If the lookup yields no attribute or no name, it throws ArgumentException
    /// with an empty message, so BuildQuery fails rather than sending an unnamed key.
    /// </summary>
    private string GetQueryParameterName(Expression<Func<TranslateParameters, string?>> exp)
    {
        var n = ExpressionUtility.GetPropertyAttribute<TranslateParameters, string?, QueryParameterAttribute>(exp)?.ParameterName;
        if (n == null)
        {
            throw new ArgumentException("", nameof(exp));
        }
        return n;
    }
    /// <summary>
    /// Lists every property except AccessToken, in declaration order.
    /// </summary>
    public override string ToString()
    {
        return $"{nameof(Json)}: {Json}, {nameof(EndPoint)}: {EndPoint}, {nameof(ApiVersion)}: {ApiVersion}, {nameof(To)}: {To}, {nameof(From)}: {From}, {nameof(TextType)}: {TextType}, {nameof(Category)}: {Category}, {nameof(ProfanityAction)}: {ProfanityAction}, {nameof(ProfanityMarker)}: {ProfanityMarker}, {nameof(IncludeAlignment)}: {IncludeAlignment}, {nameof(IncludeSentenceLength)}: {IncludeSentenceLength}, {nameof(SuggestedFrom)}: {SuggestedFrom}, {nameof(FromScript)}: {FromScript}, {nameof(ToScript)}: {ToScript}, {nameof(AllowFallback)}: {AllowFallback}";
    }
}
