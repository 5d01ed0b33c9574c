/*
 * Declares an attribute that can go on any target, any number of times, and carries a file name
 * hint, a template string and an optional parameter.
 */
namespace Cydevex.SourceGenerators.Scriban;

/// <summary>
///     Source Generator で利用する Template 群を定義する
/// </summary>
[AttributeUsage(AttributeTargets.All, Inherited = false, AllowMultiple = true)]
internal sealed class ScribanModuleAttribute : Attribute
{
    public ScribanModuleAttribute(string fileNameHint, string scriban, string parameter = "")
    {
        FileNameHint = fileNameHint;
        Scriban = scriban;
        Parameter = parameter;
    }

    public string FileNameHint { get; }

    public string Scriban { get; }

    /// <summary>
    /// Empty when the argument is omitted; the value is stored unchanged.
    /// </summary>
    public string Parameter { get; }
}
