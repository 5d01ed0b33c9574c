/*
 * Immutable result pairing an availability flag with a status text.
 */
namespace Cydevex.Translators.Azure;

public sealed record AzureAvailability(bool Available, string Status);
