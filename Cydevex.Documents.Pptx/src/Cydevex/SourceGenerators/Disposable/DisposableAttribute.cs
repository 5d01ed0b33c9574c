/*
 * Single-use, non-inherited marker for a class or struct that stores a field name, "_d" unless
 * given.
 */
using System;

namespace Cydevex.SourceGenerators.Disposable;

[AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct, Inherited = false, AllowMultiple = false)]
internal sealed class DisposableAttribute(string fieldName = "_d") : Attribute
{
    public string FieldName => fieldName;
}
