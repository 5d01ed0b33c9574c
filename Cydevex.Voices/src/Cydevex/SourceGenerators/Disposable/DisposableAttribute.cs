/*
 * Marks a class or struct, at most once and not inherited by derived types, with a field name that
 * defaults to _d.
 */
using System;

namespace Cydevex.SourceGenerators.Disposable;

[AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct, Inherited = false, AllowMultiple = false)]
internal sealed class DisposableAttribute : Attribute
{
    public DisposableAttribute(
        string fieldName = "_d"
    )
    {
        // The name is stored as given, and null or empty is not rejected here.
        FieldName = fieldName;
    }


    //---------------------------------------------------------------------
    //
    //  Properties
    //
    //---------------------------------------------------------------------

    public string FieldName { get; }
}
