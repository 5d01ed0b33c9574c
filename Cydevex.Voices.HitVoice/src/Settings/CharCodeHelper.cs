/*
 * Converts a single character to its code page 932 byte pair read as one integer. It returns -1
 * when the text is not exactly one char, when it does not encode to exactly two bytes, or when
 * parsing fails.
 */
using System;
using System.Globalization;
using System.Text;
using Cydevex.Extensions.Logging;
using Microsoft.Extensions.Logging;
using Cydevex.Extensions.Text;
using ZLogger;

namespace Cydevex.Voices.HitVoice.Settings;

public static class CharCodeHelper
{
    private static readonly ILogger Logger = LogManager.LoggerFactory.CreateLogger("CharCodeHelper");

    static CharCodeHelper()
    {
        // Runs before any lookup in this class, ahead of the Encoding.GetEncoding(932) calls
        // below.
        CodePageInitializer.Initialize();
    }

    public static int GetSJisCharCode(string text)
    {
        if (text.Length != 1) return -1;

        byte[] src = Encoding.GetEncoding(932).GetBytes(text);
        if (src.Length != 2) return -1;

        // The two bytes are joined as hex digits, so bytes 0x82 and 0xA0 give "82A0", which parses
        // to 33440.
        string hex = src[0].ToString("X") + src[1].ToString("X");
        int result = -1;
        try
        {
            result = int.Parse(hex, NumberStyles.AllowHexSpecifier);
        }
        catch (Exception e)
        {
            Logger.OnError()?
                .ZLogError(e, $"");
        }

        return result;
    }
}
