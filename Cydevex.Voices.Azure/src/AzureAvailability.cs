namespace Cydevex.Voices.Azure;

/// <summary>
/// Available is paired with a user-facing Status message; AzureSynthesizer starts from (false, "").
/// </summary>
public sealed record AzureAvailability(bool Available, string Status);
