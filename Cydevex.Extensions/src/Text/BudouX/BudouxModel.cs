/*
 * Holds a BudouX model read by System.Text.Json. The constructor receives the thirteen score
 * tables, replaces each absent one with a shared empty dictionary, and computes TotalScore once
 * from them. Every table is exposed read-only under its upper-case JSON name, and nothing changes
 * after construction.
 */
using System.Text.Json.Serialization;

namespace Cydevex.Extensions.Text.BudouX;

/// <summary>
/// The feature score tables of a BudouX model, as in its JSON file ("UW1" … "TW4"). TotalScore is
/// the sum of every score, the base that BudouxParser starts each gap from.
/// </summary>
public sealed class BudouxModel
{
    /// <summary>
    /// System.Text.Json binds each parameter to the property of the same name, ignoring case, so
    /// uw1 reads the "UW1" key. A key missing from the JSON passes null.
    /// </summary>
    [JsonConstructor]
    public BudouxModel(
        IReadOnlyDictionary<string, int>? uw1, IReadOnlyDictionary<string, int>? uw2, IReadOnlyDictionary<string, int>? uw3,
        IReadOnlyDictionary<string, int>? uw4, IReadOnlyDictionary<string, int>? uw5, IReadOnlyDictionary<string, int>? uw6,
        IReadOnlyDictionary<string, int>? bw1, IReadOnlyDictionary<string, int>? bw2, IReadOnlyDictionary<string, int>? bw3,
        IReadOnlyDictionary<string, int>? tw1, IReadOnlyDictionary<string, int>? tw2, IReadOnlyDictionary<string, int>? tw3,
        IReadOnlyDictionary<string, int>? tw4)
    {
        Uw1 = uw1 ?? Empty; Uw2 = uw2 ?? Empty; Uw3 = uw3 ?? Empty; Uw4 = uw4 ?? Empty; Uw5 = uw5 ?? Empty; Uw6 = uw6 ?? Empty;
        Bw1 = bw1 ?? Empty; Bw2 = bw2 ?? Empty; Bw3 = bw3 ?? Empty;
        Tw1 = tw1 ?? Empty; Tw2 = tw2 ?? Empty; Tw3 = tw3 ?? Empty; Tw4 = tw4 ?? Empty;

        // Sums each table's values, then adds up the thirteen sums. For example, tables
        // {"a":3,"b":-1} and {"c":2} with the rest empty give 4. An int total out of range throws
        // OverflowException.
        TotalScore = new[] { Uw1, Uw2, Uw3, Uw4, Uw5, Uw6, Bw1, Bw2, Bw3, Tw1, Tw2, Tw3, Tw4 }
            .Sum(x => x.Values.Sum());
    }

    private static readonly IReadOnlyDictionary<string, int> Empty = new Dictionary<string, int>();

    /// <summary>
    /// The value is computed rather than read, so JsonIgnore keeps it out of the JSON.
    /// </summary>
    [JsonIgnore]
    public int TotalScore { get; }

    [JsonPropertyName("UW1")] public IReadOnlyDictionary<string, int> Uw1 { get; }
    [JsonPropertyName("UW2")] public IReadOnlyDictionary<string, int> Uw2 { get; }
    [JsonPropertyName("UW3")] public IReadOnlyDictionary<string, int> Uw3 { get; }
    [JsonPropertyName("UW4")] public IReadOnlyDictionary<string, int> Uw4 { get; }
    [JsonPropertyName("UW5")] public IReadOnlyDictionary<string, int> Uw5 { get; }
    [JsonPropertyName("UW6")] public IReadOnlyDictionary<string, int> Uw6 { get; }
    [JsonPropertyName("BW1")] public IReadOnlyDictionary<string, int> Bw1 { get; }
    [JsonPropertyName("BW2")] public IReadOnlyDictionary<string, int> Bw2 { get; }
    [JsonPropertyName("BW3")] public IReadOnlyDictionary<string, int> Bw3 { get; }
    [JsonPropertyName("TW1")] public IReadOnlyDictionary<string, int> Tw1 { get; }
    [JsonPropertyName("TW2")] public IReadOnlyDictionary<string, int> Tw2 { get; }
    [JsonPropertyName("TW3")] public IReadOnlyDictionary<string, int> Tw3 { get; }
    [JsonPropertyName("TW4")] public IReadOnlyDictionary<string, int> Tw4 { get; }
}
