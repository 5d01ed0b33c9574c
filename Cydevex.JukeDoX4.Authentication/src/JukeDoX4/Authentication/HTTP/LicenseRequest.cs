/*
 * Carries the fields of a license issuance request for JSON, using snake_case names, and for
 * MessagePack, and validates them. GetLicenseErrors checks the serial code and the computer ID.
 * GetUserErrors checks the mail address. GetCreateErrors joins both into one array of Japanese
 * messages for the user, and an empty array means every check passed. Expiration is left out of
 * the JSON when it is null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Serialization;
using MessagePack;
using Microsoft.Extensions.Logging;
using Cydevex.Extensions.Logging;
using Cydevex.Extensions.Text;
using Cydevex.SourceGenerators.Logging;

namespace Cydevex.JukeDoX4.Authentication.HTTP;

/// <summary>ライセンス発行リクエスト</summary>
[MessagePackObject(true)]
[Logging("StaticLogger", "_logger")]
public sealed partial record LicenseRequest
{
    /// <summary>シリアルコード</summary>
    [JsonPropertyName("serial_code")]
    public string SerialCode { get; init; } = "";

    /// <summary>デバイス番号</summary>
    [JsonPropertyName("media_number")]
    public string MediaNumber { get; init; } = "";

    /// <summary>コンピューターID</summary>
    [JsonPropertyName("computer_id")]
    public string ComputerId { get; init; } = "";
    
    /// <summary>有効期限</summary>
    [JsonPropertyName("expiration")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public DateTimeOffset? Expiration { get; init; }

    /// <summary>自分の名前</summary>
    [JsonPropertyName("name")]
    public string Name { get; init; } = "";

    /// <summary>会社名</summary>
    [JsonPropertyName("company_name")]
    public string CompanyName { get; init; } = "";

    /// <summary>セクション名</summary>
    [JsonPropertyName("company_section")]
    public string CompanySection { get; init; } = "";

    /// <summary>住所</summary>
    [JsonPropertyName("address")]
    public string Address { get; init; } = "";

    /// <summary>電話番号</summary>
    [JsonPropertyName("tel")]
    public string Tel { get; init; } = "";
    
    /// <summary>メール</summary>
    [JsonPropertyName("mail")]
    public string Mail { get; init; } = "";

    /// <summary>販売店</summary>
    [JsonPropertyName("shop")]
    public string Shop { get; init; } = "";

    /// <summary>バージョン</summary>
    [JsonPropertyName("version")]
    public Version Version { get; init; } = new Version();

    /// <summary>OS</summary>
    [JsonPropertyName("windows")]
    public string Windows { get; init; } = "";

    /// <summary>ホスト名</summary>
    [JsonPropertyName("host")]
    public string Host { get; init; } = "";

    /// <summary>OSログインユーザ名</summary>
    [JsonPropertyName("windows_user")]
    public string WindowsUser { get; init; } = "";

    /// <summary>備考</summary>
    [JsonPropertyName("memo")]
    public string Memo { get; init; }

    /// <summary>
    /// Yields at most one message, when Mail is null, empty or not matched by MailRegex; the
    /// IsNullOrEmpty check runs first, so IsMatch never sees null.
    /// </summary>
    public IEnumerable<string> GetUserErrors()
    {
        if (string.IsNullOrEmpty(Mail) || !RegexPatterns.MailRegex().IsMatch(Mail))
        {
            yield return "'メードアドレス' は有効なメールアドレスの形式でなければなりません";
        }
    }
    /// <summary>
    /// Lazy iterator that yields up to two messages, one for the serial code and one for the
    /// computer ID; the checks, including decoding, run again on each enumeration.
    /// </summary>
    public IEnumerable<string> GetLicenseErrors()
    {
        // The null check is evaluated before Length; for example, a 23-character serial yields
        // only the length message, so decoding below runs only on 24-character input.
        if (string.IsNullOrEmpty(SerialCode) || SerialCode.Length != 24)
        {
            yield return "'シリアルコード' は必須であり、長さは 24 文字でなければなりません";
        }
        else
        {
            // global:: is needed because inside this record SerialCode names the string property,
            // not the type that provides FromBase64.
            var lv = global::Cydevex.JukeDoX4.Authentication.SerialCode.FromBase64(SerialCode);
            if (!lv.HashMatch)
                yield return "シリアルコードが正しくありません。";
        }

        // Checked independently of the serial code, so one request can receive both messages at
        // once.
        if (string.IsNullOrEmpty(ComputerId) || ComputerId.Length != 32)
        {
            yield return "'コンピューターID' は必須であり、長さは 32 文字でなければなりません";
        }
    }

    /// <summary>
    /// License errors come before user errors; ToArray enumerates both iterators once, so the
    /// result can be counted and reused without validating again.
    /// </summary>
    public string[] GetCreateErrors()
    {
        return this.GetLicenseErrors().Concat(this.GetUserErrors()).ToArray();
    }
}
