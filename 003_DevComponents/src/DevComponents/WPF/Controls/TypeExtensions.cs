/*
 * Answers questions about a Type through reflection, using no shared state. Numeric checks go by
 * TypeCode, nullability by the generic type definition, and collection or list checks by looking
 * up interfaces by name. IsReadOnlyCollection builds on IsCollection. GetCollectionMemberType
 * returns the element type of an array or generic collection, and object otherwise.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace DevComponents.WPF.Controls
{
    public static class TypeExtensions
    {
        public static bool IsNullable(this Type type)
        {
            if (type == null)
            {
                return false;
            }
            if (type == typeof(Nullable))
            {
                return true;
            }
            // A closed type such as int? matches here because its generic definition is
            // Nullable<>, while a plain int or a null type gives false.
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Nullable<>))
            {
                return true;
            }
            return false;
        }

        public static bool IsNumeric(this Type type)
        {
            if (type == null)
                return false;

            // Type.GetTypeCode reports an enum by its underlying type, so an int-backed enum
            // counts as numeric; a nullable such as int? reports Object and gives false.
            TypeCode code = Type.GetTypeCode(type);

            switch (code)
            {
                case TypeCode.Byte:
                case TypeCode.Decimal:
                case TypeCode.Double:
                case TypeCode.Int16:
                case TypeCode.Int32:
                case TypeCode.Int64:
                case TypeCode.SByte:
                case TypeCode.Single:
                case TypeCode.UInt16:
                case TypeCode.UInt32:
                case TypeCode.UInt64:
                    return true;
            }

            return false;
        }

        public static bool IsNumericIntegral(this Type type)
        {
            if (type == null)
                return false;

            TypeCode code = Type.GetTypeCode(type);

            switch (code)
            {
                case TypeCode.Byte:
                case TypeCode.Int16:
                case TypeCode.Int32:
                case TypeCode.Int64:
                case TypeCode.SByte:
                case TypeCode.Single:
                case TypeCode.UInt16:
                case TypeCode.UInt32:
                case TypeCode.UInt64:
                    return true;
            }

            return false;
        }

        public static bool IsCollection(this Type type)
        {
            // "ICollection`1" is the metadata name of the generic ICollection<T>, so either the
            // non-generic or the generic interface is enough to pass.
            if (type.GetInterface("ICollection") != null ||
                type.GetInterface("ICollection`1") != null)
            {
                return true;
            }

            return false;
        }

        public static bool IsReadOnlyCollection(this Type type)
        {
            if (!IsCollection(type))
                return false;

            // A non-generic type counts only when it derives from ReadOnlyCollectionBase; a
            // generic one only when its definition is ReadOnlyCollection<T> itself.
            if (!type.IsGenericType)
                return typeof(System.Collections.ReadOnlyCollectionBase).IsAssignableFrom(type);

            if (type.GetGenericTypeDefinition() == typeof(System.Collections.ObjectModel.ReadOnlyCollection<>))
                return true;

            return false;

        }

        public static bool IsEnumerable(this Type type)
        {
            // Strings implement IEnumerable but are excluded so that text is not treated as a
            // sequence of chars.
            return type != typeof(string) && (typeof(IEnumerable).IsAssignableFrom(type) || typeof(IEnumerable<>).IsAssignableFrom(type));
        }

        public static bool IsGenericCollection(this Type type)
        {
            Type gType = type.GetInterface("ICollection`1");

            return gType != null;
        }

        public static bool IsList(this Type type)
        {
            return type.GetInterface("IList") != null || type.GetInterface("IList`1") != null;
        }

        public static bool IsGenericList(this Type type)
        {
            return type.GetInterface("IList`1") != null;
        }

        public static Type GetCollectionMemberType(this Type collectionType)
        {
            // For int[,] this still returns int, since only the element type is read.
            if (collectionType.IsArray) // treats arrays as one dimensional
                return collectionType.GetElementType();

            // For List<string> the found ICollection<string> yields string; a type with only the
            // non-generic ICollection falls through to object.
            Type t = collectionType.GetInterface("ICollection`1");
            if (t != null)
            {
                Type[] types = t.GetGenericArguments();
                return types[0];
            }

            return typeof(object);
        }
    }
}
