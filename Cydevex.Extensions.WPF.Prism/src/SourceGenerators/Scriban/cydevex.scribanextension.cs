/*
 * Declares an attribute that may appear on any target and several times over, but is not
 * inherited, holding a file name hint, a Scriban string and an optional parameter string.
 */
namespace Cydevex.SourceGenerators.Scriban
{
    [global::System.AttributeUsage(global::System.AttributeTargets.All, AllowMultiple = true, Inherited = false)]
    internal sealed class ScribanModuleAttribute : global::System.Attribute
    {
        public ScribanModuleAttribute(string fileNameHint, string scriban, string parameter = "")
        {
            FileNameHint = fileNameHint;
            Scriban = scriban;
            Parameter = parameter;
        }

        public string FileNameHint { get; }

        public string Scriban { get; }

        public string Parameter { get; }
    }
}
