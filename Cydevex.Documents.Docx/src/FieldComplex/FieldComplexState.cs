/*
 * Accumulates the text pieces of a complex field and turns them into display text. Pieces added
 * before Separate count as field instruction; pieces added after it count as the result. Separate
 * cannot be undone, so each instance handles one field. GetText prefers the result; without one,
 * it drops the instruction's first token and all switches from the instruction text.
 */
using System.Collections.Generic;
using System.Linq;
using Cydevex.Extensions.Linq;
using Cydevex.Extensions.Text.Tokenizers;
using System.Text.RegularExpressions;

namespace Cydevex.Documents.Docx.FieldComplex;

public class FieldComplexState
{
    private readonly List<string> _beforeSplit = [];
    private readonly List<string> _afterSplit = [];
    /// <summary>
    /// Switches from false to true once, in Separate, and is never reset.
    /// </summary>
    private bool Split { get; set; }

    public void AddField(string field)
    {
        if (Split)
        {
            _afterSplit.Add(field);
            return;
        }

        _beforeSplit.Add(field);
    }

    public void Separate()
    {
        Split = true;
    }

    public string GetText()
    {
        if (_afterSplit.Any()) return GetResultText();

        if (_beforeSplit.Any()) return GetParsedField();

        return "";
    }

    private string GetResultText() => _afterSplit.JoinString();
    /// <summary>
    /// Splits the joined instruction on spaces and keeps only the pieces between separators, so
    /// items[0] is the instruction name.
    /// </summary>
    private string GetParsedField()
    {
        var items = _beforeSplit.JoinString()
            .Tokenize(" ")
            .Where(x => !x.Matched)
            .Select(x => x.StringSegment)
            .ToArray();

        if (items.IsEmpty()) return "";

        var instructionName = items[0];

        var arguments = items[1..]
            .Select(x => x.Value ?? "")
            .JoinString();

        // Remove all switches
        arguments = SwitchArgumentRegex.Replace(arguments, "");
        // Must run after the argument removal, because SwitchArgumentRegex finds arguments through
        // a lookbehind on the switch itself. For "x \f A", " A" goes first, then "\f", leaving "x
        // ".
        arguments = SwitchRegex.Replace(arguments, "");

        return arguments;

    }

    // https://officeopenxml.com/WPfieldSwitches.php

    private static readonly Regex SwitchRegex = new(@"\\[a-zA-Z*]{1,3}", RegexOptions.Compiled);
    /// <summary>
    /// Matches the text after a switch, with optional leading whitespace, as letters, digits and
    /// spaces, optionally starting with a backslash.
    /// </summary>
    private static readonly Regex SwitchArgumentRegex = new(@"(?<=\\[a-zA-Z*]{1,3}\s*)\\?[0-9a-zA-Z ]+", RegexOptions.Compiled);


}
