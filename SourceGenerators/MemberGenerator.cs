using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Text;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.CSharp.Syntax;

namespace Cydevex.SourceGenerators;

/// <summary>
/// Emits the members named by [Disposable], [Logging] and [RecordObservableMember] into partial
/// classes and records, leaving out every member the type already declares in any of its parts.
/// </summary>
[Generator(LanguageNames.CSharp)]
public sealed class MemberGenerator : IIncrementalGenerator
{
    private const string DisposableName = "Cydevex.SourceGenerators.Disposable.DisposableAttribute";
    private const string LoggingName = "Cydevex.SourceGenerators.Logging.LoggingAttribute";
    private const string RecordName = "Cydevex.SourceGenerators.Options.RecordObservableMemberAttribute";
    private const string IgnoreDataMember = "[global::System.Runtime.Serialization.IgnoreDataMember]";

    private static readonly SymbolDisplayFormat TypeFormat = SymbolDisplayFormat.FullyQualifiedFormat
        .AddMiscellaneousOptions(SymbolDisplayMiscellaneousOptions.IncludeNullableReferenceTypeModifier);

    public void Initialize(IncrementalGeneratorInitializationContext context)
    {
        var sources = context.SyntaxProvider.CreateSyntaxProvider(
                static (node, _) => node is ClassDeclarationSyntax or RecordDeclarationSyntax
                                    && ((TypeDeclarationSyntax)node).AttributeLists.Count > 0
                                    && ((TypeDeclarationSyntax)node).Modifiers.Any(SyntaxKind.PartialKeyword),
                static (ctx, ct) => Generate((TypeDeclarationSyntax)ctx.Node, ctx.SemanticModel))
            .Where(static x => x is not null)
            .Collect();

        context.RegisterSourceOutput(sources, static (spc, items) =>
        {
            foreach (var item in items.Distinct())
            {
                spc.AddSource(item!.Value.HintName, item.Value.Source);
            }
        });
    }

    private static (string HintName, string Source)? Generate(TypeDeclarationSyntax syntax, SemanticModel model)
    {
        if (model.GetDeclaredSymbol(syntax) is not INamedTypeSymbol type || type.TypeKind != TypeKind.Class)
        {
            return null;
        }

        // Every containing type must be partial too, or the emitted part cannot be declared.
        for (var t = type.ContainingType; t is not null; t = t.ContainingType)
        {
            if (!IsPartial(t)) return null;
        }

        // The attributes may sit on any part; read them from the first part that carries one so
        // that each type is generated once.
        var attributes = type.GetAttributes()
            .Where(a => AttributeKind(a) is not null && a.ApplicationSyntaxReference is not null)
            .ToList();
        if (attributes.Count == 0) return null;
        var firstPart = attributes.Select(a => a.ApplicationSyntaxReference!.GetSyntax().FirstAncestorOrSelf<TypeDeclarationSyntax>())
            .OrderBy(s => s!.SyntaxTree.FilePath, System.StringComparer.Ordinal).ThenBy(s => s!.SpanStart).First();
        if (firstPart != syntax) return null;

        var declared = new HashSet<string>(type.GetMembers().Select(m => m.Name));
        var baseList = new List<string>();
        var body = new StringBuilder();

        foreach (var attribute in attributes)
        {
            var args = ReadArguments(attribute, model.Compilation);
            switch (AttributeKind(attribute))
            {
                case DisposableName:
                    EmitDisposable(type, Arg(args, 0, "_d"), declared, baseList, body);
                    break;
                case LoggingName:
                    EmitLogging(type, Arg(args, 0, "StaticLogger"), Arg(args, 1, "_logger"), declared, body);
                    break;
                case RecordName:
                    if (args.Count > 0 && args[0] is INamedTypeSymbol recordType)
                    {
                        EmitRecordMembers(recordType, Arg(args, 1, "CurrentValue"), Arg(args, 2, "Internal"),
                            args.Count > 3 && args[3] is true, declared, body);
                    }
                    break;
            }
        }

        if (body.ToString().Trim().Length == 0 && baseList.Count == 0) return null;
        return (HintName(type), Wrap(type, baseList, body.ToString()));
    }

    // ----------------------------------------------------------------- [Disposable]

    private static void EmitDisposable(INamedTypeSymbol type, string fieldName, HashSet<string> declared,
        List<string> baseList, StringBuilder body)
    {
        var ownDispose = type.GetMembers("Dispose").OfType<IMethodSymbol>().ToList();
        var hasDispose = ownDispose.Any(m => m.Parameters.Length == 0);
        var hasDisposeBool = ownDispose.Any(m => m.Parameters.Length == 1 && m.Parameters[0].Type.SpecialType == SpecialType.System_Boolean);
        var overrides = BaseHasVirtualDisposeBool(type);

        if (!overrides && !type.AllInterfaces.Any(i => i.ToDisplayString() == "System.IDisposable"))
        {
            baseList.Add("global::System.IDisposable");
        }

        if (declared.Add(fieldName))
        {
            body.AppendLine($"    {IgnoreDataMember}");
            body.AppendLine($"    private readonly global::System.Reactive.Disposables.CompositeDisposable {fieldName} = new global::System.Reactive.Disposables.CompositeDisposable();");
            body.AppendLine();
        }

        if (declared.Add("disposedValue"))
        {
            body.AppendLine($"    {IgnoreDataMember}");
            body.AppendLine("    private bool disposedValue;");
            body.AppendLine();
        }

        if (!hasDispose && !overrides)
        {
            body.AppendLine("    /// <summary>Dispose this instance.</summary>");
            body.AppendLine("    public void Dispose()");
            body.AppendLine("    {");
            body.AppendLine("        Dispose(true);");
            body.AppendLine("        global::System.GC.SuppressFinalize(this);");
            body.AppendLine("    }");
            body.AppendLine();
        }

        if (!hasDisposeBool)
        {
            var modifiers = overrides ? "protected override" : type.IsSealed ? "private" : "protected virtual";
            body.AppendLine("    /// <summary>Dispose this instance. If <paramref name=\"disposing\"/> is true, cleanup managed resources.</summary>");
            body.AppendLine($"    {modifiers} void Dispose(bool disposing)");
            body.AppendLine("    {");
            body.AppendLine("        if (disposedValue) return;");
            body.AppendLine("        if (disposing)");
            body.AppendLine($"            {fieldName}.Dispose();");
            body.AppendLine("        disposedValue = true;");
            if (overrides) body.AppendLine("        base.Dispose(disposing);");
            body.AppendLine("    }");
            body.AppendLine();

            if (!overrides && !type.GetMembers().OfType<IMethodSymbol>().Any(m => m.MethodKind == MethodKind.Destructor))
            {
                body.AppendLine($"    ~{type.Name}() => Dispose(false);");
                body.AppendLine();
            }
        }
    }

    /// <summary>
    /// True when a base type has an overridable Dispose(bool): declared (or compiled) there, or
    /// about to be emitted there by this generator for an unsealed partial [Disposable] class.
    /// </summary>
    private static bool BaseHasVirtualDisposeBool(INamedTypeSymbol type)
    {
        for (var b = type.BaseType; b is not null && b.SpecialType != SpecialType.System_Object; b = b.BaseType)
        {
            var disposeBool = b.GetMembers("Dispose").OfType<IMethodSymbol>()
                .FirstOrDefault(m => m.Parameters.Length == 1 && m.Parameters[0].Type.SpecialType == SpecialType.System_Boolean);
            if (disposeBool is not null)
            {
                return (disposeBool.IsVirtual || disposeBool.IsOverride || disposeBool.IsAbstract) && !disposeBool.IsSealed
                       && disposeBool.DeclaredAccessibility is Accessibility.Protected or Accessibility.ProtectedOrInternal or Accessibility.Public
                           or Accessibility.ProtectedAndInternal;
            }

            if (!b.IsSealed && b.DeclaringSyntaxReferences.Length > 0 && IsPartial(b)
                && b.GetAttributes().Any(a => AttributeKind(a) == DisposableName))
            {
                return true;
            }
        }

        return false;
    }

    // ----------------------------------------------------------------- [Logging]

    private static void EmitLogging(INamedTypeSymbol type, string staticName, string instanceName,
        HashSet<string> declared, StringBuilder body)
    {
        if (declared.Add(staticName))
        {
            body.AppendLine($"    {IgnoreDataMember}");
            body.AppendLine($"    private static readonly global::Microsoft.Extensions.Logging.ILogger {staticName} = global::Cydevex.Extensions.Logging.LogManager.CreateLogger(\"{type.Name}\");");
            body.AppendLine();
        }

        if (!type.IsStatic && declared.Add(instanceName))
        {
            var self = type.ToDisplayString(TypeFormat);
            body.AppendLine($"    {IgnoreDataMember}");
            // A record compares every instance field, so there the logger is a property and
            // records with the same values stay equal.
            body.AppendLine(type.IsRecord
                ? $"    private global::Microsoft.Extensions.Logging.ILogger<{self}> {instanceName} => global::Cydevex.Extensions.Logging.LogManager.CreateLogger<{self}>();"
                : $"    private readonly global::Microsoft.Extensions.Logging.ILogger<{self}> {instanceName} = global::Cydevex.Extensions.Logging.LogManager.CreateLogger<{self}>();");
            body.AppendLine();
        }
    }

    // ----------------------------------------------------------------- [RecordObservableMember]

    private static void EmitRecordMembers(INamedTypeSymbol recordType, string recordProperty, string prefix,
        bool generateRecordProperty, HashSet<string> declared, StringBuilder body)
    {
        var record = recordType.ToDisplayString(TypeFormat);
        var inner = prefix + recordProperty;
        var properties = RecordProperties(recordType);
        var eventArgs = new List<string>();

        if (generateRecordProperty)
        {
            var field = "_" + recordProperty;
            if (declared.Add(field))
            {
                body.AppendLine($"    private {record} {field};");
                body.AppendLine();
            }

            var raised = properties.Select(p => p.Name).Concat(new[] { inner, recordProperty }).ToList();
            EmitRecordProperty(body, declared, "public", record, recordProperty, field, raised);
            EmitRecordProperty(body, declared, "private", record, inner, field, new List<string> { inner, recordProperty });
            eventArgs.Add(recordProperty);
            eventArgs.Add(inner);
        }

        foreach (var property in properties)
        {
            eventArgs.Add(property.Name);
            if (!declared.Add(property.Name)) continue;

            var propertyType = property.Type.ToDisplayString(TypeFormat);
            AppendDocumentation(body, property);
            body.AppendLine($"    public {propertyType} {property.Name}");
            body.AppendLine("    {");
            body.AppendLine($"        get => {inner}.{property.Name};");
            body.AppendLine("        set");
            body.AppendLine("        {");
            body.AppendLine($"            if (global::System.Collections.Generic.EqualityComparer<{propertyType}>.Default.Equals({inner}.{property.Name}, value)) {{ return; }}");
            body.AppendLine($"            OnPropertyChanging({property.Name}ChangingEventArgs);");
            body.AppendLine($"            {inner} = {inner} with {{ {property.Name} = value }};");
            body.AppendLine($"            OnPropertyChanged({property.Name}ChangedEventArgs);");
            body.AppendLine("        }");
            body.AppendLine("    }");
            body.AppendLine();
            if (!generateRecordProperty) EmitEventArgs(body, declared, eventArgs);
        }

        EmitEventArgs(body, declared, eventArgs);
    }

    private static void EmitEventArgs(StringBuilder body, HashSet<string> declared, List<string> names)
    {
        foreach (var name in names)
        {
            foreach (var kind in new[] { "Changing", "Changed" })
            {
                if (!declared.Add($"{name}{kind}EventArgs")) continue;
                body.AppendLine($"    private static readonly global::System.ComponentModel.Property{kind}EventArgs {name}{kind}EventArgs = new global::System.ComponentModel.Property{kind}EventArgs(\"{name}\");");
            }
        }

        if (names.Count > 0) body.AppendLine();
        names.Clear();
    }

    private static void EmitRecordProperty(StringBuilder body, HashSet<string> declared, string accessibility,
        string record, string name, string field, List<string> raised)
    {
        if (!declared.Add(name)) return;
        body.AppendLine($"    {accessibility} {record} {name}");
        body.AppendLine("    {");
        body.AppendLine($"        get => {field};");
        body.AppendLine("        set");
        body.AppendLine("        {");
        body.AppendLine($"            if (global::System.Collections.Generic.EqualityComparer<{record}>.Default.Equals({field}, value)) {{ return; }}");
        foreach (var r in raised) body.AppendLine($"            OnPropertyChanging({r}ChangingEventArgs);");
        body.AppendLine($"            {field} = value;");
        foreach (var r in raised) body.AppendLine($"            OnPropertyChanged({r}ChangedEventArgs);");
        body.AppendLine("        }");
        body.AppendLine("    }");
        body.AppendLine();
    }

    /// <summary>
    /// Public instance properties of the record that a with-expression can set, base records first.
    /// </summary>
    private static List<IPropertySymbol> RecordProperties(INamedTypeSymbol recordType)
    {
        var chain = new List<INamedTypeSymbol>();
        for (var t = recordType; t is not null && t.SpecialType != SpecialType.System_Object; t = t.BaseType)
        {
            chain.Insert(0, t);
        }

        var result = new List<IPropertySymbol>();
        var names = new HashSet<string>();
        foreach (var t in chain)
        {
            foreach (var p in t.GetMembers().OfType<IPropertySymbol>())
            {
                if (p.IsStatic || p.IsIndexer || p.DeclaredAccessibility != Accessibility.Public || p.SetMethod is null
                    || p.SetMethod.DeclaredAccessibility != Accessibility.Public || !names.Add(p.Name))
                {
                    continue;
                }

                result.Add(p);
            }
        }

        return result;
    }

    private static void AppendDocumentation(StringBuilder body, IPropertySymbol property)
    {
        var syntax = property.DeclaringSyntaxReferences.FirstOrDefault()?.GetSyntax();
        if (syntax is null) return;

        // Without a documentation file the /// lines are plain comment trivia, so read them as text.
        foreach (var line in syntax.GetLeadingTrivia().ToFullString().Split('\n'))
        {
            var text = line.Trim();
            if (text.StartsWith("///", System.StringComparison.Ordinal)) body.AppendLine("    " + text);
        }
    }

    // ----------------------------------------------------------------- helpers

    private static string? AttributeKind(AttributeData attribute)
    {
        var name = attribute.AttributeClass?.ToDisplayString();
        if (name is DisposableName or LoggingName or RecordName) return name;

        // An attribute class the project has not declared still names the members it wants.
        return attribute.AttributeClass is IErrorTypeSymbol error
            ? new[] { DisposableName, LoggingName, RecordName }.FirstOrDefault(n => n.EndsWith("." + error.Name, System.StringComparison.Ordinal) || n.EndsWith("." + error.Name + "Attribute", System.StringComparison.Ordinal))
            : null;
    }

    private static string Arg(List<object?> args, int index, string fallback)
        => args.Count > index && args[index] is string s && s.Length > 0 ? s : fallback;

    /// <summary>
    /// Positional constructor arguments; when the use matches no constructor, the positional
    /// arguments written at the use, so a misspelt named argument does not hide the rest.
    /// </summary>
    private static List<object?> ReadArguments(AttributeData attribute, Compilation compilation)
    {
        if (attribute.AttributeConstructor is not null)
        {
            return attribute.ConstructorArguments.Select(a => a.Kind == TypedConstantKind.Array ? null : a.Value).ToList();
        }

        var result = new List<object?>();
        if (attribute.ApplicationSyntaxReference?.GetSyntax() is not AttributeSyntax { ArgumentList: { } list } syntax)
        {
            return result;
        }

        var model = compilation.GetSemanticModel(syntax.SyntaxTree);
        foreach (var argument in list.Arguments)
        {
            if (argument.NameEquals is not null || argument.NameColon is not null) break;
            result.Add(argument.Expression is TypeOfExpressionSyntax typeOf
                ? model.GetTypeInfo(typeOf.Type).Type
                : model.GetConstantValue(argument.Expression).Value);
        }

        return result;
    }

    private static bool IsPartial(INamedTypeSymbol type)
        => type.DeclaringSyntaxReferences.Any(r => r.GetSyntax() is TypeDeclarationSyntax t && t.Modifiers.Any(SyntaxKind.PartialKeyword));

    private static string HintName(INamedTypeSymbol type)
    {
        var name = type.ToDisplayString(SymbolDisplayFormat.FullyQualifiedFormat).Replace("global::", "");
        var chars = name.Select(c => char.IsLetterOrDigit(c) || c == '.' || c == '_' ? c : '_').ToArray();
        return new string(chars) + ".g.cs";
    }

    private static string Wrap(INamedTypeSymbol type, List<string> baseList, string body)
    {
        var sb = new StringBuilder();
        sb.AppendLine("// <auto-generated/>");
        sb.AppendLine("#nullable enable");
        sb.AppendLine();

        var ns = type.ContainingNamespace;
        var hasNamespace = ns is not null && !ns.IsGlobalNamespace;
        if (hasNamespace)
        {
            sb.AppendLine($"namespace {ns!.ToDisplayString()}");
            sb.AppendLine("{");
        }

        var chain = new List<INamedTypeSymbol>();
        for (var t = type; t is not null; t = t.ContainingType) chain.Insert(0, t);

        foreach (var t in chain)
        {
            sb.Append(Declaration(t));
            if (SymbolEqualityComparer.Default.Equals(t, type) && baseList.Count > 0)
            {
                sb.Append(" : ").Append(string.Join(", ", baseList));
            }

            sb.AppendLine();
            sb.AppendLine("{");
        }

        sb.Append(body);
        foreach (var _ in chain) sb.AppendLine("}");
        if (hasNamespace) sb.AppendLine("}");
        return sb.ToString();
    }

    private static string Declaration(INamedTypeSymbol type)
    {
        var keyword = type.IsRecord
            ? type.TypeKind == TypeKind.Struct ? "record struct" : "record"
            : type.TypeKind == TypeKind.Struct ? "struct" : type.TypeKind == TypeKind.Interface ? "interface" : "class";
        var parameters = type.TypeParameters.Length == 0 ? "" : "<" + string.Join(", ", type.TypeParameters.Select(p => p.Name)) + ">";
        return $"partial {keyword} {type.Name}{parameters}";
    }
}
