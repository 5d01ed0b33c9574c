/*
 * Declares a contract that supplies a sequence of regular expression patterns.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace Cydevex.Extensions.WPF.TextEditor.Behaviors;

public interface IAutoSelectList
{
	IEnumerable<Regex> AllPattern();
}
