/*
 * Holds a user's registration details, which serialize to JSON under snake_case keys and to
 * MessagePack by property name, and checks them before creating or editing. EnumerateCreateErrors
 * holds the creation rules: GetCreateErrors collects every failure message, while CanCreate stops
 * at the first one. CanEdit checks the same rules with nested conditions instead.
 */
using Cydevex.Extensions.Text;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Serialization;

namespace Cydevex.JukeDoX4.Authentication.Types
{
    /// <summary>
    /// With keyAsPropertyName set, MessagePack keys each public property by its name, so renaming a
    /// property changes the serialized form.
    /// </summary>
    [MessagePack.MessagePackObject(true)]
    public sealed record User
    {
        [JsonPropertyName("name")]
        [JsonIgnore(Condition = JsonIgnoreCondition.Never)]
        public string Name { get; init; } = "";

        [JsonPropertyName("company_name")]
        [JsonIgnore(Condition = JsonIgnoreCondition.Never)]
        public string CompanyName { get; init; } = "";

        [JsonPropertyName("company_section")]
        [JsonIgnore(Condition = JsonIgnoreCondition.Never)]
        public string CompanySection { get; init; } = "";

        [JsonPropertyName("address")]
        [JsonIgnore(Condition = JsonIgnoreCondition.Never)]
        public string Address { get; init; } = "";

        [JsonPropertyName("tel")]
        [JsonIgnore(Condition = JsonIgnoreCondition.Never)]
        public string Tel { get; init; } = "";

        [JsonPropertyName("mail")]
        [JsonIgnore(Condition = JsonIgnoreCondition.Never)]
        public string Mail { get; init; } = "";

        [JsonPropertyName("shop")]
        [JsonIgnore(Condition = JsonIgnoreCondition.Never)]
        public string Shop { get; init; } = "";

        public string[] GetCreateErrors()
        {
            return [.. EnumerateCreateErrors()];
        }

        public bool CanCreate()
        {
            // Any() pulls only the first yielded message, so the later checks never run once one
            // rule fails.
            return !EnumerateCreateErrors().Any();
        }

        /// <summary>
        /// Lazily yields one message for each failed rule, in field order; a field can add two,
        /// since an empty Tel fails both the presence check and the pattern check.
        /// </summary>
        private IEnumerable<string> EnumerateCreateErrors()
        {
            if (String.IsNullOrEmpty(Name))
            {
                yield return "名前が入力されていません。";
            }

            // Company name and section are checked only for null, so empty strings pass.
            if (CompanyName == null)
            {
                yield return "企業名が入力されていません。";
            }

            if (CompanySection == null)
            {
                yield return "企業部署が入力されていません。";
            }

            if (String.IsNullOrEmpty(Address))
            {
                yield return "住所が入力されていません。";
            }

            if (String.IsNullOrEmpty(Tel))
            {
                yield return "電話番号が入力されていません。";
            }

            if (!RegexPatterns.TelRegex().IsMatch(Tel))
            {
                yield return "電話番号は半角数字のみ10文字以上である必要があります。";
            }

            if (String.IsNullOrEmpty(Mail))
            {
                yield return "メールアドレスが入力されていません。";
            }

            if (!RegexPatterns.MailRegex().IsMatch(Mail))
            {
                yield return "メールアドレスが適切な形式(例:mail@example.com)を満たしていません。";
            }
        }

        /// <summary>
        /// Accepts the same field values as the creation rules, but nesting stops at the first
        /// failure, and the pattern checks run only on non-empty Tel and Mail.
        /// </summary>
        public bool CanEdit()
        {
            if (!String.IsNullOrEmpty(Name) && CompanyName != null && CompanySection != null)
            {
                if (!String.IsNullOrEmpty(Address))
                {
                    if (!String.IsNullOrEmpty(Tel) && RegexPatterns.TelRegex().IsMatch(Tel))
                    {
                        if (!String.IsNullOrEmpty(Mail))
                        {
                            return RegexPatterns.MailRegex().IsMatch(Mail);
                        }
                    }
                }
            }
            return false;
        }
    }
}
