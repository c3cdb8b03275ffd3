/*
 * Saves spread control view settings in a "wpfWorkbook" element of the workbook's extension data
 * and restores them on load. IsRequiredExport decides whether the element is written at all, and
 * ExportExtensionData writes an attribute only for each setting that differs from its default.
 * ImportExtensionData only buffers the parsed attributes in nullable fields. Those values reach a
 * spread only when Load is called afterwards, so a setting absent from the file keeps the spread's
 * current value, except auto-fit mode, which is preset.
 */
using System;
using System.Linq;
using System.Windows;
using System.Xml;
using GrapeCity.IO.Packaging;
using GrapeCity.Spreadsheet;
using GrapeCity.Spreadsheet.IO.Exchangeable;
using GrapeCity.Spreadsheet.IO.OpenXml;
using ImportContext = GrapeCity.Spreadsheet.IO.OpenXml.ImportContext;
using System.Globalization;
using GrapeCity.Spreadsheet.IO.Utility;

namespace GrapeCity.Wpf.SpreadSheet.UI
{
    internal sealed class WpfWorkbookExtension : IExtension<Workbook>
    {
        WpfWorkbook _workbook;
        /// <summary>
        /// Each nullable field holds a value read on import. Null means the attribute was absent,
        /// and Load then leaves the matching spread property as it is.
        /// </summary>
        MergedCellSelectionPolicy? _mergedCellSelectionPolicy;
        DragDropMode? _dragDropMode;
        AutoFitMode? _autoFitMode;
        bool? _allowUserZoom;
        VerticalScrollMode? _verticalScrollMode;
        HorizontalScrollMode? _horizontalScrollMode;
        int? _verticalScrollBarSmallChange;
        int? _horizontalScrollBarSmallChange;
        SelectionStyle? _selectionStyle;

        public WpfWorkbookExtension(WpfWorkbook workbook)
        {
            _workbook = workbook;
            // Presetting All means Load always assigns AutoFitMode. Export omits the attribute
            // exactly when the mode is All, so a file without it still restores All.
            _autoFitMode = AutoFitMode.All;
        }

        /// <summary>
        /// Identifies this extension's data. Each read builds a new Guid, but always with the same
        /// value.
        /// </summary>
        public Guid Key
        {
            get { return new Guid("09BFFD1F-9813-4A65-AB8E-B303C84B5CDB"); }
        }

        /// <summary>
        /// Nothing to set up or tear down here; the workbook is bound once through the constructor.
        /// </summary>
        public void Attach(Workbook owner)
        {
        }

        public void Detach(Workbook owner)
        {
        }

        /// <summary>
        /// Enum values are written as their integer values in the invariant culture, the form that
        /// ImportExtensionData parses back. The merged-cell policy, selection style, drag-drop mode
        /// and auto-fit mode are read from the spread's underscore fields rather than its
        /// properties.
        /// </summary>
        public void ExportExtensionData(XmlWriter writer, ExportContext context, IExtensibleObject<Workbook> extensibleObject, Guid key)
        {
            BelnoRex spread = _workbook.Spread;
            CultureInfo invariantCulture = CultureInfo.InvariantCulture;
            writer.WriteStartElement("wpfWorkbook");
            var policy = spread._mergedCellSelectionPolicy;
            if (policy != MergedCellSelectionPolicy.Default)
            {
                writer.WriteAttributeString("mergedCellSelectionPolicy", ((int)policy).ToString(invariantCulture));
            }
            if (spread.VerticalScrollMode != VerticalScrollMode.Default)
            {
                writer.WriteAttributeString("verticalScrollMode", ((int)spread.VerticalScrollMode).ToString(invariantCulture));
            }
            // 16 is the default small change, so only other values are written; the same holds for
            // the horizontal one.
            if (spread.VerticalScrollBarSmallChange != 16)
            {
                writer.WriteAttributeString("verticalScrollBarSmallChange", spread.VerticalScrollBarSmallChange.ToString(invariantCulture));
            }
            if (spread.HorizontalScrollMode != HorizontalScrollMode.Default)
            {
                writer.WriteAttributeString("horizontalScrollMode", ((int)spread.HorizontalScrollMode).ToString(invariantCulture));
            }
            if (spread.HorizontalScrollBarSmallChange != 16)
            {
                writer.WriteAttributeString("horizontalScrollBarSmallChange", spread.HorizontalScrollBarSmallChange.ToString(invariantCulture));
            }
            var selectionStyle = spread._selectionStyle;
            if (selectionStyle != SelectionStyle.Default)
            {
                writer.WriteAttributeString("selectionStyle", ((int)selectionStyle).ToString(invariantCulture));
            }
            if (spread._dragDropMode != DragDropMode.Range)
            {
                writer.WriteAttributeString("dragDropMode", ((int)spread._dragDropMode).ToString(invariantCulture));
            }
            if (spread._autoFitMode != AutoFitMode.All)
            {
                writer.WriteAttributeString("autoFitMode", ((int)spread._autoFitMode).ToString(invariantCulture));
            }
            // Zoom is written only when allowed, as "1"; false is the default and is left out.
            if (spread.AllowUserZoom)
            {
                writer.WriteAttributeString("allowUserZoom", "1");
            }
            writer.WriteEndElement();
        }

        public void ImportExtensionData(XmlReader reader, PackagePart packagePart, ImportContext context, IExtensibleObject<Workbook> extensibleObject, Guid key)
        {
            // Read before moving to the attributes, because once the reader sits on an attribute
            // node IsEmptyElement reports false.
            bool isEmptyElement = reader.IsEmptyElement;
            if (reader.MoveToFirstAttribute())
            {
                do
                {
                    // Unknown attribute names fall through and are ignored. int.Parse throws on a
                    // non-numeric value, and the enum casts accept any integer.
                    switch (reader.LocalName)
                    {
                        case "mergedCellSelectionPolicy":
                            _mergedCellSelectionPolicy = (MergedCellSelectionPolicy)int.Parse(reader.Value);
                            break;
                        case "verticalScrollMode":
                            _verticalScrollMode = (VerticalScrollMode)int.Parse(reader.Value);
                            break;
                        case "verticalScrollBarSmallChange":
                            _verticalScrollBarSmallChange = int.Parse(reader.Value);
                            break;
                        case "horizontalScrollMode":
                            _horizontalScrollMode = (HorizontalScrollMode)int.Parse(reader.Value);
                            break;
                        case "horizontalScrollBarSmallChange":
                            _horizontalScrollBarSmallChange = int.Parse(reader.Value);
                            break;
                        case "selectionStyle":
                            _selectionStyle = (SelectionStyle)int.Parse(reader.Value);
                            break;
                        case "dragDropMode":
                            _dragDropMode = (DragDropMode)int.Parse(reader.Value);
                            break;
                        case "autoFitMode":
                            _autoFitMode = (AutoFitMode)int.Parse(reader.Value);
                            break;
                        case "allowUserZoom":
                            // Unlike the others, this attribute goes through
                            // OpenXmlHelper.ReadAttributeAsBoolean rather than int.Parse, matching
                            // the "1" written on export.
                            _allowUserZoom = OpenXmlHelper.ReadAttributeAsBoolean(reader);
                            break;
                    }
                }
                while (reader.MoveToNextAttribute());
            }
            // Skips any child content so the reader ends on this element's end tag; an empty element has
            // nothing to skip.
            if (!isEmptyElement)
            {
                OpenXmlHelper.IgnoreReadingElement(reader);
            }
        }

        /// <summary>
        /// ReadLocalValue returns UnsetValue for a property never set on this spread. The element
        /// is therefore written as soon as any one of the nine properties has a local value, even
        /// one equal to its default, in which case the element may have no attributes.
        /// </summary>
        public bool IsRequiredExport(ExportContext context, Guid key)
        {
            BelnoRex belnoRex = _workbook.Spread;
            var properties = new DependencyProperty[]
                {
                    BelnoRex.MergedCellSelectionPolicy_Property,
                    BelnoRex.DragDropMode_Property,
                    BelnoRex.AutoFitMode_Property,
                    BelnoRex.HorizontalScrollMode_Property,
                    BelnoRex.HorizontalScrollBarSmallChange_Property,
                    BelnoRex.VerticalScrollMode_Property,
                    BelnoRex.VerticalScrollBarSmallChange_Property,
                    BelnoRex.SelectionStyle_Property,
                    BelnoRex.AllowUserZoom_Property,
                };
            for (int i = 0; i < properties.Length; ++i)
            {
                if (belnoRex.ReadLocalValue(properties[i]) != DependencyProperty.UnsetValue)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Applies only the values buffered by ImportExtensionData, so it must run after import.
        /// Calling it again reapplies the same values, since the fields are not cleared.
        /// </summary>
        internal void Load(BelnoRex spread)
        {
            if (_mergedCellSelectionPolicy != null)
            {
                spread.MergedCellSelectionPolicy = _mergedCellSelectionPolicy.Value;
            }
            if (_horizontalScrollMode != null)
            {
                spread.HorizontalScrollMode = _horizontalScrollMode.Value;
            }
            if (_horizontalScrollBarSmallChange != null)
            {
                spread.HorizontalScrollBarSmallChange = _horizontalScrollBarSmallChange.Value;
            }
            if (_verticalScrollMode != null)
            {
                spread.VerticalScrollMode = _verticalScrollMode.Value;
            }
            if (_verticalScrollBarSmallChange != null)
            {
                spread.VerticalScrollBarSmallChange = _verticalScrollBarSmallChange.Value;
            }
            if (_selectionStyle != null)
            {
                spread.SelectionStyle = _selectionStyle.Value;
            }
            if (_dragDropMode != null)
            {
                spread.DragDropMode = _dragDropMode.Value;
            }
            if (_autoFitMode != null)
            {
                spread.AutoFitMode = _autoFitMode.Value;
            }
            if (_allowUserZoom != null)
            {
                spread.AllowUserZoom = _allowUserZoom.Value;
            }
        }
    }
}
