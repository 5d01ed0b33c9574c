/*
 * Reduces a hyphenated locale to its language part, so "en-US" gives "en", but returns Chinese
 * locales such as "zh-Hant" whole.
 */
using System;

namespace Cydevex.Extensions.Languages;

public static class LocaleString
{
    public static string GetLanguageScript(string locale)
    {
        if (locale.Contains('-'))
        {
            var lang = locale.Split('-')[0];
            if (lang.Equals("zh", StringComparison.OrdinalIgnoreCase))
                return locale;
            return lang;
        }
        else
        {
            return locale;
        }
    }
}
