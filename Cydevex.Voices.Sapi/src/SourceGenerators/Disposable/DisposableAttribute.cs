/*
 * Marker attribute for one class or struct, not inherited, that only stores a field name.
 */
using System;
using System.CodeDom.Compiler;

namespace Cydevex.SourceGenerators.Disposable
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct, Inherited = false, AllowMultiple = false)]
    internal sealed class DisposableAttribute : Attribute
    {
        /// <summary>
        /// The default "_d" matches the CompositeDisposable field in SapiVoiceTestPlay.
        /// </summary>
        public DisposableAttribute(string fieldName = "_d")
        {
            FieldName = fieldName;
        }

        public string FieldName { get; }
    }
}
