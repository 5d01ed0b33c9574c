/*
 * Carries an export outcome; nullable analysis treats Error as non-null when ErrorOccurred is
 * true.
 */
using System.Diagnostics.CodeAnalysis;

namespace Cydevex.JukeDoX4.Exports.Daisy.Dialog;

public sealed record Daisy2ExportResult(bool Succeed, bool Canceled, [property: MemberNotNullWhen(true, nameof(Daisy2ExportResult.Error))] bool ErrorOccurred, string Error);
