// Stands in for the spreadsheet engine, which cannot be had: only what the parts call.
namespace GrapeCity.Spreadsheet.IO.OpenXml
{
    /// <summary>Converts between pixels at a given dpi and inches or centimetres.</summary>
    public static partial class UnitConverter
    {
        public static double InchesToPixels(double inches, double dpi)
        {
            return inches * dpi;
        }

        public static double PixelsToInches(double pixels, double dpi)
        {
            return pixels / dpi;
        }

        public static double PixelsToCentimeters(double pixels, double dpi)
        {
            return pixels / dpi * 2.54;
        }

        /// <summary>Device-independent pixels (96 an inch) to inches.</summary>
        public static double PixelsToInches(double pixels)
        {
            return PixelsToInches(pixels, 96);
        }

        /// <summary>Device-independent pixels (96 an inch) to centimetres.</summary>
        public static double PixelsToCentimeters(double pixels)
        {
            return PixelsToCentimeters(pixels, 96);
        }
    }
}
