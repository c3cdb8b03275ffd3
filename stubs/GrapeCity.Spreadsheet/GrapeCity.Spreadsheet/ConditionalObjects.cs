// Stands in for the spreadsheet engine, which cannot be had: only what the parts call.
namespace GrapeCity.Spreadsheet
{
    /// <summary>
    /// Rules a sheet keeps for blocks of cells: the rule of a cell, and what running it on a
    /// value gives.
    /// </summary>
    public abstract partial class ConditionalObjects<TExecutor, TObject, TResult>
        where TObject : class
    {
        /// <summary>The rule of the cell, or null.</summary>
        public abstract TObject this[int row, int column] { get; }

        /// <summary>Runs the cell's rule on a value that is to go into the cell.</summary>
        public abstract TResult Execute(int row, int column, object value);
    }
}
