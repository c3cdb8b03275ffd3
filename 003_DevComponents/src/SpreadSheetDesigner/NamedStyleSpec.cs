/*
 * Holds a named spreadsheet style: a StyleFormat, its name, an optional text exposed as
 * Description, and seven on/off flags for the number, alignment, font, border, fill, indent and
 * protection parts. Every value except the description can be changed after construction.
 */
using System.Windows;
using System.Windows.Controls;
using Fluent;
using GrapeCity.Spreadsheet;



namespace SpreadSheetDesigner
{
    internal class NamedStyleSpec
    {
        private string name;
        private StyleFormat styleFormat;
        private string locale;
        /// <summary>
        /// Each include flag starts false because the constructor never sets them, so callers turn
        /// them on one by one through the properties.
        /// </summary>
        private bool includeNumber;
        private bool includeAlignment;
        private bool includeFont;
        private bool includeBorder;
        private bool includeFill;
        private bool includeIndent;
        private bool includeProtection;

        public bool IncludeNumber
        {
            get { return includeNumber; }
            set { includeNumber = value; }
        }

        public bool IncludeAlignment
        {
            get { return includeAlignment; }
            set { includeAlignment = value; }
        }

        public bool IncludeFont
        {
            get { return includeFont; }
            set { includeFont = value; }
        }

        public bool IncludeBorder
        {
            get { return includeBorder; }
            set { includeBorder = value; }
        }

        public bool IncludeFill
        {
            get { return includeFill; }
            set { includeFill = value; }
        }

        public bool IncludeIndent
        {
            get { return includeIndent; }
            set { includeIndent = value; }
        }

        public bool IncludeProtection
        {
            get { return includeProtection; }
            set { includeProtection = value; }
        }

        /// <summary>
        /// Reads the locale field, which only the constructor sets, so it is null when no third
        /// argument is passed and never changes afterwards.
        /// </summary>
        public string Description
        {
            get { return locale; }
        }

        public StyleFormat StyleFormat
        {
            get { return styleFormat; }
            set { styleFormat = value; }
        }


        public string Name
        {
            get { return name; }
            set { name = value; }
        }



        public NamedStyleSpec(StyleFormat styleFormat, string name, string locale = null)
        {
            // No argument is checked, so a null name or format is stored as given.
            this.styleFormat = styleFormat;
            this.name =name;
            this.locale = locale;   
        }
    }
}
