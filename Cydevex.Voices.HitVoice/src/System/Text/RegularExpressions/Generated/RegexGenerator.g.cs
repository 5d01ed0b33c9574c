#nullable disable

namespace System.Text.RegularExpressions.Generated
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.Runtime.CompilerServices;
    using System.Text.RegularExpressions;
    using static System.Collections.Generic.CollectionExtensions;

    /// <summary>Custom <see cref="Regex"/>-derived type for the KanaRegex method.</summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Text.RegularExpressions.Generator", "8.0.10.21615")]
    internal sealed partial class KanaRegex_0 : Regex
    {
        /// <summary>Cached, thread-safe singleton instance.</summary>
        internal static readonly KanaRegex_0 Instance = new();

        /// <summary>Initializes the instance.</summary>
        private KanaRegex_0()
        {
            // Alternation picks the first branch that matches, not the longest, so each apostrophe
            // form comes before its bare form and longer kana runs come before their prefixes. For
            // example, "ｷﾞｬ'" must precede "ｷﾞｬ", "ｷﾞ" and "ｷ", or the shorter branch would match
            // and leave the rest for the next repetition. Keep this order when adding entries. The
            // trailing + joins adjacent tokens into one match.
            pattern = "(?:(?:ﾋﾟ>')|(?:ﾌﾟ>')|(?:ｳﾞｧ')|(?:ｳﾞｨ')|(?:ｳﾞｪ')|(?:ｳﾞｫ')|(?:ｷﾞｬ')|(?:ｷﾞｭ')|(?:ｷﾞｮ')|(?:ｷﾟｬ')|(?:ｷﾟｭ')|(?:ｷﾟｮ')|(?:ｼｭ>')|(?:ｼﾞｬ')|(?:ｼﾞｭ')|(?:ｼﾞｪ')|(?:ｼﾞｮ')|(?:ﾃﾞｨ')|(?:ﾃﾞｭ')|(?:ﾄﾞｩ')|(?:ﾋﾞｬ')|(?:ﾋﾞｭ')|(?:ﾋﾞｮ')|(?:ﾋﾟｬ')|(?:ﾋﾟｭ')|(?:ﾋﾟｮ')|(?:ｸﾞｧ')|(?:ｽﾞｨ')|(?:ｷ>')|(?:ｸ>')|(?:ｶﾞ')|(?:ｷﾞ')|(?:ｸﾞ')|(?:ｹﾞ')|(?:ｺﾞ')|(?:ｶﾟ')|(?:ｷﾟ')|(?:ｸﾟ')|(?:ｹﾟ')|(?:ｺﾟ')|(?:ｼ>')|(?:ｽ>')|(?:ｻﾞ')|(?:ｼﾞ')|(?:ｽﾞ')|(?:ｾﾞ')|(?:ｿﾞ')|(?:ﾁ>')|(?:ﾂ>')|(?:ﾀﾞ')|(?:ﾁﾞ')|(?:ﾂﾞ')|(?:ﾃﾞ')|(?:ﾄﾞ')|(?:ﾋ>')|(?:ﾌ>')|(?:ﾊﾞ')|(?:ﾋﾞ')|(?:ﾌﾞ')|(?:ﾍﾞ')|(?:ﾎﾞ')|(?:ﾊﾟ')|(?:ﾋﾟ')|(?:ﾌﾟ')|(?:ﾍﾟ')|(?:ﾎﾟ')|(?:ｲｪ')|(?:ｳｧ')|(?:ｳｨ')|(?:ｳｪ')|(?:ｳｫ')|(?:ﾌｧ')|(?:ﾌｨ')|(?:ﾌｭ')|(?:ﾌｪ')|(?:ﾌｫ')|(?:ｳﾞ')|(?:ｷｬ')|(?:ｷｭ')|(?:ｷｮ')|(?:ｼｬ')|(?:ｼｭ')|(?:ｼｪ')|(?:ｼｮ')|(?:ﾁｬ')|(?:ﾁｭ')|(?:ﾁｪ')|(?:ﾁｮ')|(?:ﾂｧ')|(?:ﾂｨ')|(?:ﾂｪ')|(?:ﾂｫ')|(?:ﾃｨ')|(?:ﾃｭ')|(?:ﾄｩ')|(?:ﾆｬ')|(?:ﾆｭ')|(?:ﾆｮ')|(?:ﾋｬ')|(?:ﾋｭ')|(?:ﾋｪ')|(?:ﾋｮ')|(?:ﾐｬ')|(?:ﾐｭ')|(?:ﾐｮ')|(?:ﾘｬ')|(?:ﾘｭ')|(?:ﾘｮ')|(?:ｸｧ')|(?:ｸｨ')|(?:ｸｪ')|(?:ｸｫ')|(?:ｽｨ')|(?:ｰ')|(?:ｯ')|(?:ﾝ')|(?:ｱ')|(?:ｲ')|(?:ｳ')|(?:ｴ')|(?:ｵ')|(?:ｶ')|(?:ｷ')|(?:ｸ')|(?:ｹ')|(?:ｺ')|(?:ｻ')|(?:ｼ')|(?:ｽ')|(?:ｾ')|(?:ｿ')|(?:ﾀ')|(?:ﾁ')|(?:ﾂ')|(?:ﾃ')|(?:ﾄ')|(?:ﾅ')|(?:ﾆ')|(?:ﾇ')|(?:ﾈ')|(?:ﾉ')|(?:ﾊ')|(?:ﾋ')|(?:ﾌ')|(?:ﾍ')|(?:ﾎ')|(?:ﾏ')|(?:ﾐ')|(?:ﾑ')|(?:ﾒ')|(?:ﾓ')|(?:ﾔ')|(?:ﾕ')|(?:ﾖ')|(?:ﾗ')|(?:ﾘ')|(?:ﾙ')|(?:ﾚ')|(?:ﾛ')|(?:ﾜ')|(?:ｦ')|(?:ﾋﾟ>)|(?:ﾌﾟ>)|(?:ｳﾞｧ)|(?:ｳﾞｨ)|(?:ｳﾞｪ)|(?:ｳﾞｫ)|(?:ｷﾞｬ)|(?:ｷﾞｭ)|(?:ｷﾞｮ)|(?:ｷﾟｬ)|(?:ｷﾟｭ)|(?:ｷﾟｮ)|(?:ｼｭ>)|(?:ｼﾞｬ)|(?:ｼﾞｭ)|(?:ｼﾞｪ)|(?:ｼﾞｮ)|(?:ﾃﾞｨ)|(?:ﾃﾞｭ)|(?:ﾄﾞｩ)|(?:ﾋﾞｬ)|(?:ﾋﾞｭ)|(?:ﾋﾞｮ)|(?:ﾋﾟｬ)|(?:ﾋﾟｭ)|(?:ﾋﾟｮ)|(?:ｸﾞｧ)|(?:ｽﾞｨ)|(?:ｷ>)|(?:ｸ>)|(?:ｶﾞ)|(?:ｷﾞ)|(?:ｸﾞ)|(?:ｹﾞ)|(?:ｺﾞ)|(?:ｶﾟ)|(?:ｷﾟ)|(?:ｸﾟ)|(?:ｹﾟ)|(?:ｺﾟ)|(?:ｼ>)|(?:ｽ>)|(?:ｻﾞ)|(?:ｼﾞ)|(?:ｽﾞ)|(?:ｾﾞ)|(?:ｿﾞ)|(?:ﾁ>)|(?:ﾂ>)|(?:ﾀﾞ)|(?:ﾁﾞ)|(?:ﾂﾞ)|(?:ﾃﾞ)|(?:ﾄﾞ)|(?:ﾋ>)|(?:ﾌ>)|(?:ﾊﾞ)|(?:ﾋﾞ)|(?:ﾌﾞ)|(?:ﾍﾞ)|(?:ﾎﾞ)|(?:ﾊﾟ)|(?:ﾋﾟ)|(?:ﾌﾟ)|(?:ﾍﾟ)|(?:ﾎﾟ)|(?:ｲｪ)|(?:ｳｧ)|(?:ｳｨ)|(?:ｳｪ)|(?:ｳｫ)|(?:ﾌｧ)|(?:ﾌｨ)|(?:ﾌｭ)|(?:ﾌｪ)|(?:ﾌｫ)|(?:ｳﾞ)|(?:ｷｬ)|(?:ｷｭ)|(?:ｷｮ)|(?:ｼｬ)|(?:ｼｭ)|(?:ｼｪ)|(?:ｼｮ)|(?:ﾁｬ)|(?:ﾁｭ)|(?:ﾁｪ)|(?:ﾁｮ)|(?:ﾂｧ)|(?:ﾂｨ)|(?:ﾂｪ)|(?:ﾂｫ)|(?:ﾃｨ)|(?:ﾃｭ)|(?:ﾄｩ)|(?:ﾆｬ)|(?:ﾆｭ)|(?:ﾆｮ)|(?:ﾋｬ)|(?:ﾋｭ)|(?:ﾋｪ)|(?:ﾋｮ)|(?:ﾐｬ)|(?:ﾐｭ)|(?:ﾐｮ)|(?:ﾘｬ)|(?:ﾘｭ)|(?:ﾘｮ)|(?:ｸｧ)|(?:ｸｨ)|(?:ｸｪ)|(?:ｸｫ)|(?:ｽｨ)|(?:ｰ)|(?:ｯ)|(?:ﾝ)|(?:ｱ)|(?:ｲ)|(?:ｳ)|(?:ｴ)|(?:ｵ)|(?:ｶ)|(?:ｷ)|(?:ｸ)|(?:ｹ)|(?:ｺ)|(?:ｻ)|(?:ｼ)|(?:ｽ)|(?:ｾ)|(?:ｿ)|(?:ﾀ)|(?:ﾁ)|(?:ﾂ)|(?:ﾃ)|(?:ﾄ)|(?:ﾅ)|(?:ﾆ)|(?:ﾇ)|(?:ﾈ)|(?:ﾉ)|(?:ﾊ)|(?:ﾋ)|(?:ﾌ)|(?:ﾍ)|(?:ﾎ)|(?:ﾏ)|(?:ﾐ)|(?:ﾑ)|(?:ﾒ)|(?:ﾓ)|(?:ﾔ)|(?:ﾕ)|(?:ﾖ)|(?:ﾗ)|(?:ﾘ)|(?:ﾙ)|(?:ﾚ)|(?:ﾛ)|(?:ﾜ)|(?:ｦ)|(?:S0)|(?:S1)|(?:S2)|(?:S3)|(?:S4)|(?:S5)|(?:S6)|(?:S7)|(?:S8)|(?:S9)|(?:P0)|(?:P1)|(?:P2)|(?:P3)|(?:P4)|(?:P5)|(?:P6)|(?:P7)|(?:P8)|(?:P9)|(?:F0)|(?:F1)|(?:F2)|(?:F3)|(?:F4)|(?:F5)|(?:F6)|(?:F7)|(?:F8)|(?:F9)|(?:0)|(?:1)|(?:2)|(?:3)|(?:4)|(?:5)|(?:6)|(?:7)|(?:8)|(?:9)|(?:\\|)|(?:/)|(?:\\.)|(?:\\?))+";
            // ExplicitCapture makes the (?:...) groups non-capturing, so only the whole match is
            // recorded.
            roptions = RegexOptions.ExplicitCapture | RegexOptions.Compiled;
            // The shared default timeout is checked once here, so a bad setting fails when the
            // instance is built rather than in the middle of a scan.
            Regex.ValidateMatchTimeout(Utilities.s_defaultTimeout);
            internalMatchTimeout = Utilities.s_defaultTimeout;
            factory = new RunnerFactory();
            // One capture slot is enough because the only capture is the overall match.
            capsize = 1;
        }

        /// <summary>Provides a factory for creating <see cref="RegexRunner"/> instances to be used by methods on <see cref="Regex"/>.</summary>
        private sealed partial class RunnerFactory : RegexRunnerFactory
        {
            /// <summary>Creates an instance of a <see cref="RegexRunner"/> used by methods on <see cref="Regex"/>.</summary>
            protected override RegexRunner CreateInstance() => new Runner();

            /// <summary>Provides the runner that contains the custom logic implementing the specified regular expression.</summary>
            private sealed partial class Runner : RegexRunner
            {
                /// <summary>Scan the <paramref name="inputSpan"/> starting from base.runtextstart for the next match.</summary>
                /// <param name="inputSpan">The text being scanned by the regular expression.</param>
                protected override void Scan(ReadOnlySpan<char> inputSpan)
                {
                    // The loop keeps going only while a candidate start exists, the match attempt
                    // there fails, and the end of input has not been reached. When the search
                    // finds no candidate, it sets runtextpos to the input length, and that stops
                    // the loop.
                    while (TryFindNextPossibleStartingPosition(inputSpan) &&
                           !TryMatchAtCurrentPosition(inputSpan) &&
                           runtextpos != inputSpan.Length) // runtextpos = inputSpan.Length below to force end of scan
                    {
                        // Each retry moves forward one char after a failed attempt at the current
                        // position, so the scan always makes progress.
                        runtextpos++;
                        if (Utilities.s_hasTimeout)
                        {
                            // Timeout checks only run when a timeout is configured, which keeps
                            // the default path cheap.
                            CheckTimeout();
                        }
                    }
                }

                /// <summary>
                /// Search <paramref name="inputSpan"/> starting from base.runtextpos for the next location a match could possibly start.
                /// </summary>
                /// <param name="inputSpan">The text being scanned by the regular expression.</param>
                /// <returns>true if a possible match was found; false if no more matches are possible.</returns>
                private bool TryFindNextPossibleStartingPosition(ReadOnlySpan<char> inputSpan)
                {
                    int pos = runtextpos;
                    // The unsigned comparison also treats a negative runtextpos as out of range,
                    // so Slice is never called with a bad index.
                    if ((uint)pos < (uint)inputSpan.Length)
                    {
                        // i is relative to the slice, so it is added back to pos. For example, pos
                        // 4 and i 2 give runtextpos 6.
                        int i = inputSpan.Slice(pos).IndexOfAny(Utilities.s_nonAscii_3339CEC0CDFFC35BF5571AB71905B6EC603EEAB9C2DB0C9432E12FD84878F417);
                        if (i >= 0)
                        {
                            runtextpos = pos + i;
                            return true;
                        }
                    }

                    // When nothing is found, the position is pinned to the end so that Scan can
                    // tell the search is exhausted.
                    runtextpos = inputSpan.Length;
                    return false;

                }
            }
        }
    }
}
