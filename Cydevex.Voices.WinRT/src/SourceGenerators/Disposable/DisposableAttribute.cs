/*
 * Marks a class or struct, once per type and not inherited, with a field name.
 */
#nullable enable

using System;

namespace Cydevex.SourceGenerators.Disposable;

/// <summary>
/// <see langword="partial"/>の型に<see cref="IDisposable"/>を実装する
/// </summary>
[AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct, Inherited = false, AllowMultiple = false)]
sealed class DisposableAttribute(string fieldName = "_d") : Attribute
{
    /// <summary>
    /// Defaults to "_d" and is fixed when the attribute is applied.
    /// </summary>
    public string FieldName { get; } = fieldName;
}
