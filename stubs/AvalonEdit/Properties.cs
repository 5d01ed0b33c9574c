// Stand-in for the package AvalonEdit (not served here): the XAML namespace the views use.
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://icsharpcode.net/sharpdevelop/avalonedit", "ICSharpCode.AvalonEdit")]
