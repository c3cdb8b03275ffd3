// Stands in for the spreadsheet engine, which cannot be had: only what the parts call.
using ClosedXML.Excel;

namespace GrapeCity.Spreadsheet
{
    /// <summary>The built-in document properties of a workbook, kept in its package.</summary>
    public partial class DocumentProperties
    {
        private readonly XLWorkbookProperties _properties;

        internal DocumentProperties(XLWorkbookProperties properties)
        {
            _properties = properties;
        }

        public string Title
        {
            get { return _properties.Title; }
            set { _properties.Title = value; }
        }

        public string Subject
        {
            get { return _properties.Subject; }
            set { _properties.Subject = value; }
        }

        public string Author
        {
            get { return _properties.Author; }
            set { _properties.Author = value; }
        }

        public string Company
        {
            get { return _properties.Company; }
            set { _properties.Company = value; }
        }

        public string Keywords
        {
            get { return _properties.Keywords; }
            set { _properties.Keywords = value; }
        }

        public string Comments
        {
            get { return _properties.Comments; }
            set { _properties.Comments = value; }
        }

        internal void CopyTo(XLWorkbookProperties target)
        {
            target.Title = Title;
            target.Subject = Subject;
            target.Author = Author;
            target.Company = Company;
            target.Keywords = Keywords;
            target.Comments = Comments;
        }
    }
}
