/*
 * Finds the PropertyInfo named by a selector lambda such as x => x.Name and reads attributes from
 * it. GetPropertyAttribute resolves the property through GetPropertyInfo, then returns the
 * attribute, or null when the property lacks one.
 */
using System;
using System.Linq.Expressions;
using System.Reflection;

namespace Cydevex.Extensions.MetaProgramings;

public static class ExpressionUtility
{
    public static TAttribute? GetPropertyAttribute<TType, TProperty, TAttribute>(
        Expression<Func<TType, TProperty>> propertySelector)
        where TAttribute: Attribute
    {
        return GetPropertyInfo(propertySelector)
           .GetCustomAttribute<TAttribute>();
    }

    public static PropertyInfo GetPropertyInfo<TType, TProperty>(Expression<Func<TType, TProperty>> propertySelector)
    {
        if(propertySelector.Body is MemberExpression {Member: PropertyInfo propertyInfo})
        {
            return propertyInfo;
        }

        // A Convert node wraps the member access when the property type differs from TProperty,
        // e.g. an int property selected as object.
        if(propertySelector.Body is UnaryExpression
                                  {
                                      Operand: MemberExpression {Member: PropertyInfo unaryPropertyInfo}
                                  })
        {
            return unaryPropertyInfo;
        }

        throw new ArgumentException(nameof(propertySelector));
    }
}
