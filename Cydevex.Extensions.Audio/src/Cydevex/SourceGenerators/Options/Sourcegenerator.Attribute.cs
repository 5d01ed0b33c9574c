/*
 * Declares three attributes used as markers on classes and structs, one per type and not
 * inherited. Each takes its options as constructor arguments with defaults and exposes them
 * unchanged through read-only properties, so code that reads the attribute gets either the given
 * value or the default. RecordObservableMemberAttribute carries a record type, a property name, a
 * member prefix and a flag. DisposableAttribute carries a field name. LoggingAttribute carries
 * static and instance logger names.
 */
using System;

namespace Cydevex.SourceGenerators.Options {
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct, Inherited = false, AllowMultiple = false)]
    internal sealed class RecordObservableMemberAttribute(
        Type recordType,
        string recordProperty = "CurrentValue",
        string generateMemberPrefix = "Internal",
        bool generateRecordProperty = false)
        : Attribute {
        /// <summary>
        /// Each property returns its constructor argument as given; for example
        /// [RecordObservableMember(typeof(X))] yields RecordProperty "CurrentValue",
        /// GenerateMemberPrefix "Internal" and GenerateRecordProperty false.
        /// </summary>
        public Type RecordType { get; } = recordType;
        public string RecordProperty { get; } = recordProperty;
        public string GenerateMemberPrefix { get; } = generateMemberPrefix;
        public bool GenerateRecordProperty { get; } = generateRecordProperty;
    }
}

namespace Cydevex.SourceGenerators.Disposable {
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct, Inherited = false, AllowMultiple = false)]
    internal sealed class DisposableAttribute(string fieldName = "_d") : Attribute {
        public string FieldName { get; } = fieldName;
    }
}

namespace Cydevex.SourceGenerators.Logging {
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct, Inherited = false, AllowMultiple = false)]
    internal sealed class LoggingAttribute(string staticLoggerName = "StaticLogger", string instanceLoggerName = "_logger")
        : Attribute {
        public string StaticLoggerName { get; } = staticLoggerName;
        public string InstanceLoggerName { get; } = instanceLoggerName;
    }
}
