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
        }

        public string Subject
        {
            get { return _properties.Subject; }
        }

        public string Author
        {
            get { return _properties.Author; }
        }

        public string Company
        {
            get { return _properties.Company; }
        }

        public string Keywords
        {
            get { return _properties.Keywords; }
        }

        public string Comments
        {
            get { return _properties.Comments; }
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
