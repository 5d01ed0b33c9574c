/*
 * Builds an immutable record of name, version and assembly path that describes a module, either
 * from a marker type's assembly or from an assembly that may be null.
 */
using System;
using System.Reactive.Disposables;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Nodes;
using Cydevex.Extensions.IO;

namespace Cydevex.Extensions.Modularity;

public sealed record ModuleDescription(string Name, Version Version, FilePath? AssemblyPath)
{
    public static ModuleDescription Create<TModule>(string name)
    {
        var assembly = typeof(TModule).Assembly;
        var version = assembly.GetName().Version!;
        FilePath? assemblyPath = assembly is null ? null : PathHelper.AsFilePath(assembly.Location);
        return new(name, version, assemblyPath);
    }

    public static ModuleDescription Create(string name, Assembly? assembly)
    {
        // With a null assembly, Version ends up null despite its non-nullable declaration, and
        // AssemblyPath is null.
        var version = assembly?.GetName().Version;
        FilePath? assemblyPath = assembly is null ? null : PathHelper.AsFilePath(assembly.Location);
        return new(name, version!, assemblyPath);
    }
}
