using System;
using GrapeCity.Wpf.SpreadSheet.Printing;
using Xunit;

namespace Spreadsheet.Tests.Part1
{
    public class PrintPaginationTests
    {
        [Fact]
        public void LinesFillPagesWhole()
        {
            var pages = PrintPagination.Split(new double[] { 40, 40, 40, 0, 40, 40 }, 100);
            Assert.Equal(new[] { Tuple.Create(0, 1), Tuple.Create(2, 4), Tuple.Create(5, 5) }, pages);
        }

        [Fact]
        public void LineLongerThanPageGetsItsOwnPage()
        {
            var pages = PrintPagination.Split(new double[] { 30, 250, 30 }, 100);
            Assert.Equal(new[] { Tuple.Create(0, 0), Tuple.Create(1, 1), Tuple.Create(2, 2) }, pages);
        }

        [Fact]
        public void NoLinesNoPages_AndPageMustHaveRoom()
        {
            Assert.Empty(PrintPagination.Split(new double[0], 100));
            Assert.Throws<ArgumentOutOfRangeException>(() => PrintPagination.Split(new double[] { 1 }, 0));
        }
    }
}
