using System.Text.RegularExpressions;

using Cydevex.Extensions.Text;

namespace Cydevex.Extensions.Validation;

/// <summary>
/// Validator class for string.
/// </summary>
public static class StringValidator
{
    /// <summary>
    /// Adds NotEmpty to the Validator.
    /// </summary>
    /// <param name="builder">Builder.</param>
    /// <returns>Builder.</returns>
    public static ValidatorBuilder<string> NotEmpty(this ValidatorBuilder<string> builder)
    {
        // The method group binds to the static NotEmpty(string) overload. The same builder is
        // returned so rules can be chained.
        builder.Add(NotEmpty);
        return builder;
    }

    /// <summary>
    /// Adds Tel to the Validator.
    /// </summary>
    /// <param name="builder">Builder.</param>
    /// <returns>Builder.</returns>
    public static ValidatorBuilder<string> Tel(this ValidatorBuilder<string> builder)
    {
        builder.Add(Tel);
        return builder;
    }

    /// <summary>
    /// Adds Mail to the Validator.
    /// </summary>
    /// <param name="builder">Builder.</param>
    /// <returns>Builder.</returns>
    public static ValidatorBuilder<string> Mail(this ValidatorBuilder<string> builder)
    {
        builder.Add(Mail);
        return builder;
    }

    /// <summary>
    /// NotEmpty function.
    /// </summary>
    /// <param name="s">String.</param>
    /// <returns>Result message.</returns>
    public static string? NotEmpty(string s)
    {
        if (s.IsNullOrWhiteSpace())
        {
            return "この項目を空にはできません。";
        }

        // A null result means the check passed. Only a non-null string is a message.
        return null;
    }

    /// <summary>
    /// Tel function.
    /// </summary>
    /// <param name="s">String.</param>
    /// <returns>Result message.</returns>
    public static string? Tel(string s)
    {
        // Any single character outside the allowed set fails the check. An empty string has no
        // such character, so it passes, and only NotEmpty rejects it.
        var regex = new Regex("[^()（）0-9０-９-ー]");
        if (regex.IsMatch(s))
        {
            return "電話番号に使われない文字が含まれています。";
        }

        return null;
    }

    /// <summary>
    /// Mail function.
    /// </summary>
    /// <param name="s">String.</param>
    /// <returns>Result message.</returns>
    public static string? Mail(string s)
    {
        // The pattern requires only at least one character on each side of an '@'. The match is
        // greedy, so "a@b" and "a@b@c" both pass.
        var regex = new Regex("^(.+)@(.+)$");
        if (!regex.IsMatch(s))
        {
            return "メールアドレスの形式ではありません。";
        }

        return null;
    }
}
