// Stands in for the spreadsheet engine, which cannot be had: only what the parts call.
using System;
using System.Xml;
using GrapeCity.Spreadsheet.IO.Exchangeable;

namespace GrapeCity.Spreadsheet.IO.OpenXml
{
    /// <summary>Host data carried by an engine object (a workbook, its styles) through save and load.</summary>
    public partial interface IExtension<T>
    {
        Guid Key { get; }

        void Attach(T owner);

        bool IsRequiredExport(ExportContext context, Guid key);

        void ExportExtensionData(XmlWriter writer, ExportContext context, IExtensibleObject<T> extensibleObject, Guid key);

        void ImportExtensionData(XmlReader reader, GrapeCity.IO.Packaging.PackagePart packagePart, ImportContext context, IExtensibleObject<T> extensibleObject, Guid key);
    }
}
