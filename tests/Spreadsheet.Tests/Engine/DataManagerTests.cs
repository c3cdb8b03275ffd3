using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using GrapeCity.Spreadsheet.Data;
using Xunit;

namespace Spreadsheet.Tests.Engine
{
    public class DataManagerTests
    {
        public class Item
        {
            [DisplayName("Cost")]
            [Range(0, 5000)]
            public double Amount { get; set; }

            public string Note { get; set; }
        }

        [Fact]
        public void BoundColumnsComeFromTheItemTypeAndValuesAreChecked()
        {
            var manager = new DataManager { DataSource = new List<Item> { new Item() } };

            Assert.Equal(typeof(Item), manager.ItemType);
            Assert.True(manager.DataAllowAddNew);
            Assert.True(manager.IsColumnBound(1));
            Assert.False(manager.IsColumnBound(2));
            Assert.Equal("Cost", manager.GetDataColumnCaption(0));
            Assert.Equal(typeof(double), manager.GetDataColumnType(0));
            Assert.True(manager.IsValidValue(0, 0, 120.0, out _));
            Assert.False(manager.IsValidValue(0, 0, 9000.0, out string error));
            Assert.Contains("Cost", error);
        }
    }
}
