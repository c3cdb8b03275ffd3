// Stands in for the spreadsheet engine, which cannot be had: only what the parts call.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using DocumentFormat.OpenXml.Packaging;
using GrapeCity.Spreadsheet.IO.Exchangeable;
using GrapeCity.Spreadsheet.IO.OpenXml;

namespace GrapeCity.Spreadsheet
{
    /// <summary>
    /// Keeps what the host adds to a workbook in a custom XML part of the package: the workbook's
    /// and the styles' extensions, and each worksheet's cell types, each written and read by the
    /// extension itself (a cell type is the styles' extension of its key, made on open by
    /// <see cref="Styles.CreateExtension"/>), and its charts, custom table styles (with the
    /// tables using them and the default style) and custom cell styles (with the cell style names
    /// of each sheet's blocks), which ClosedXML does not write.
    /// ClosedXML writes and reads everything else.
    /// </summary>
    internal static class ExtensionPart
    {
        private const string Namespace = "urn:spreadsheet:extensions";

        /// <summary>Adds the part to a package ClosedXML has written, replacing one kept from the opened file.</summary>
        internal static void Write(Workbook workbook, Stream package, ExportContext context)
        {
            using (var document = SpreadsheetDocument.Open(package, true))
            {
                var workbookPart = document.WorkbookPart;
                foreach (var old in workbookPart.CustomXmlParts.Where(IsExtensionPart).ToList())
                {
                    workbookPart.DeletePart(old);
                }
                var part = workbookPart.AddCustomXmlPart(CustomXmlPartType.CustomXml);
                using (var stream = part.GetStream(FileMode.Create))
                using (var writer = XmlWriter.Create(stream))
                {
                    Write(workbook, writer, context);
                }
            }
        }

        private static void Write(Workbook workbook, XmlWriter writer, ExportContext context)
        {
            IExtensibleObject<Workbook> extensibleWorkbook = workbook;
            IExtensibleObject<Styles> styles = workbook.Styles;
            writer.WriteStartElement("extensions", Namespace);
            writer.WriteStartElement("workbook");
            foreach (var extension in extensibleWorkbook.Extensions)
            {
                if (extension.IsRequiredExport(context, extension.Key))
                {
                    writer.WriteStartElement("extension");
                    writer.WriteAttributeString("key", extension.Key.ToString());
                    extension.ExportExtensionData(writer, context, extensibleWorkbook, extension.Key);
                    writer.WriteEndElement();
                }
            }
            writer.WriteEndElement();
            writer.WriteStartElement("styles");
            foreach (var extension in styles.Extensions)
            {
                if (extension.IsRequiredExport(context, extension.Key))
                {
                    writer.WriteStartElement("extension");
                    writer.WriteAttributeString("key", extension.Key.ToString());
                    extension.ExportExtensionData(writer, context, styles, extension.Key);
                    writer.WriteEndElement();
                }
            }
            writer.WriteEndElement();
            new XElement("tableStyles", new XAttribute("default", workbook.DefaultTableStyle.Name),
                workbook.TableStyles.Cast<TableStyle>().Where(s => !s.BuiltIn).Select(s => s.ToXml())).WriteTo(writer);
            new XElement("cellStyles", workbook.Styles.Cast<Style>().Where(s => !s.BuiltIn).Select(s => s.ToXml())).WriteTo(writer);
            foreach (Worksheet sheet in workbook.Worksheets)
            {
                writer.WriteStartElement("sheet");
                writer.WriteAttributeString("name", sheet.Name);
                foreach (var entry in sheet.CopyCellTypes())
                {
                    // Only a cell type that is an extension of the styles can say what it is; an
                    // entry with no type (cleared cells) is written without a key.
                    var extension = entry.CellType as IExtension<Styles>;
                    if (extension == null && entry.CellType != null)
                    {
                        continue;
                    }
                    writer.WriteStartElement("cellType");
                    if (extension != null)
                    {
                        writer.WriteAttributeString("key", extension.Key.ToString());
                    }
                    writer.WriteAttributeString("row", entry.Range.Row.ToString(CultureInfo.InvariantCulture));
                    writer.WriteAttributeString("column", entry.Range.Column.ToString(CultureInfo.InvariantCulture));
                    writer.WriteAttributeString("row2", entry.Range.Row2.ToString(CultureInfo.InvariantCulture));
                    writer.WriteAttributeString("column2", entry.Range.Column2.ToString(CultureInfo.InvariantCulture));
                    if (extension != null && extension.IsRequiredExport(context, extension.Key))
                    {
                        extension.ExportExtensionData(writer, context, styles, extension.Key);
                    }
                    writer.WriteEndElement();
                }
                sheet.Drawing.ChartsToXml().ForEach(chart => chart.WriteTo(writer));
                foreach ((Reference range, string name) in sheet.CopyStyleNames())
                {
                    new XElement("styleName", new XAttribute("name", name), new XAttribute("row", range.Row), new XAttribute("column", range.Column),
                        new XAttribute("row2", range.Row2), new XAttribute("column2", range.Column2)).WriteTo(writer);
                }
                foreach (ITable table in sheet.Tables)
                {
                    if (table.TableStyle != null && !table.TableStyle.BuiltIn)
                    {
                        new XElement("table", new XAttribute("name", table.Name), new XAttribute("style", table.TableStyle.Name)).WriteTo(writer);
                    }
                }
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
        }

        /// <summary>Reads the part, when the package has one, into a workbook ClosedXML has read.</summary>
        internal static void Read(Workbook workbook, Stream package, ImportContext context)
        {
            using (var document = SpreadsheetDocument.Open(package, false))
            {
                var workbookPart = document.WorkbookPart;
                var part = workbookPart?.CustomXmlParts.FirstOrDefault(IsExtensionPart);
                if (part == null)
                {
                    return;
                }
                var packagePart = new GrapeCity.IO.Packaging.PackagePart(part.Uri);
                using (var stream = part.GetStream(FileMode.Open, FileAccess.Read))
                using (var reader = XmlReader.Create(stream))
                {
                    reader.MoveToContent();
                    while (reader.Read())
                    {
                        if (reader.NodeType != XmlNodeType.Element)
                        {
                            continue;
                        }
                        switch (reader.LocalName)
                        {
                            case "workbook":
                                ReadExtensions(reader, packagePart, context, (IExtensibleObject<Workbook>)workbook, key => null);
                                break;
                            case "styles":
                                ReadExtensions(reader, packagePart, context, (IExtensibleObject<Styles>)workbook.Styles, key => workbook.Styles.CreateExtensionFor(reader, context, key));
                                break;
                            case "tableStyles":
                                using (var list = reader.ReadSubtree())
                                {
                                    XElement styles = XElement.Load(list);
                                    styles.Elements("tableStyle").ToList().ForEach(workbook.TableStyles.ReadStyle);
                                    workbook.DefaultTableStyle = workbook.TableStyles[(string)styles.Attribute("default")];
                                }
                                break;
                            case "cellStyles":
                                using (var list = reader.ReadSubtree())
                                {
                                    XElement.Load(list).Elements("cellStyle").ToList().ForEach(workbook.Styles.ReadStyle);
                                }
                                break;
                            case "sheet":
                                ReadCellTypes(reader, packagePart, context, workbook, workbook.Worksheets[reader.GetAttribute("name")]);
                                break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Hands each extension element to the owner's extension of that key, or to one made for
        /// it (then attached); the data of a key nobody knows is skipped.
        /// </summary>
        private static void ReadExtensions<T>(XmlReader reader, GrapeCity.IO.Packaging.PackagePart packagePart, ImportContext context, IExtensibleObject<T> owner, Func<Guid, IExtension<T>> create)
        {
            using (var list = reader.ReadSubtree())
            {
                list.Read();
                while (list.Read())
                {
                    if (list.NodeType != XmlNodeType.Element || list.LocalName != "extension")
                    {
                        continue;
                    }
                    var key = new Guid(list.GetAttribute("key"));
                    var extension = owner.Extensions[key];
                    if (extension == null)
                    {
                        extension = create(key);
                        if (extension != null)
                        {
                            owner.Extensions.Add(extension);
                        }
                    }
                    ReadData(list, extension, packagePart, context, owner, key);
                }
            }
        }

        /// <summary>
        /// Makes each cell type through the styles' extension of its key, lets it read its data and
        /// gives it to its range again, in the order written; one the host cannot make is left out,
        /// and an entry with no key clears its range again. The sheet's charts are put back too, its
        /// tables' custom styles and the cell style names of its blocks.
        /// </summary>
        private static void ReadCellTypes(XmlReader reader, GrapeCity.IO.Packaging.PackagePart packagePart, ImportContext context, Workbook workbook, Worksheet sheet)
        {
            using (var list = reader.ReadSubtree())
            {
                list.Read();
                while (list.Read())
                {
                    if (sheet != null && list.NodeType == XmlNodeType.Element && list.LocalName == "chart")
                    {
                        using (var chart = list.ReadSubtree())
                        {
                            sheet.Drawing.ReadChart(XElement.Load(chart));
                        }
                        continue;
                    }
                    if (sheet != null && list.NodeType == XmlNodeType.Element && list.LocalName == "table")
                    {
                        sheet.Tables[list.GetAttribute("name")].TableStyle = workbook.TableStyles[list.GetAttribute("style")];
                        continue;
                    }
                    if (sheet != null && list.NodeType == XmlNodeType.Element && list.LocalName == "styleName")
                    {
                        sheet.SetStyleName(new Reference(
                            int.Parse(list.GetAttribute("row"), CultureInfo.InvariantCulture),
                            int.Parse(list.GetAttribute("column"), CultureInfo.InvariantCulture),
                            int.Parse(list.GetAttribute("row2"), CultureInfo.InvariantCulture),
                            int.Parse(list.GetAttribute("column2"), CultureInfo.InvariantCulture)), list.GetAttribute("name"));
                        continue;
                    }
                    if (sheet == null || list.NodeType != XmlNodeType.Element || list.LocalName != "cellType")
                    {
                        continue;
                    }
                    var keyText = list.GetAttribute("key");
                    var range = new Reference(
                        int.Parse(list.GetAttribute("row"), CultureInfo.InvariantCulture),
                        int.Parse(list.GetAttribute("column"), CultureInfo.InvariantCulture),
                        int.Parse(list.GetAttribute("row2"), CultureInfo.InvariantCulture),
                        int.Parse(list.GetAttribute("column2"), CultureInfo.InvariantCulture));
                    if (keyText == null)
                    {
                        sheet.SetCellType(range, null);
                        continue;
                    }
                    var key = new Guid(keyText);
                    var extension = workbook.Styles.CreateExtensionFor(list, context, key);
                    ReadData(list, extension, packagePart, context, workbook.Styles, key);
                    if (extension is ICellType cellType)
                    {
                        sheet.SetCellType(range, cellType);
                    }
                }
            }
        }

        /// <summary>
        /// Gives the extension the element its export wrote inside the wrapper the reader stands
        /// on, and leaves the reader on the wrapper's end whatever the extension read.
        /// </summary>
        private static void ReadData<T>(XmlReader reader, IExtension<T> extension, GrapeCity.IO.Packaging.PackagePart packagePart, ImportContext context, IExtensibleObject<T> owner, Guid key)
        {
            using (var wrapper = reader.ReadSubtree())
            {
                wrapper.Read();
                while (wrapper.Read())
                {
                    if (wrapper.NodeType == XmlNodeType.Element)
                    {
                        if (extension != null)
                        {
                            using (var data = wrapper.ReadSubtree())
                            {
                                data.Read();
                                extension.ImportExtensionData(data, packagePart, context, owner, key);
                            }
                        }
                        break;
                    }
                }
            }
        }

        private static bool IsExtensionPart(CustomXmlPart part)
        {
            using (var stream = part.GetStream(FileMode.Open, FileAccess.Read))
            using (var reader = XmlReader.Create(stream))
            {
                try
                {
                    return reader.MoveToContent() == XmlNodeType.Element && reader.LocalName == "extensions" && reader.NamespaceURI == Namespace;
                }
                catch (XmlException)
                {
                    return false;
                }
            }
        }
    }
}
