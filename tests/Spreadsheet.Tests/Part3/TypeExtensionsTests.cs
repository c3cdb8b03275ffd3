/*
 * Checks the Type extension predicates and GetCollectionMemberType.
 */
using System;
using System.Collections.Generic;
using DevComponents.WPF.Controls;
using Xunit;

namespace Spreadsheet.Tests.Part3
{
    public class TypeExtensionsTests
    {
        [Fact]
        public void NullableCountsTheOpenHelperClassToo()
        {
            Assert.True(typeof(int?).IsNullable());
            // The non-generic Nullable helper class also counts as nullable; int does not, and a
            // null Type gives false rather than throwing.
            Assert.True(typeof(Nullable).IsNullable());
            Assert.False(typeof(int).IsNullable());
            Assert.False(((Type)null).IsNullable());
        }

        [Fact]
        public void SingleIsIntegralButDecimalIsNot()
        {
            // float counts as integral while decimal does not, yet decimal is still numeric.
            Assert.True(typeof(float).IsNumericIntegral());
            Assert.False(typeof(decimal).IsNumericIntegral());
            Assert.True(typeof(decimal).IsNumeric());
            Assert.False(typeof(string).IsNumeric());
        }

        [Fact]
        public void EnumerableExcludesStrings()
        {
            // string is reported as not enumerable although it implements IEnumerable<char>, while
            // arrays are enumerable.
            Assert.False(typeof(string).IsEnumerable());
            Assert.True(typeof(int[]).IsEnumerable());
        }

        [Fact]
        public void MemberTypeComesFromArrayOrCollectionElseObject()
        {
            // An array gives its element type, a generic collection gives its type argument, and a
            // non-generic ArrayList falls back to object.
            Assert.Equal(typeof(string), typeof(string[]).GetCollectionMemberType());
            Assert.Equal(typeof(int), typeof(HashSet<int>).GetCollectionMemberType());
            Assert.Equal(typeof(object), typeof(System.Collections.ArrayList).GetCollectionMemberType());
        }
    }
}
