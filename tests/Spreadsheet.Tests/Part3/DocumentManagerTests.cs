/*
 * Checks DocumentManager's private static EnsureExtension and GetExtension, reached through
 * reflection.
 */
using System.Reflection;
using Xunit;

namespace Spreadsheet.Tests.Part3
{
    public class DocumentManagerTests
    {
        /// <summary>
        /// Finds the non-public static method by name and invokes it with the path as its only
        /// argument; if the name is not found, GetMethod returns null and Invoke throws
        /// NullReferenceException.
        /// </summary>
        private static string Call(string method, string path)
        {
            return (string)typeof(DocumentManager).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { path });
        }

        [Fact]
        public void SavedNamesKeepAKnownExtensionAndOtherwiseGetXlsx()
        {
            // A name without a known extension gains .xlsx, even when it already has another one
            // such as .txt; a known one such as .CSV is kept with its case, and null stays null.
            Assert.Equal("book.xlsx", Call("EnsureExtension", "book"));
            Assert.Equal("a.txt.xlsx", Call("EnsureExtension", "a.txt"));
            Assert.Equal("a.CSV", Call("EnsureExtension", "a.CSV"));
            Assert.Null(Call("EnsureExtension", null));
        }

        [Fact]
        public void FormatFollowsTheExtensionAndFallsBackToXlsx()
        {
            // A known extension is returned in lower case; an unknown or missing extension falls
            // back to .xlsx.
            Assert.Equal(".xlsm", Call("GetExtension", @"C:\d\a.XLSM"));
            Assert.Equal(".csv", Call("GetExtension", "a.csv"));
            Assert.Equal(".xlsx", Call("GetExtension", "a.txt"));
            Assert.Equal(".xlsx", Call("GetExtension", "a"));
        }
    }
}
