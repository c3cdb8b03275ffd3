/*
 * Reflection helpers that classify types and find the element type of collections. FindGenericType
 * walks a type's base chain, and for an interface definition also its interfaces recursively, to
 * find a constructed generic type such as IEnumerable<T>. The enumerable helpers build on it.
 * GetEnumerableElementType falls back to the first item's runtime type when the static type gives
 * nothing or only object.
 */
using System;
using System.Collections;
using System.Collections.Generic;

internal static class TypeExtensions
{
    internal static bool IsNonPrimitiveValueType(this Type type)
    {
        // True for structs such as DateTime or decimal; false for enums and for primitives like
        // int.
        return type.IsValueType && !type.IsEnum && !type.IsPrimitive;
    }
    internal static bool IsNullableType(this Type type)
    {
        return type != null && type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Nullable<>);
    }
    internal static Type GetUnderlyingType(this Type type)
    {
        if (type.IsNullableType())
        {
            // E.g. int? gives int; non-nullable types are returned unchanged.
            return type.GetGenericArguments()[0];
        }

        return type;
    }

    /// <summary>
    /// string counts as enumerable here through IEnumerable&lt;char&gt;.
    /// </summary>
    internal static bool IsEnumerableType(this Type type)
    {
        return FindGenericType(typeof(IEnumerable<>), type) != null;
    }

    internal static Type GetEnumerableItemType(this Type type)
    {
        Type iEnumerable = FindGenericType(typeof(IEnumerable<>), type);
        if (iEnumerable != null)
        {
            return iEnumerable.GetGenericArguments()[0];
        }

        // A non-enumerable type is returned as is, not null.
        return type;
    }

    internal static Type GetEnumerableElementType(this IEnumerable enumerable)
    {
        Type type = enumerable.GetType();
        Type collectionType = null;
        if (type.IsEnumerableType())
        {
            collectionType = type.GetEnumerableItemType();
        }
        // E.g. an ArrayList of strings has no generic IEnumerable, so the first item gives string;
        // a List<object> of strings also gives string. An empty collection returns the static
        // result, which may be null.
        if (collectionType == null || collectionType == typeof(object))
        {
            IEnumerator etor = enumerable.GetEnumerator();
            if (etor.MoveNext() && etor.Current != null && etor.Current.GetType() != typeof(object))
            {
                return etor.Current.GetType();
            }
        }
        return collectionType;
    }

    static Type FindGenericType(Type definition, Type type)
    {
        // Stops at object; recursion into interfaces ends because an interface's BaseType is null.
        while (type != null && type != typeof(object))
        {
            if (type.IsGenericType && type.GetGenericTypeDefinition() == definition)
            {
                return type;
            }
            else if (definition.IsInterface)
            {
                foreach (Type t in type.GetInterfaces())
                {
                    Type found = FindGenericType(definition, t);
                    if (found != null) return found;
                }
            }
            type = type.BaseType;
        }
        return null;
    }
}
