using System;

namespace GrapeCity.Wpf.SpreadSheet
{
    /// <summary>
    /// Where a scrolled-to cell lands in its pane.
    /// </summary>
    public enum ScrollMode
    {
        /// <summary>The cell becomes the first visible cell.</summary>
        TopLeft,
        /// <summary>The pane moves only as far as needed to show the cell.</summary>
        Nearest,
        /// <summary>The cell is centred.</summary>
        Center,
        /// <summary>The pane moves by one cell.</summary>
        OneStep,
        /// <summary>The pane moves by two cells.</summary>
        TwoStep,
    }
}
