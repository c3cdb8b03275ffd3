// Stands in for the spreadsheet engine, which can't be had: only the members the parts use.
using System;
using System.Collections.Generic;
using System.Printing;

namespace GrapeCity.Spreadsheet.Printing
{
    /// <summary>Matches the paper a printer reports to the paper sizes a page setup knows.</summary>
    public static partial class PageSetupHelper
    {
        private static readonly Dictionary<PageMediaSizeName, Tuple<PaperKind, string>> Known =
            new Dictionary<PageMediaSizeName, Tuple<PaperKind, string>>
            {
                { PageMediaSizeName.NorthAmericaLetter, Tuple.Create(PaperKind.Size1, "Letter") },
                { PageMediaSizeName.NorthAmericaTabloid, Tuple.Create(PaperKind.Size3, "Tabloid") },
                { PageMediaSizeName.NorthAmericaLegal, Tuple.Create(PaperKind.Size5, "Legal") },
                { PageMediaSizeName.NorthAmericaStatement, Tuple.Create(PaperKind.Size6, "Statement") },
                { PageMediaSizeName.NorthAmericaExecutive, Tuple.Create(PaperKind.Size7, "Executive") },
                { PageMediaSizeName.ISOA3, Tuple.Create(PaperKind.Size8, "A3") },
                { PageMediaSizeName.ISOA4, Tuple.Create(PaperKind.Size9, "A4") },
                { PageMediaSizeName.ISOA5, Tuple.Create(PaperKind.Size11, "A5") },
                { PageMediaSizeName.JISB4, Tuple.Create(PaperKind.Size12, "B4 (JIS)") },
                { PageMediaSizeName.JISB5, Tuple.Create(PaperKind.Size13, "B5 (JIS)") },
                { PageMediaSizeName.NorthAmericaNumber10Envelope, Tuple.Create(PaperKind.Size20, "Envelope #10") },
                { PageMediaSizeName.ISODLEnvelope, Tuple.Create(PaperKind.Size27, "Envelope DL") },
                { PageMediaSizeName.ISOC5Envelope, Tuple.Create(PaperKind.Size28, "Envelope C5") },
                { PageMediaSizeName.ISOB5Envelope, Tuple.Create(PaperKind.Size34, "Envelope B5") },
                { PageMediaSizeName.NorthAmericaMonarchEnvelope, Tuple.Create(PaperKind.Size37, "Envelope Monarch") },
                { PageMediaSizeName.JapanHagakiPostcard, Tuple.Create(PaperKind.Size43, "Japanese Postcard") },
            };

        /// <summary>
        /// Gives the paper size for a printer's media name with its display name, or null when the
        /// media has no paper size here.
        /// </summary>
        public static Tuple<PaperSize, string> GetPaperSize(PageMediaSizeName name)
        {
            Tuple<PaperKind, string> known;
            if (!Known.TryGetValue(name, out known))
            {
                return null;
            }
            return Tuple.Create(new PaperSize(known.Item1), known.Item2);
        }
    }
}
