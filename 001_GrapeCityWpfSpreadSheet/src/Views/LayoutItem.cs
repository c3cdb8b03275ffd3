using System;

namespace GrapeCity.Wpf.SpreadSheet.Views
{
    /// <summary>
    /// A run of consecutive visible elements that share one size. Index to Index2 are the view
    /// indexes it covers, and ModelIndex is the model index of its first element.
    /// </summary>
    internal struct LayoutItem : IEquatable<LayoutItem>
    {
        /// <summary>
        /// Gets Index
        /// </summary>
        /// <value> Index. </value>
        public int Index { get; }

        /// <summary>
        /// Gets Index2
        /// </summary>
        /// <value> Index2. </value>
        public int Index2 { get; }

        /// <summary>
        /// Gets ModelIndex
        /// </summary>
        /// <value> ModelIndex. </value>
        public int ModelIndex { get; }

        /// <summary>
        /// Gets Size
        /// </summary>
        /// <value> Size. </value>
        public double Size { get; }

        /// <summary>
        /// Gets or sets BlockStartPosition
        /// </summary>
        /// <value> BlockStartPosition. </value>
        public double BlockStartPosition { get; set; }

        /// <summary>
        /// Gets Resizable
        /// </summary>
        /// <value> Resizable. </value>
        public bool Resizable { get; }

        /// <summary>
        /// Gets MergePolicy
        /// </summary>
        /// <value> MergePolicy. </value>
        public GrapeCity.Spreadsheet.MergePolicy MergePolicy { get; }

        /// <summary>
        /// Initializes a new instance of the <see cref="LayoutItem" /> structure.
        /// </summary>
        /// <param name="owner">                Specifies the owner of instance</param>
        /// <param name="startIndex">           Zero-based index where the item is located at start index.</param>
        /// <param name="endIndex"> specifies   Zero-based index where the item is located at end index.</param>
        /// <param name="size"> Specifies       The actual size of the item resolved by the current zoom level.</param>
        /// <param name="resizable">            Specifies the item can be resized or not</param>
        /// <param name="mergePolicy">          Specifies The merge policy of the item </param>
        public LayoutItem(LayoutModel owner, int startIndex, int endIndex, int startModelIndex,
            double size, double blockStartPosition, bool resizable, GrapeCity.Spreadsheet.MergePolicy mergePolicy)
        {
            this.Index = startIndex;
            this.Index2 = endIndex;
            this.ModelIndex = startModelIndex;
            this.Size = size;
            this.Resizable = resizable; 
            this.MergePolicy = mergePolicy;
            this.BlockStartPosition = blockStartPosition;
        }

        /// <summary>
        /// Gets ModelIndex2
        /// </summary>
        /// <returns> The model index 2. </returns>
        /// <value> ModelIndex2. </value>
        public int ModelIndex2
        {
            // Run items are contiguous in both model and view space, so the model range is exactly
            // as long as the view range.
            get
            {
                return this.ModelIndex + (this.Index2 - this.Index);
            }
        }

        #region IEquatable<LayoutItem> Members
        /// <summary>
        /// Checks for equality.
        /// </summary>
        /// <param name="other">The <see cref="LayoutItem" />, to which the current instance will be compared.</param>
        /// <returns>
        /// true if the index of the specified <see cref="LayoutItem" /> is equal
        /// to the index of the current instance, otherwise false.
        /// </returns>
        public bool Equals(LayoutItem other)
        {
            return Index == other.Index;
        }

        #endregion
    }
}
