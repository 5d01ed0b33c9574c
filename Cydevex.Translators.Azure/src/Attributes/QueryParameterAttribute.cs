/*
 * Property-only attribute that stores a query parameter name and its description as read-only
 * values, set once through the constructor; it is internal and sealed.
 */
using System;

namespace Cydevex.Translators.Azure.Attributes;

[AttributeUsage(AttributeTargets.Property)]
internal sealed class QueryParameterAttribute : Attribute
{
    /// <summary>
    /// 翻訳一括クエリパラメータの属性
    /// </summary>
    /// <param name="parameterName">クエリパラメーター名</param>
    /// <param name="description">クエリパラメーターの説明</param>
    public QueryParameterAttribute(string parameterName, string description)
    {
        ParameterName = parameterName;
        Description = description;
    }

    public string ParameterName { get; }
    public string Description { get; }
}
