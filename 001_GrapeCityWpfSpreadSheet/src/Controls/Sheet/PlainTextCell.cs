/*
 * Formats one spreadsheet cell value through the workbook's number formatter and either draws it
 * into a WPF DrawingContext or, when given a null context, measures the size it would need. The
 * constructor settles what depends only on style and value: formatted text, font color, icon
 * inset, border insets, overflow mode and the effective alignment, which it writes back into
 * _alignment. Arrange supplies the clip rectangle that overflowing text is drawn within. Render
 * then picks hash characters, fill or repeat-character expansion, a shortened auto number or
 * shrink-to-fit, and hands the final string to the horizontal, rotated or top-down layout routine.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.TextFormatting;
using GrapeCity.CalcEngine;
using GrapeCity.Spreadsheet;
using GrapeCity.Wpf.SpreadSheet.Common;
using GrapeCity.Wpf.SpreadSheet.Views.Spreadsheet;
using GrapeCity.Windows.Media.TextFormatting;
using HorizontalAlignment = GrapeCity.Spreadsheet.HorizontalAlignment;
using VerticalAlignment = GrapeCity.Spreadsheet.VerticalAlignment;

namespace GrapeCity.Wpf.SpreadSheet.Controls.Sheet
{
	/// <summary>
	/// Element for one cell's plain text; through ICellOverflow it exposes Overflow, DesiredSize
	/// and VisualRect, which describe how its text is clipped or spills past the cell.
	/// </summary>
	internal sealed class PlainTextCell : UIElement, IIndexedControlPresenter, ICellOverflow
	{
		/// <summary>
		/// Upper bound on the line width passed to the text formatter in the private Render
		/// overload; wider areas are clamped to it.
		/// </summary>
		internal const double MAX_RENDER_SIZE = 3579139.0D;
		#region Fields
		/// <summary>
		/// Formatter output; RepeatIndex, DisplayStyle, Color and Success steer most branches, and
		/// for margin cells the repeat character may be stripped in the constructor.
		/// </summary>
		private FormatResult _formatResult;
		/// <summary>
		/// Style font for the cell; the constructor may replace its color with one chosen by the
		/// number format, and Render builds the text run properties from it.
		/// </summary>
		private Font _font;
		/// <summary>
		/// Starts as the style alignment and is rewritten by CorrectSettings and the margin-cell
		/// branch, so later code sees resolved values: General replaced by a concrete side, and
		/// wrap and shrink flags cleared where they cannot apply.
		/// </summary>
		private Alignment _alignment;
		/// <summary>
		/// Set when rotated text that does not fit is replaced by a run of '#'; it forces centered
		/// text alignment and keeps dynamic space positions off the replacement string.
		/// </summary>
		private bool _displayHashChars;
		/// <summary>
		/// Kept, with _cellValue, only so Render can pass the raw value to GetAutoNumberFormatText.
		/// </summary>
		private IFormatter _formatter;
		private object _cellValue;
		private BelnoRex _spread;
		/// <summary>
		/// Cell-relative area the text may occupy; Arrange sets it, RenderRotated replaces it with
		/// the rotated text's extent, and Render clips to it in Overflow mode.
		/// </summary>
		private Rect _clipRect;
		/// <summary>
		/// Pixels reserved on the left for a conditional-format icon; stays 0 unless the text is
		/// unrotated and an icon set rule with a real icon set applies.
		/// </summary>
		private int _cfIconWidth;
		/// <summary>
		/// Zoom factor of the painting context, used to scale indent widths.
		/// </summary>
		private double _zoomScale;
		/// <summary>
		/// Pixels taken from the available height before computing the vertical shrink-to-fit
		/// ratio.
		/// </summary>
		private const double OVERHAND_SHRINK_TO_FIT_VERTICAL_TEXT = 2.0D;
		#endregion Fields
		#region Constructor
		/// <summary>
		/// Leaves every field at its default; only CreateEmptyPlainTextCell uses it, and it then
		/// marks the cell empty so Render returns at once.
		/// </summary>
		private PlainTextCell()
		{
		}
		/// <summary>
		/// Forwards to the private constructor with the spread taken from the painting context.
		/// </summary>
		public PlainTextCell(PaintingContext paintingContext, int row, int column, object value, ref CfExecutedResult cellFormat)
			: this(paintingContext, paintingContext.Spread, row, column, value, ref cellFormat)
		{
		}

		/// <summary>
		/// Formats first, because the format result decides font color, overflow and alignment;
		/// CorrectSettings must run after _formatResult, _alignment and BorderThickness are set,
		/// and the margin-cell overrides run last so they replace what CorrectSettings chose.
		/// </summary>
		private PlainTextCell(PaintingContext paintingContext, BelnoRex spread, int row, int column, object value, ref CfExecutedResult cellFormat)
		{
			// Margin Cell column == -1
			bool isPaintingMarginCell = column < 0;

			ref StyleFormat styleFormat = ref cellFormat.Format;
			Workbook workbook = spread.WorkbookInternal;
			WorkbookSet workbookSet = workbook.WorkbookSet;
			_alignment = styleFormat.Alignment;
			_zoomScale = paintingContext.ZoomScale;

			// When the following condition is met, number format affect display of text.
			//  - text rotation isn't vertical
			FormatOptions options = (
				_alignment.TextRotation != 255
					? FormatOptions.AliasMode | FormatOptions.AutoNumberFormatStringMode
					: FormatOptions.None)
				| (workbook.Date1904 ? FormatOptions.Date1904Mode : FormatOptions.None)
				| (workbookSet.CalculationEngine.EvaluationContext.ExcelDateTimeCompatible ? FormatOptions.ExcelDateTimeCompatible : FormatOptions.None);

			// The options request alias and automatic number-format modes only when rotation is
			// not 255 (vertical text), and pass through the workbook's 1904 date system and the
			// calc engine's Excel date compatibility flag. The formatter comes from the style's
			// number format for the workbook culture.
			IFormatter formatter = styleFormat.NumberFormat.GetFormatter(workbook, workbookSet.Culture);
			_formatter = formatter;
			// The raw value is stored in the same expression so auto number formatting can read it
			// again during Render.
			_formatResult = formatter.Format(_cellValue = value, options);
			// A margin cell whose value cannot be formatted stops here, with no spread, font,
			// border insets or overflow mode assigned.
			if (isPaintingMarginCell && _formatResult.Success == false) return;

			_spread = spread;

			_font = styleFormat.Font;
			// A color produced by the number format replaces the style font's color for this cell
			// only.
			if (_formatResult.Color != FormatColorEnum.NonUsed)
			{
				_font.Color = GrapeCity.Spreadsheet.Color.FromFormatColorEnum(_formatResult.Color);
			}

			// Icon width
			if (_alignment.TextRotation == 0 && cellFormat.IconSetRule != null)
			{
				// Icon sets that compare below NotSet count as real icons; only then is the icon
				// width for the current font size reserved.
				IconSet iconSet = cellFormat.Icon.IconSet;
				if (iconSet < IconSet.NotSet)
				{
					_cfIconWidth = spread.SharedObjects.GetCfIconWidth(paintingContext, _font.Size, true);
				}
			}

			Border border = styleFormat.Border;
			// Each side's inset is 1 pixel when that border's line is wider than 1, else 0.
			BorderThickness = new Thickness(GetInnerBorderSize(border.Left.Style), GetInnerBorderSize(border.Top.Style), GetInnerBorderSize(border.Right.Style), GetInnerBorderSize(border.Bottom.Style));
			// Overflow is prevented for margin cells, for the cell being edited, for viewports
			// other than the normal one, and when the spread disables cell overflow.
			CorrectSettings(isPaintingMarginCell || (spread.IsEditing && (spread.EditingRow == row && spread.EditingColumn == column)) || paintingContext.Viewport.ViewportType != GcViewportPanel.NormalViewport || (spread._cellOverflow == false));

			if (isPaintingMarginCell)
			{
				// Margin text is shown once: a repeat character is removed and wrapping turned
				// off; otherwise wrapping follows GetTextWrapping, so distributed or justified
				// alignment also wraps.
				if (_formatResult.RepeatIndex >= 0)
				{
					_alignment.WrapText = false;
					_formatResult.RemoveRepeatChar();
				}
				else
				{
					_alignment.WrapText = (GetTextWrapping() == TextWrapping.Wrap);
				}

				int textRotation = _alignment.TextRotation;
				// Zero and right-angle rotations are drawn flat and left aligned in margins; other
				// angles keep their rotation with General alignment. Both are then top aligned
				// without shrinking.
				if (textRotation == -90 || textRotation == 0 || textRotation == 90)
				{
					_alignment.TextRotation = 0;
					_alignment.HAlignment = HorizontalAlignment.Left;
				}
				else
				{
					_alignment.HAlignment = HorizontalAlignment.General;
				}
				_alignment.VAlignment = VerticalAlignment.Top;
				_alignment.ShrinkToFit = false;
			}
			else
			{
				// Normal cells take no mouse input; only margin cells stay hit-testable.
				IsHitTestVisible = false;
			}
		}

		/// <summary>
		/// Creates a placeholder holding the shared empty cell value, so IsEmpty holds and Render
		/// draws nothing.
		/// </summary>
		internal static PlainTextCell CreateEmptyPlainTextCell()
		{
			PlainTextCell plainTextCell = new PlainTextCell();
			plainTextCell._cellValue = CellData.Empty.Value;
			return plainTextCell;
		}

		private bool IsEmpty()
		{
			// Object == compares references, so only the exact shared empty value counts as empty;
			// null or another value that merely looks empty does not.
			return _cellValue == CellData.Empty.Value;
		}

		/// <summary>
		/// For example a style whose line width is 2 yields 1, while a width of 1 yields 0.
		/// </summary>
		private int GetInnerBorderSize(BorderLineStyle borderLineStyle)
		{
			float borderLineWidth = Styles.GetBorderLineWidth(borderLineStyle);
			return borderLineWidth > 1.0F ? 1 : 0;
		}
		#endregion Constructor

		#region Property
		/// <summary>
		/// Set by the private Render overload from GetTextAlignment each time text is laid out.
		/// </summary>
		public TextAlignment TextAlignment { get; set; }

		/// <summary>
		/// Resolved by CorrectSettings; RenderHashChars switches it to Clip.
		/// </summary>
		public CellOverflow Overflow { get; set; }

		/// <summary>
		/// Written by RenderHorizontal when measuring or in Overflow mode: first line width plus
		/// padding and indent, and line height plus accounting underline space.
		/// </summary>
		public Size DesiredSize { get; set; }

		public int ExtendColumn { get; set; }

		public int ExtendColumn2 { get; set; }

		public Thickness BorderThickness { get; set; }

		/// <summary>
		/// The same rectangle Render uses as its clip in Overflow mode.
		/// </summary>
		public Rect VisualRect { get { return _clipRect; } }

		/// <summary>
		/// Assigned through IIndexedControlPresenter.SetIndex.
		/// </summary>
		public int Index { get; private set; }

		void IIndexedControlPresenter.SetIndex(int index)
		{
			Index = index;
		}
		#endregion Property

		#region Methods
		/// <summary>
		/// Sets Overflow and normalises _alignment in three stages. First, repeat characters, Fill,
		/// wrapping and distributed or justified alignment force Clip and clear flags that cannot
		/// combine with them. Second, when overflow is allowed, rotation decides again: vertical
		/// and right-angle text clips, unrotated auto-converted numbers clip, and any other angle
		/// becomes TopMost even if the first stage chose Clip. Third, General alignment becomes a
		/// concrete side. For example, wrapped text at 30 degrees with overflow allowed ends as
		/// TopMost with Left alignment.
		/// </summary>
		private void CorrectSettings(bool preventOverflow)
		{
			BelnoRex spread = _spread;
			// Starting value: Overflow when overflow is prevented, TopMost otherwise.
			CellOverflow overflow = preventOverflow ? CellOverflow.Overflow : CellOverflow.TopMost;

			if (_formatResult.RepeatIndex >= 0)
			{
				// General alignment is forced for a repeat character only without indent; an
				// indented cell keeps its explicit side.
				if (_alignment.Indent == 0)
				{
					_alignment.HAlignment = HorizontalAlignment.General;
				}
				_alignment.WrapText = false;
				_alignment.ShrinkToFit = false;
				overflow = CellOverflow.Clip;
			}
			else if (_alignment.HAlignment == HorizontalAlignment.Fill)
			{
				_alignment.WrapText = false;
				_alignment.ShrinkToFit = false;
				overflow = CellOverflow.Clip;
			}
			else if (_alignment.WrapText)
			{
				_alignment.ShrinkToFit = false;
				overflow = CellOverflow.Clip;
			}
			else
			{
				switch (_alignment.HAlignment)
				{
					case HorizontalAlignment.Distributed:
					case HorizontalAlignment.Justify:
						overflow = CellOverflow.Clip;
						break;

					default:
						switch (_alignment.VAlignment)
						{
							case VerticalAlignment.Distributed:
							case VerticalAlignment.Justify:
								overflow = CellOverflow.Clip;
								break;
						}
						break;
				}
			}

			// Only when overflow is allowed does rotation override the choice above; with
			// preventOverflow the first stage's result stands.
			if (!preventOverflow)
			{
				switch (_alignment.TextRotation)
				{
					case -90:
					case 90:
					case 255:
						overflow = CellOverflow.Clip;
						break;

					case 0:
						if (_formatResult.DisplayStyle == DisplayValueStyle.ConvertedToNumber)
						{
							overflow = CellOverflow.Clip;
						}
						break;

					default:
						overflow = CellOverflow.TopMost;
						break;
				}
			}

			Overflow = overflow;

			// ForceRight display style gives Center at every rotation. Otherwise unrotated
			// converted numbers go right and other unrotated text left, -90 goes left, 90 right,
			// vertical text (255) centers, and other angles go left when positive and right when
			// negative.
			if (_alignment.HAlignment == HorizontalAlignment.General)
			{
				switch (_alignment.TextRotation)
				{
					case -90:
						{
							_alignment.HAlignment = (_formatResult.DisplayStyle == DisplayValueStyle.ForceRight) ? HorizontalAlignment.Center : HorizontalAlignment.Left;
						}
						break;

					case 0:
						switch (_formatResult.DisplayStyle)
						{
							case DisplayValueStyle.ConvertedToNumber:
								_alignment.HAlignment = HorizontalAlignment.Right;
								_alignment.WrapText = false;
								break;

							case DisplayValueStyle.ForceRight:
								_alignment.HAlignment = HorizontalAlignment.Center;
								_alignment.WrapText = false;
								break;

							default:
								_alignment.HAlignment = HorizontalAlignment.Left;
								break;
						}
						break;

					case 90:
						{
							_alignment.HAlignment = _formatResult.DisplayStyle == DisplayValueStyle.ForceRight ? HorizontalAlignment.Center : HorizontalAlignment.Right;
						}
						break;

					case 255:
						_alignment.HAlignment = HorizontalAlignment.Center;
						break;

					default:
						_alignment.HAlignment = (_formatResult.DisplayStyle == DisplayValueStyle.ForceRight) ? HorizontalAlignment.Center : ((_alignment.TextRotation > 0) ? HorizontalAlignment.Left : HorizontalAlignment.Right);
						break;
				}
			}
		}

		/// <summary>
		/// Lays the element out over the cell's own bounds while storing the text area relative to
		/// the cell origin; for example finalRect.X = 100 with cellX = 120 gives a clip rectangle
		/// starting at -20, reaching 20 pixels left of the cell.
		/// </summary>
		public void Arrange(Rect finalRect, double cellX, double cellWidth)
		{
			_clipRect = new Rect(finalRect.X - cellX, finalRect.Y, finalRect.Width, finalRect.Height);
			base.Arrange(new Rect(cellX, finalRect.Y, cellWidth, finalRect.Height));
		}

		protected override void OnRender(DrawingContext drawingContext)
		{
			Render(drawingContext, RenderSize);
		}

		/// <summary>
		/// Draws when drawingContext is non-null and otherwise measures. It sets up a clip, settles
		/// the string to show (hash characters, fill text, repeat-character expansion, a shortened
		/// auto number or the formatter's text), optionally shrinks the font, then delegates to
		/// RenderTopDown or the layout overload and returns the size they report.
		/// </summary>
		internal Size Render(DrawingContext drawingContext, Size renderSize)
		{
			bool isDrawing = drawingContext != null;
			// Empty cells return nothing; a failed format returns nothing only when measuring,
			// while drawing goes on to paint hash characters.
			if (IsEmpty() || ((isDrawing || _formatResult.Success) == false)) return default;

			// Recalculate size.
			bool doClip;
			switch (Overflow)
			{
				case CellOverflow.Clip:
				// Overflow without a positive clip width is handled like Clip and confined to the
				// area inside the borders.
				case CellOverflow.Overflow when !(_clipRect.Width > 0.0D):
					double width = renderSize.Width - BorderThickness.Left - BorderThickness.Right;
					double height = renderSize.Height - BorderThickness.Top - BorderThickness.Bottom;
					// No room inside the borders means nothing to draw or measure.
					if (width <= 0.0D || height <= 0.0D)
					{
						return default;
					}
					if (isDrawing)
					{
						doClip = true;
						drawingContext.PushClip(new RectangleGeometry(new Rect(BorderThickness.Left, BorderThickness.Top, width, height)));
					}
					else
					{
						doClip = false;
					}
					break;

				// With a usable clip rectangle the text is clipped to the area set by Arrange,
				// which may extend beyond the cell.
				case CellOverflow.Overflow:
					doClip = true;
					drawingContext.PushClip(new RectangleGeometry(_clipRect));
					break;

				// TopMost text is not clipped at all.
				default:
					doClip = false;
					break;
			}

			// Built from _font by reference; shrink-to-fit later changes its em size, so every
			// measurement after that uses the smaller font.
			var textRunProperties = new GenericTextRunProperties(ref _font, _spread);
			int repeatCharCount = 0;
			double textHeight = 0;
			string text = null;
			bool autoNumberFormatted = false;

			// A value the formatter could not format is shown as '#' characters filling the cell.
			if (_formatResult.Success == false)
			{
				FormattedText formattedText = CreateFormattedText("#", textRunProperties);
				textHeight = formattedText.Height;
				double spaceLeading = GetSpaceLeading(textHeight);
				Rect textRect = CalculateRenderingRect(ref renderSize, textHeight, true);
				RenderHashChars(drawingContext, spaceLeading, textRect, textRunProperties);
				return default;
			}

			if (_alignment.HAlignment == HorizontalAlignment.Fill)
			{
				text = GenerateFillText(_formatResult.UnformattedText, textRunProperties, ref renderSize);
			}
			else
			{
				string unformattedText = _formatResult.UnformattedText;

				int repeatCharIndex = _formatResult.RepeatIndex;
				// A repeat character (RepeatIndex of 0 or more) is cut out of the text and then
				// inserted as many times as fit between the left and right parts.
				if (repeatCharIndex >= 0)
				{
					string leftText = unformattedText.Substring(0, repeatCharIndex);
					string rightText = unformattedText.Substring(repeatCharIndex + 1);
					string plane = leftText + rightText;

					FormattedText measureText = CreateFormattedText(plane, textRunProperties);
					textHeight = measureText.Height;
					double spaceLeading = GetSpaceLeading(textHeight);
					Rect textRect = CalculateRenderingRect(ref renderSize, textHeight, false);
					double renderWidth = textRect.Width;
					// Unrotated text has padding on both sides; rotated text uses the full render
					// height as its length.
					double measuredWidth = _alignment.TextRotation == 0 ? renderWidth - spaceLeading * 2 : renderSize.Height;
					double textWidth = measureText.WidthIncludingTrailingWhitespace;
					// If even the text without repeats is too long, the cell shows hash characters
					// instead.
					if (textWidth > measuredWidth)
					{
						textRect = CalculateRenderingRect(ref renderSize, textHeight, true);
						RenderHashChars(drawingContext, spaceLeading, textRect, textRunProperties);
						return default;
					}

					string firstString = _formatResult.RepeatChar.ToString();
					FormattedText repeatCharText = CreateFormattedText(firstString, textRunProperties);
					double repeatCharTextWidth = repeatCharText.WidthIncludingTrailingWhitespace;
					if (repeatCharTextWidth == 0)
					{
						text = leftText + rightText; // avoid divided by zero error
					}
					else
					{
						// Repeat count = floor((min(8192, available) − ceil(text width)) /
						// character width). For example 100 available, text width 40.3 and a
						// 6-pixel character give (100 − 41) / 6 = 9.83, so 9 copies.
						repeatCharCount = (int)((Math.Min(8192, measuredWidth) - Math.Ceiling(textWidth)) / repeatCharTextWidth);
						if (repeatCharCount == 0)
						{
							text = plane;
						}
						else
						{
							// A count of 1 reuses firstString; larger counts build a new run of
							// the character.
							text = leftText + (repeatCharCount == 1 ? firstString : new string(_formatResult.RepeatChar, repeatCharCount)) + rightText;
						}
					}
				}
				else
				{
					DisplayValueStyle displayStyle = _formatResult.DisplayStyle;
					if (isDrawing)
					{
						// The width check runs only when drawing, when the format set a display
						// style, when shrink-to-fit is off and when no font variant such as
						// superscript is in use.
						if (displayStyle != DisplayValueStyle.NotSet
							&& !_alignment.ShrinkToFit
							&& ((textRunProperties.TypographyProperties?.Variants ?? FontVariants.Normal) == FontVariants.Normal)
							)
						{
							FormattedText measureText = CreateFormattedText(unformattedText, textRunProperties);
							double textWidth = measureText.Width;
							textHeight = measureText.Height;
							double spaceLeading = GetSpaceLeading(textHeight);
							Rect textRect = CalculateRenderingRect(ref renderSize, textHeight, false);
							double renderWidth = textRect.Width;
							int textRotation = _alignment.TextRotation;
							if (textRotation == 0)
							{
								double measuredWidth = renderWidth - spaceLeading * 2;
								if (displayStyle == DisplayValueStyle.ConvertedToNumber)
								{
									// Auto-converted numbers first try a shortened General
									// rendering that fits; a null result leaves the normal text to
									// be checked.
									text = GetAutoNumberFormatText(_cellValue, _formatter, measuredWidth, textRunProperties);
								}
								// Unrotated text wider than the padded width becomes hash
								// characters, laid out across the whole cell without the icon
								// inset.
								if (text == null && textWidth > measuredWidth)
								{
									textRect = CalculateRenderingRect(ref renderSize, textHeight, true);
									RenderHashChars(drawingContext, spaceLeading, textRect, textRunProperties);
									return default;
								}
							}
							else
							{
								// Rotated text is compared with the longest run that fits
								// diagonally in the cell height, from CalculateRotatedWidth.
								double measuredWidth = CalculateRotatedWidth(renderSize.Height, textHeight, textRotation);
								if (textWidth > measuredWidth)
								{
									int numberOfHashChars = CalculateHashCharCount(measuredWidth, spaceLeading, textRunProperties, out _);
									// Draw hash chars if existing text is longer than the desired width and 1 or more hash chars can fit in the cell.
									if (numberOfHashChars > 0)
									{
										unformattedText = new string('#', numberOfHashChars);
										_displayHashChars = true;
									}
									else
									{
										// When not even one '#' fits, the clip rectangle is
										// emptied, the pushed clip is popped and the value
										// released before returning, so nothing is drawn.
										_clipRect = new Rect(0, 0, 0, 0);
										if (doClip)
										{
											drawingContext.Pop();
										}
										_formatter = null;
										_cellValue = null;
										return default;
									}
								}
							}
						}
					}
					else
					{
						// Retry calculating output string by number format when single letter space is only left.
						if (displayStyle == DisplayValueStyle.ConvertedToNumber
							&& renderSize.Width == 10000 && _alignment.TextRotation == 0)
						{
							// Only unrotated converted numbers measured at a width of exactly
							// 10000 take this path; a non-null result sets autoNumberFormatted so
							// shrink-to-fit leaves that text alone.
							text = GetAutoNumberFormatText(_cellValue, _formatter, renderSize.Width, textRunProperties);
							autoNumberFormatted = text != null;
						}
					}

					if (text == null)
					{
						text = unformattedText;
					}
				}
			}

			// Shrink-to-fit scales the em size by a ratio floored to a multiple of 0.25, at most
			// three times, stopping once the ratio reaches 1; the em size never drops below 1.
			if (_alignment.ShrinkToFit && !autoNumberFormatted)
			{
				int textRotation = _alignment.TextRotation;
				//// Vertical text (the first letter only)
				//// e.g. "ABCD" is tunrned into "A\nB\nC\nD"
				if (textRotation == 255)
				{
					// Convert from new line set to single whitespace
					text = RemoveNewLineCharacters(text, " ");

					// Repeat 3 times max.
					for (int i = 0; i < 3; ++i)
					{
						// textHeight is one character's height, measured again after each em size
						// change.
						if (textHeight == 0)
						{
							var measureText = CreateFormattedText(text.Substring(0, 1), textRunProperties);
							textHeight = measureText.Height;
						}

						// Ratio of usable height (less the overhang) to the stacked height of all
						// characters. Example: height 50, character height 16 and 5 characters
						// give 48 / 80 = 0.6, floored to 0.5, so the font is halved.
						double emSizeRate = (renderSize.Height - OVERHAND_SHRINK_TO_FIT_VERTICAL_TEXT) / (textHeight * text.Length);
						// ensure to 0.25 unit (ignore accuracy beyond 3rd decimal place to avoid architecture-independent calculation difference)
						emSizeRate = ((int)(emSizeRate * 4)) / 4.0;
						// A ratio of 1 or more means the text already fits at this size.
						if (!(emSizeRate < 1))
						{
							break;
						}

						// wider than rendering area -> re-measure with a smaller font size
						textRunProperties.SetFontRenderingEmSize(Math.Max(1, emSizeRate * textRunProperties.FontRenderingEmSize));
						textHeight = 0; // must be resetting to 0 because textRunProperties is changed
					}
				}
				else
				{
					// Convert from new line set to none.
					text = RemoveNewLineCharacters(text);

					// The envelope width is computed once, from the first measurement, and reused
					// as the target for every retry.
					double envelopeWidth = double.NaN;
					// Repeat 3 times max.
					for (int i = 0; i < 3; ++i)
					{
						var formattedText = CreateFormattedText(text, textRunProperties);

						textHeight = formattedText.Height;
						var measuredWidth = formattedText.Width;
						if (double.IsNaN(envelopeWidth))
						{
							envelopeWidth = CalculateRenderingRect(ref renderSize, textHeight).Width;
						}

						double spaceLeading = GetSpaceLeading(textHeight);
						// Example: envelope 80, padding 3 and text width 100 give 74 / 100 = 0.74,
						// floored to 0.5, and the next pass measures again at half size.
						double emSizeRate = (envelopeWidth - spaceLeading * 2) / measuredWidth;
						// ensure to 0.25 unit (ignore accuracy beyond 3rd decimal place to avoid architecture-independent calculation difference)
						emSizeRate = ((int)(emSizeRate * 4)) / 4.0;
						if (!(emSizeRate < 1))
						{
							break;
						}

						// wider than rendering area -> re-measure with a smaller font size
						textRunProperties.SetFontRenderingEmSize(Math.Max(1, emSizeRate * textRunProperties.FontRenderingEmSize));
					}
				}
			}

			// Without wrapping, any line breaks left in the text are removed so it stays on one
			// line.
			if (!_alignment.WrapText) text = RemoveNewLineCharacters(text);

			// Output cell.
			Size renderedSize;
			// Empty text yields a zero size; RenderTopDown needs at least one character.
			if (String.IsNullOrEmpty(text))
			{
				renderedSize = default;
			}
			else if (_alignment.TextRotation == 255)
			{
				// Rotation 255 means stacked vertical characters, laid out by RenderTopDown.
				renderedSize = RenderTopDown(drawingContext, text, textRunProperties, ref renderSize);
			}
			else
			{
				renderedSize = Render(drawingContext, text, textRunProperties, repeatCharCount, ref renderSize);
			}

			if (isDrawing == false)
			{
				renderedSize.Width += BorderThickness.Left + BorderThickness.Right;
				renderedSize.Height += BorderThickness.Top + BorderThickness.Bottom;
			}

			// Balances the PushClip made at the start for the clipped modes.
			if (doClip)
			{
				drawingContext.Pop();
			}

			// The value and formatter are released once drawn, so a second draw would not reformat
			// the value; a measure (no drawing context) keeps them for the draw that follows.
			if (isDrawing)
			{
				_formatter = null;
				_cellValue = null;
			}

			return renderedSize;
		}

		/// <summary>
		/// Compacts .NET scientific notation and returns it only if its pixel width fits
		/// renderWidth, else null. exponentChar is the exponent sign, searched from the end. When
		/// the exponent has three digits starting with 0, that zero is dropped, and trailing
		/// mantissa zeros are trimmed in both branches. Example: "1.23450E+005" becomes
		/// "1.2345E+05".
		/// </summary>
		private static string RemoveUnnecessaryZeroInScientificFormat(
			string text,
			char exponentChar,
			double renderWidth,
			double fontSize,
			IDictionary<int, ushort> glyphMap,
			IDictionary<ushort, double> widths
		)
		{
			int lineLength = text.Length;
			int exponentIndex = text.LastIndexOf(exponentChar);
			if (exponentIndex >= 0)
			{
				// lineLength − exponentIndex == 4 means the sign is followed by exactly three
				// digits.
				if (text[exponentIndex + 1] == '0' && lineLength - exponentIndex == 4)
				{
					var output = text.Substring(0, exponentIndex + 1);
					// exponentIndex − 2 is the last mantissa digit, just before the 'E'.
					output = RemoveUnnecessaryZeroInScientificFormat(output, exponentIndex - 2);
					text = output + text.Substring(exponentIndex + 2);
				}
				else
				{
					text = RemoveUnnecessaryZeroInScientificFormat(text, exponentIndex - 2);
				}
			}

			var measureWidth = MeasureWidth(text, 0, text.Length, glyphMap, widths) * fontSize;
			// Width is floored before comparing, so an overshoot of less than one pixel still
			// counts as fitting.
			return Math.Floor(measureWidth) <= renderWidth ? text : null;
		}

		/// <summary>
		/// Removes zeros ending the mantissa at lastDigitIndex and, if that leaves a bare
		/// separator, the separator too. Example: "1.00000E+" with lastDigitIndex 6 walks back to
		/// '.', drops it and returns "1E+". Nothing changes when the last digit is not zero.
		/// </summary>
		private static string RemoveUnnecessaryZeroInScientificFormat(string text, int lastDigitIndex)
		{
			int lastNotZero = lastDigitIndex;
			// The walk stops at index 1 at the latest, so the first character is never removed.
			for (; lastNotZero > 0 && text[lastNotZero] == '0'; lastNotZero--) ;
			if (lastNotZero < lastDigitIndex)
			{
				if (lastNotZero > 0 && char.IsDigit(text[lastNotZero]) == false)
				{
					lastNotZero--;
				}
				return text.Substring(0, lastNotZero + 1) + text.Substring(lastDigitIndex + 1);
			}
			else
			{
				return text;
			}
		}

		/// <summary>
		/// Counts the integer digits of |value| by dividing by 10 until below 10; 0 and anything
		/// under 10 count as 1. Example: 12345 goes 1234.5, 123.45, 12.345, 1.2345, giving 5.
		/// </summary>
		private static int GetDecimalDigits(double value)
		{
			if (value == 0) return 1;
			if (value < 0) value = -value;
			if (value < 10) return 1;
			int digits = 1;
			do
			{
				digits++;
				value *= 0.1;
			}
			while (value >= 10);
			return digits;
		}

		/// <summary>
		/// Produces a General-style string for a numeric value that fits renderWidth, measuring
		/// with the typeface's glyph advance widths, or null when it cannot. Only a null formatter
		/// or a General formatter without DBNum formatting is handled; other formats and non-normal
		/// font variants return null. Values whose rounded magnitude is below 9.99999999995E+10 are
		/// first tried as fixed-point with as many decimals as fit; anything else, or anything that
		/// does not fit, falls through to scientific notation with five down to zero decimals.
		/// </summary>
		internal static string GetAutoNumberFormatText(object _cellValue, IFormatter formatter, double renderWidth, TextRunProperties textRunProperties)
		{
			if ((textRunProperties.TypographyProperties?.Variants ?? FontVariants.Normal) != FontVariants.Normal)
			{
				return null;
			}

			if (formatter == null
				|| ((formatter.IsGeneral() == true
						&& formatter.IsFormattedWithDBNum() == false)))
			{
				double srcNumber = SpreadsheetHelper.GetNumericValue(_cellValue);
				// Zero is shown as "0" without any measurement.
				if (srcNumber == 0)
				{
					return "0";
				}

				// NaN values and typefaces with no glyph typeface cannot be measured.
				if (double.IsNaN(srcNumber) || !textRunProperties.Typeface.TryGetGlyphTypeface(out GlyphTypeface glyphTypeface))
				{
					return null;
				}

				double fontSize = textRunProperties.FontRenderingEmSize;
				IDictionary<int, ushort> glyphMap = glyphTypeface.CharacterToGlyphMap;
				IDictionary<ushort, double> widths = glyphTypeface.AdvanceWidths;

				// number is the value rounded to an integer, ties away from zero.
				var number = Math.Round(srcNumber, MidpointRounding.AwayFromZero);
				if (Math.Abs(number) < 9.99999999995E+10)
				{
					var numText = number.ToString();
					var numTextLength = numText.Length;
					var measured = MeasureWidth(numText, 0, numTextLength, glyphMap, widths) * fontSize;
					// An integer part that is too wide gives up for magnitudes below 100000;
					// larger ones go on to scientific notation.
					if (measured > renderWidth)
					{
						if (Math.Abs(number) < 100_000)
						{
							return null;
						}
					}
					else
					{
						var output = numText;

						int decimalDigits;
						var integer = Math.Truncate(srcNumber);
						// When rounding changed the integer (1234.56789 rounds to 1235), width and
						// digit count come from the truncated 1234 instead, so 4 integer digits
						// leave room for 6 decimals.
						if (integer != number)
						{
							numText = integer.ToString();
							numTextLength = numText.Length;
							measured = MeasureWidth(numText, 0, numTextLength, glyphMap, widths) * fontSize;
							if (integer < 0)
							{
								integer = -integer;
							}
							decimalDigits = GetDecimalDigits(integer);
						}
						else
						{
							// For an integer-valued number the digit count is its text length,
							// less one for a minus sign.
							decimalDigits = ((srcNumber < 0) ? numTextLength - 1 : numTextLength);
						}
						// Decimals are limited so integer and fraction digits total at most 10.
						decimalDigits = Math.Max(0, 10 - decimalDigits);

						// rounding
						var roundedNumber = Math.Round(srcNumber, decimalDigits, MidpointRounding.AwayFromZero);
						// "0.#########" drops trailing zeros and allows up to nine decimals.
						var excelOutput = roundedNumber.ToString("0.#########");

						// Width left after the integer part; the loop below spends it on the
						// separator and decimals one glyph at a time.
						var availableWidth = renderWidth - measured;

						int lastDigitIndex;
						int outputLength = excelOutput.Length;
						// A negative value that rounds to zero needs room for the minus sign,
						// which the integer text did not include.
						if (number == 0 && srcNumber < 0) // -0
						{
							availableWidth -= widths[glyphMap[(int)excelOutput[0]]] * fontSize; // minus sign
							if (availableWidth < 0)
							{
								return null;
							}
							lastDigitIndex = numTextLength + 1;
						}
						else
						{
							lastDigitIndex = numTextLength;
						}

						if (availableWidth == 10000)
						{
							lastDigitIndex = outputLength;
						}
						else
						{
							while (lastDigitIndex < outputLength)
							{
								// Characters missing from the glyph map count as zero width.
								var width = (glyphMap.TryGetValue(excelOutput[lastDigitIndex], out var index)
									? widths[index]
									: 0) * fontSize;
								if (width > availableWidth)
								{
									break;
								}
								availableWidth -= width;
								lastDigitIndex++;
							}
						}

						// Every character fit, so the full rounded string is returned unless the
						// value is below 0.000001 in magnitude, which goes on to scientific
						// notation.
						if (lastDigitIndex == outputLength)
						{
							if (Math.Abs(srcNumber) >= 0.000001)
							{
								return excelOutput;
							}
						}
						else
						{
							double rounded;
							var decimalSeparator = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator[0];
							var lastDecimalSeparatorIndex = excelOutput.LastIndexOf(decimalSeparator);
							if (lastDecimalSeparatorIndex < 0)
							{
								rounded = Math.Round(srcNumber, MidpointRounding.AwayFromZero);
							}
							else
							{
								// Rounds to the number of decimals that fit; with no separator in
								// the output it rounds to an integer.
								rounded = Math.Round(srcNumber, Math.Max(0, lastDigitIndex - (lastDecimalSeparatorIndex + 1)), MidpointRounding.AwayFromZero);
							}

							// Rounding to the fitted decimals gave back the integer, so the
							// integer text is returned unless |value| exceeds 9.9999999999E+10 or
							// the rounding gives 0 for a value below 0.000001; a negative value
							// rounding to zero returns "-0".
							if (rounded == number)
							{
								if (!(Math.Abs(srcNumber) > 9.9999999999E+10)
									&&
										!(rounded == 0 && srcNumber < 0.000001)
									)
								{
									if (number == 0 && srcNumber < 0) // -0
									{
										return "-0";
									}
									return output;
								}
							}
							else
							{
								// Rounded down: the fitted prefix of excelOutput is returned, with
								// trailing zeros and a bare separator removed. Example: 1234.5612
								// fitting "1234.56" returns "1234.56".
								if (Math.Abs(rounded) <= Math.Abs(srcNumber))
								{
									if (Math.Abs(rounded) >= 0.0001)
									{
										// Only the separator fit, so the integer is returned
										// instead.
										if (lastDigitIndex == (lastDecimalSeparatorIndex + 1))
										{
											return Math.Round(srcNumber, MidpointRounding.AwayFromZero).ToString();
										}

										if (lastDecimalSeparatorIndex >= 0)
										{
											// Avoid fill numeral with "#"
											lastDigitIndex--;
											for (; lastDigitIndex > lastDecimalSeparatorIndex && excelOutput[lastDigitIndex] == '0'; lastDigitIndex--) ;
											if (lastDigitIndex != lastDecimalSeparatorIndex)
											{
												lastDigitIndex++;
											}
										}
										output = excelOutput.Substring(0, lastDigitIndex);
										return output;
									}
								}
								else
								{
									// Rounded up: the rounded number's own text is returned, e.g.
									// 1234.56789 with room for two decimals gives "1234.57".
									output = rounded.ToString();
									return output;
								}
							}
						}
					}
				}

				// Picks the fewest decimals that reproduce the value rounded to five places.
				// Example: 0.1000001 rounds to 0.1 at five places and still at one place, but to 0
				// with none, so one decimal is used. Values with at most five decimals keep 5.
				int numberOfDecimalDigits = 5;
				var rounded5 = Math.Round(srcNumber, numberOfDecimalDigits, MidpointRounding.AwayFromZero);
				if (rounded5 != 0 && rounded5 != srcNumber)
				{
					for (; numberOfDecimalDigits > 0; --numberOfDecimalDigits)
					{
						var prev = Math.Round(srcNumber, numberOfDecimalDigits - 1, MidpointRounding.AwayFromZero);
						if (prev == 0 || prev != rounded5) break;
					}
				}

				// Tries E-formats from the chosen decimals down to E0 and returns the first that
				// fits after compaction.
				for (;;)
				{
					string moduleName;
					switch (numberOfDecimalDigits)
					{
						case 5: moduleName = "E5"; break;
						case 4: moduleName = "E4"; break;
						case 3: moduleName = "E3"; break;
						case 2: moduleName = "E2"; break;
						case 1: moduleName = "E1"; break;
						default: moduleName = "E0"; break;
					}

					var output = srcNumber.ToString(moduleName);
					var absNumber = Math.Abs(srcNumber);

					// The exponent sign searched for is '+' for magnitudes of 10 or more and '-'
					// otherwise.
					output = RemoveUnnecessaryZeroInScientificFormat(output, absNumber >= 10 ? '+' : '-', renderWidth, fontSize, glyphMap, widths);
					if (output != null)
					{
						return output;
					}

					// Nothing fit even with E0: values below 1 fall back to "0", or "-0" if it
					// fits, and larger ones return output, which is null at this point.
					if (numberOfDecimalDigits == 0)
					{
						if (absNumber < 1)
						{
							if (srcNumber < 0)
							{
								return MeasureWidth("-0", 0, 2, glyphMap, widths) * fontSize <= renderWidth ? "-0" : null;
							}
							return "0";
						}
						else
						{
							return output;
						}
					}
					--numberOfDecimalDigits;
				}
			}

			return null;
		}

		/// <summary>
		/// Sums glyph advance widths in em units; callers multiply by the font size to get pixels.
		/// Each character must have an entry in glyphMap.
		/// </summary>
		private static double MeasureWidth(string text, int index, int length, IDictionary<int, ushort> glyphMap, IDictionary<ushort, double> widths)
		{
			var measuredWidth = 0.0D;
			for (var i = index; i < index + length; ++i)
			{
				measuredWidth += widths[glyphMap[text[i]]];
			}
			return measuredWidth;
		}

		private string RemoveNewLineCharacters(string text, string replaceBy = "")
		{
			// CRLF is replaced before LF so a Windows line break becomes one replacement: "A\r\nB"
			// with " " gives "A B". A lone CR is kept.
			return text.Replace("\u000D\u000A", replaceBy).Replace("\u000A", replaceBy);
		}

		/// <summary>
		/// For Fill alignment, repeats the single-line text as many whole times as fit inside the
		/// padded width. Example: width 100, padding 3 and a 20-pixel text give (100 − 6) / 20 =
		/// 4.7, so 4 copies. Counts of 1 or less leave the text unchanged.
		/// </summary>
		private string GenerateFillText(string text, GenericTextRunProperties textRunProperties, ref Size renderSize)
		{
			text = RemoveNewLineCharacters(text);

			var measureText = CreateFormattedText(text, textRunProperties);
			double textHeight = measureText.Height;
			Rect textRect = CalculateRenderingRect(ref renderSize, textHeight);
			double renderWidth = textRect.Width;
			int repeatCount = (int)((renderWidth - GetSpaceLeading(textHeight) * 2) / measureText.Width);

			if (repeatCount > 1)
			{
				switch (repeatCount)
				{
					case 2: text += text; break;
					case 3: text = text + text + text; break;
					case 4: text = text + text + text + text; break;
					default:
						// Counts above 4 build the result with a StringBuilder from
						// StringBuilderCache sized for the whole output.
						var sb = StringBuilderCache.Acquire(text.Length * repeatCount);
						for (int i = 0; i < repeatCount; ++i)
						{
							sb.Append(text);
						}
						text = StringBuilderCache.GetStringAndRelease(sb);
						break;
				}
			}
			return text;
		}

		/// <summary>
		/// Padding kept on each side of text, about a sixth of the line height rounded up. Example:
		/// height 16 gives ceil(15.75) = 16, and 16 / 6 = 2.67, so 3.
		/// </summary>
		internal static double GetSpaceLeading(double textHeight)
		{
			return Math.Ceiling(Math.Ceiling(textHeight - 0.25) / 6);
		}

		private FlowDirection GetFlowDirection()
		{
			// Text is laid out left to right in every case.
			return FlowDirection.LeftToRight;
		}

		/// <summary>
		/// Wrapping is on when the flag is set and also whenever horizontal or vertical alignment
		/// is distributed or justified.
		/// </summary>
		private TextWrapping GetTextWrapping()
		{
			if (_alignment.WrapText)
			{
				return TextWrapping.Wrap;
			}
			if (_alignment.HAlignment == HorizontalAlignment.Distributed || _alignment.HAlignment == HorizontalAlignment.Justify)
			{
				return TextWrapping.Wrap;
			}
			if (_alignment.VAlignment == VerticalAlignment.Distributed || _alignment.VAlignment == VerticalAlignment.Justify)
			{
				return TextWrapping.Wrap;
			}
			return TextWrapping.NoWrap;
		}

		/// <summary>
		/// Maps the resolved horizontal alignment to WPF TextAlignment: CenterContinuous counts as
		/// Center, Distributed and Justify as Justify, and General, Left and Fill fall to Left.
		/// </summary>
		private TextAlignment GetTextAlignment()
		{
			if (_displayHashChars)
			{
				return TextAlignment.Center; // In this case, this should be Center
			}
			switch (_alignment.HAlignment)
			{
				case HorizontalAlignment.Center:
				case HorizontalAlignment.CenterContinuous:
					return TextAlignment.Center;

				case HorizontalAlignment.Right:
					return TextAlignment.Right;

				case HorizontalAlignment.Distributed:
				case HorizontalAlignment.Justify:
					return TextAlignment.Justify;

				default:
					return TextAlignment.Left;
			}
		}

		/// <summary>
		/// For ±90 rotations the line runs vertically, so vertical alignment chooses the line's
		/// alignment: at -90 Top maps to Left, at 90 Top maps to Right, center-like values to
		/// Center. Other rotations use GetTextAlignment.
		/// </summary>
		private TextAlignment GetLayoutTextAlignment()
		{
			switch (_alignment.TextRotation)
			{
				case -90:
					switch (_alignment.VAlignment)
					{
						case VerticalAlignment.Top:
							return TextAlignment.Left;

						case VerticalAlignment.Distributed:
						case VerticalAlignment.Justify:
						case VerticalAlignment.Center: // VerticalAlignment.Centered
							return TextAlignment.Center;

						default:
							return TextAlignment.Right;
					}

				case 90:
					switch (_alignment.VAlignment)
					{
						case VerticalAlignment.Top:
							return TextAlignment.Right;

						case VerticalAlignment.Distributed:
						case VerticalAlignment.Justify:
						case VerticalAlignment.Center: // VerticalAlignment.Centered
							return TextAlignment.Center;

						default:
							return TextAlignment.Left;
					}
			}
			return GetTextAlignment();
		}

		/// <summary>
		/// Formats text into WPF TextLines with the cell's paragraph settings, passes them to
		/// RenderHorizontal or RenderRotated, and adds the border insets to the size they return.
		/// Those two methods dispose the lines; this one disposes the formatter afterwards.
		/// </summary>
		private Size Render(DrawingContext drawingContext, string text, GenericTextRunProperties textRunProperties, int repeatCharCount, ref Size renderSize)
		{
			int textStartIndex = 0;
			int textLength = text.Length;
			// A trailing '\n' gets a second one so the empty last line is formatted as a line of
			// its own.
			if (textLength > 0 && text[textLength - 1] == '\n')
			{
				text += "\n";
				textLength++;
			}

			// The repeat index and one less than the repeat count go to PlainTextSource; dynamic
			// space positions are left out for hash text.
			var textSource = new PlainTextSource(text, textRunProperties, _displayHashChars ? null : _formatResult.GetDynamicSpacePositions(), _formatResult.RepeatIndex, repeatCharCount - 1);
			TextAlignment = GetTextAlignment();

			var textParagraphProperties = new GenericTextParagraphProperties(GetFlowDirection(), GetLayoutTextAlignment(), false, false, textRunProperties, GetTextWrapping(), 0, 0);
			var textFormatter = TextFormatter.Create(DrawingHelper.GetTextFormattingMode(_spread, textRunProperties.FontRenderingEmSize));
			// A throwaway line formatted at width 1 only supplies the line height used for sizing.
			TextLine textLine = textFormatter.FormatLine(textSource, textStartIndex, 1, textParagraphProperties, null);
			double textHeight = textLine.Height;
			textLine.Dispose();

			Rect textRect = CalculateRenderingRect(ref renderSize, textHeight);
			// Overflow text with zero width, or any zero height, renders nothing.
			if ((textRect.Width == 0 && Overflow == CellOverflow.Overflow) || textRect.Height == 0) return default;

			double spaceLeading = GetSpaceLeading(textHeight);
			double renderWidth = textRect.Width;
			double renderHeight = textRect.Height;
			// The wrap width is the padded width, at least 1 and at most MAX_RENDER_SIZE.
			double textRenderWidth = Math.Max(1, renderWidth - spaceLeading * 2);
			if (textRenderWidth > MAX_RENDER_SIZE) textRenderWidth = MAX_RENDER_SIZE;
			double maxLineWidth = 0;
			var textLines = new List<TextLine>();
			// Start indices are collected only for unrotated justified text, which
			// DrawDistributedText needs per line.
			bool distributed = _alignment.TextRotation == 0 && _alignment.HAlignment == HorizontalAlignment.Justify;
			List<int> startCharIndexes = distributed ? new List<int>() : null;
			do
			{
				// Lines are formatted until the whole text is consumed; the do-while produces at
				// least one line.
				textLine = textFormatter.FormatLine(textSource, textStartIndex, textRenderWidth, textParagraphProperties, null);
				textLines.Add(textLine);
				startCharIndexes?.Add(textStartIndex);
				double lineWidth = textLine.WidthIncludingTrailingWhitespace;
				if (maxLineWidth < lineWidth) maxLineWidth = lineWidth;
				textStartIndex += textLine.Length;
			}
			while (textStartIndex < textLength);

			Size renderedSize;
			if (_alignment.TextRotation == 0)
			{
				renderedSize = RenderHorizontal(drawingContext, text, textFormatter, textSource, textLines, startCharIndexes, textParagraphProperties, textRunProperties, textRect, textHeight, spaceLeading, ref renderSize);
			}
			else
			{
				renderedSize = RenderRotated(drawingContext, textRunProperties, textLines, textRenderWidth, renderHeight, textHeight, spaceLeading, maxLineWidth, ref renderSize);
			}

			textFormatter.Dispose();

			return new Size(renderedSize.Width + BorderThickness.Left + BorderThickness.Right, renderedSize.Height + BorderThickness.Top + BorderThickness.Bottom);
		}

		private Size RenderHorizontal(
			DrawingContext drawingContext, string text, 
			TextFormatter textFormatter, TextSource textSource, List<TextLine> textLines, List<int> startCharIndexes, 
			GenericTextParagraphProperties textParagraphProperties, GenericTextRunProperties textRunProperties,
			Rect textRect, double textHeight, double spaceLeading, ref Size currentRenderSize)
		{
			bool isDrawing = drawingContext != null;
			double renderWidth = textRect.Width;
			double renderHeight = textRect.Height;
			int lineCount = textLines.Count;
			double accountingUnderlineThickness = SharedObjects.GetUnderlineThicknessInPixels(textRunProperties);
			int accountingLineIndex;
			switch (_font.Underline)
			{
				case UnderlineStyle.AccountingDouble:
				case UnderlineStyle.AccountingSingle:
					accountingLineIndex = lineCount >> 1;
					break;

				default:
					accountingLineIndex = -1;
					break;
			}
			double accountingUnderlineHeight = accountingLineIndex == -1 ? 0 : CalculateAccountingUnderlineHeight(accountingUnderlineThickness);

			// In overflow mode, and when measuring, the desired width is the first line, the
			// padding and the indent, which the grid uses to decide how far the text spills over;
			// it leaves out the offset the alignment puts the line at.
			if (Overflow == CellOverflow.Overflow || !isDrawing)
			{
				var line0 = textLines[0];
				var minimumWidth = line0.Width + spaceLeading + _alignment.Indent * _spread.WorkbookInternal.Styles.PixelsPerIndent * _zoomScale;
				DesiredSize = new Size(minimumWidth, line0.Height + accountingUnderlineHeight + accountingUnderlineThickness);
			}

			Pen pen;
			// A frozen pen is created only when drawing an accounting underline.
			if (isDrawing && accountingLineIndex != -1)
			{
				pen = new Pen(textRunProperties.ForegroundBrush, accountingUnderlineThickness);
				pen.Freeze();
			}
			else
			{
				pen = null;
			}

			// x starts after the left padding plus the text rectangle's icon or indent offset.
			double x = spaceLeading + textRect.X;
			double y;
			switch (_alignment.VAlignment)
			{
				case VerticalAlignment.Center: // Excel's alignment.Vertical == VerticalAlignment.Centered
					// Center splits the leftover height evenly. Example: height 50 and two
					// 16-pixel lines without underline give (50 − 32) / 2 = 9.
					y = (renderHeight - (lineCount * textHeight) - accountingUnderlineHeight) / 2;
					break;

				case VerticalAlignment.Bottom:
					y = renderHeight - (lineCount * textHeight) - accountingUnderlineHeight - accountingUnderlineThickness;
					break;

				default:
					// Top text starts one underline thickness down.
					y = accountingUnderlineThickness;
					break;
			}

			double maxRenderedWidth = 0;
			bool justify = _alignment.HAlignment == HorizontalAlignment.Justify;
			for (int index = 0; index < lineCount; ++index)
			{
				TextLine textLine = textLines[index];
				var lineStart = textLine.Start;
				var lineWidth = textLine.WidthIncludingTrailingWhitespace;
				if (isDrawing)
				{
					if (justify)
					{
						// Justified lines are drawn by DrawDistributedText so they stretch across
						// the padded width.
						DrawDistributedText(drawingContext, text, startCharIndexes[index], textLine, textParagraphProperties, textRunProperties, renderWidth - spaceLeading * 2, new Point(x, y));
					}
					else
					{
						textLine.Draw(drawingContext, new Point(x, y), InvertAxes.None);
					}

					if (index == accountingLineIndex)
					{
						double left, width;
						// Numbers that are not repeat-filled are underlined only beneath their
						// glyphs; other text is underlined across the cell less padding.
						if (_formatResult.DisplayStyle == DisplayValueStyle.ConvertedToNumber && _formatResult.RepeatIndex < 0)
						{
							left = x + lineStart;
							width = lineWidth;
						}
						else
						{
							left = spaceLeading;
							width = currentRenderSize.Width - spaceLeading * 2;
						}
						var right = left + width;
						// The underline sits 1.5 thicknesses below the rounded line bottom; the
						// second line of a double underline is two thicknesses lower.
						var accountingY = Math.Round(y + textHeight + textLine.OverhangAfter, MidpointRounding.AwayFromZero) + accountingUnderlineThickness * 1.5;
						drawingContext.DrawLine(pen, new Point(left, accountingY), new Point(right, accountingY));
						if (_font.Underline == UnderlineStyle.AccountingDouble)
						{
							accountingY += accountingUnderlineThickness * 2;
							drawingContext.DrawLine(pen, new Point(left, accountingY), new Point(right, accountingY));
						}
						// Lines after the underlined one move down by one thickness.
						y += accountingUnderlineThickness;
					}
				}
				else
				{
					// When measuring, a line's extent is its start offset plus its width including
					// trailing spaces.
					var lineWidth2 = (lineStart + lineWidth);
					if (maxRenderedWidth < lineWidth2)
					{
						maxRenderedWidth = lineWidth2;
					}
					if (index == accountingLineIndex) y += accountingUnderlineThickness;
				}
				y += textHeight;

				// Each line is disposed once it has been used.
				textLine.Dispose();
			}

			return new Size(x + maxRenderedWidth + GetSpaceLeading(textHeight), y + accountingUnderlineHeight + accountingUnderlineThickness);
		}

		/// <summary>
		/// Space reserved for an accounting underline: four times its thickness.
		/// </summary>
		private double CalculateAccountingUnderlineHeight(double accountingUnderlineThickness)
		{
			return accountingUnderlineThickness * 4;
		}

		/// <summary>
		/// Draws or measures rotated lines. Each line is drawn at (x, y) under a rotation about
		/// that point, and successive lines step by nextLineSpace. Start x comes from text
		/// alignment and start y from vertical alignment, with separate formulas for ±90 and other
		/// angles. A loose bounding box of all lines gives the returned size and a new _clipRect.
		/// </summary>
		private Size RenderRotated(
			DrawingContext drawingContext, TextRunProperties textRunProperties, List<TextLine> textLines, double renderWidth, double renderHeight, double textHeight, double spaceLeading, double maxLineWidth, ref Size currentRenderSize)
		{
			int lineCount = textLines.Count;
			int textRotation = _alignment.TextRotation;
			double radian = (textRotation * Math.PI / 180.0D);
			// * textRotation == 90 : Counterclockwise
			// * textRotation == -90 : Clockwise
			double x, y;
			double sin = Math.Sin(radian);
			double cos = Math.Cos(radian);
			// Horizontal step between lines. Example: 16-pixel lines at 60 degrees give 16 / 0.866
			// = 18.48, rounded up to 19. For negative angles sin is negative, so the step is
			// negative and later lines move left.
			double nextLineSpace = Math.Ceiling(textHeight / sin);
			double accountingUnderlineThickness = SharedObjects.GetUnderlineThicknessInPixels(textRunProperties);
			double accountingUnderlineHeight;
			// Without an accounting underline one thickness is still reserved.
			switch (_font.Underline)
			{
				case UnderlineStyle.AccountingDouble:
				case UnderlineStyle.AccountingSingle:
					accountingUnderlineHeight = CalculateAccountingUnderlineHeight(accountingUnderlineThickness);
					break;

				default:
					accountingUnderlineHeight = accountingUnderlineThickness;
					break;
			}

			// Starting x for each text alignment and angle.
			switch (GetTextAlignment())
			{
				case TextAlignment.Right:
					switch (textRotation)
					{
						case -90:
							x = currentRenderSize.Width - accountingUnderlineHeight;
							break;

						case 90:
							x = currentRenderSize.Width - accountingUnderlineHeight - textHeight * lineCount;
							break;

						default:
							if (textRotation < 0)
							{
								x = currentRenderSize.Width - accountingUnderlineHeight - (renderWidth * cos);
							}
							else
							{
								x = currentRenderSize.Width - (textHeight * sin) - (renderWidth * cos) - (nextLineSpace * (lineCount - 1)) - accountingUnderlineHeight;
							}
							break;
					}
					break;

				case TextAlignment.Center:
					switch (textRotation)
					{
						case -90:
						case 90:
							x = (currentRenderSize.Width - nextLineSpace * lineCount) / 2;
							break;

						default:
							if (textRotation < 0)
							{
								x = (currentRenderSize.Width - (((renderWidth * cos) + accountingUnderlineHeight) + (nextLineSpace * (lineCount - 1)))) / 2;
							}
							else
							{
								x = (currentRenderSize.Width - ((renderWidth * cos) + (textHeight * sin) + (nextLineSpace * (lineCount - 1)) + accountingUnderlineHeight)) / 2;
							}
							break;
					}
					break;

				default: // left
					switch (textRotation)
					{
						case -90:
							x = accountingUnderlineHeight + textHeight * lineCount;
							break;

						case 90:
							x = accountingUnderlineHeight;
							break;

						default:
							if (textRotation < 0)
							{
								x = -textHeight * sin - nextLineSpace * (lineCount - 1);
							}
							else
							{
								x = accountingUnderlineHeight;
							}
							break;
					}
					break;
			}

			// Starting y for each vertical alignment, then text alignment and angle.
			switch (_alignment.VAlignment)
			{
				case VerticalAlignment.Top:
					switch (GetTextAlignment())
					{
						case TextAlignment.Right:
							switch (textRotation)
							{
								case -90:
									y = spaceLeading;
									break;

								case 90:
									y = spaceLeading + renderWidth;
									break;

								default:
									if (textRotation < 0)
									{
										y = (renderWidth - maxLineWidth) * sin + spaceLeading;
									}
									else
									{
										y = renderWidth * sin + spaceLeading;
									}
									break;
							}
							break;

						case TextAlignment.Center:
							switch (textRotation)
							{
								case -90:
									y = spaceLeading;
									break;

								case 90:
									y = spaceLeading + renderWidth;
									break;

								default:
									if (textRotation < 0)
									{
										y = ((renderWidth - maxLineWidth) / 2 - spaceLeading) * sin;
									}
									else
									{
										y = spaceLeading + renderWidth * sin - ((renderWidth - maxLineWidth) * sin / 2);
									}
									break;
							}
							break;

						default: // left
							switch (textRotation)
							{
								case -90:
									y = spaceLeading;
									break;

								case 90:
									y = spaceLeading + renderWidth;
									break;

								default:
									if (textRotation < 0)
									{
										y = accountingUnderlineHeight;
									}
									else
									{
										y = (maxLineWidth + spaceLeading) * sin;
									}
									break;
							}
							break;
					}
					break;

				case VerticalAlignment.Center: // VerticalAlignment.Centered
					switch (textRotation)
					{
						case -90:
							y = (renderHeight - renderWidth) / 2;
							break;
						case 90:
							y = (renderHeight + renderWidth) / 2;
							break;
						default:
							if (textRotation < 0)
							{
								switch (GetTextAlignment())
								{
									case TextAlignment.Left: y = (renderHeight + (maxLineWidth * sin) - (textHeight * cos)) / 2; break;
									case TextAlignment.Right: y = (renderHeight - ((maxLineWidth * sin) - (textHeight * cos))) / 2 + (renderWidth * sin) - (textHeight * cos); break;
									default: y = 0; break;
								}  
							}
							else
							{
								switch (GetTextAlignment())
								{
									case TextAlignment.Right:
										y = (renderHeight + ((renderWidth * 2) - maxLineWidth) * sin - textHeight * cos) / 2;
										break;
									case TextAlignment.Center:
										var rotatedWidth = renderWidth * sin;
										y = rotatedWidth + (renderHeight - ((rotatedWidth) + (textHeight * cos))) / 2;
										break;
									default:
										y = renderHeight - (renderHeight - (maxLineWidth * sin - textHeight * cos)) / 2;
										break;
								}
							}
							break;
					}
					break;

				default: // Bottom
					switch (GetTextAlignment())
					{
						case TextAlignment.Right:
							switch (textRotation)
							{
								case -90:
									y = renderHeight - spaceLeading - renderWidth;
									break;
								case 90:
									y = renderHeight - spaceLeading;
									break;
								default:
									if (textRotation < 0)
									{
										y = renderHeight - spaceLeading - (textHeight * cos) + (renderWidth * sin);
									}
									else
									{
										y = renderHeight - (textHeight * cos) + ((renderWidth - maxLineWidth - spaceLeading) * sin);
									}
									break;
							}
							break;

						case TextAlignment.Center:
							switch (textRotation)
							{
								case -90:
									y = renderHeight - spaceLeading - renderWidth;
									break;

								case 90:
									y = renderHeight - spaceLeading;
									break;

								default:
									if (textRotation < 0)
									{
										y = renderHeight - spaceLeading - (textHeight * cos) + (renderWidth * sin) - ((renderWidth - maxLineWidth) * sin / 2);
									}
									else
									{
										y = renderHeight - spaceLeading - (textHeight * cos) + ((renderWidth - maxLineWidth) * sin / 2);
									}
									break;
							}
							break;

						default: // left
							switch (textRotation)
							{
								case -90:
									y = renderHeight - spaceLeading - renderWidth;
									break;

								case 90:
									y = renderHeight - spaceLeading;
									break;

								default:
									if (textRotation < 0)
									{
										y = renderHeight + ((spaceLeading + maxLineWidth) * sin - textHeight * cos);
									}
									else
									{
										y = renderHeight - (spaceLeading * sin) - textHeight * cos;
									}
									break;
							}
							break;
					}
					break;
			}

			Pen pen = null;
			bool accountingUnderlined = false;
			bool isDrawing = drawingContext != null;
			// Accounting underlines are drawn only for ±90 rotations.
			if (isDrawing && (_font.Underline == UnderlineStyle.AccountingSingle || _font.Underline == UnderlineStyle.AccountingDouble))
			{
				switch (textRotation)
				{
					case 90:
					case -90:
						accountingUnderlined = true;
						pen = new Pen(textRunProperties.ForegroundBrush, accountingUnderlineThickness);
						break;
				}
			}

			// Origins are rounded to whole pixels, ties away from zero.
			x = Math.Round(x, MidpointRounding.AwayFromZero);
			double minX = x, maxX = x;
			y = Math.Round(y, MidpointRounding.AwayFromZero);
			double minY = y, maxY = y;
			int index = 0;
			for (; index < lineCount; ++index)
			{
				TextLine textLine = textLines[index];
				double lineWidth = textLine.Width;
				if (isDrawing)
				{
					// WPF turns positive angles clockwise on screen, so the angle is negated to
					// turn positive rotations the other way, about the line's own origin.
					drawingContext.PushTransform(new RotateTransform(-textRotation, x, y));
					textLine.Draw(drawingContext, new Point(x, y), InvertAxes.None);
					if (accountingUnderlined)
					{
						double accountingY = y + textHeight;
						double startX = x + textLine.Start;
						drawingContext.DrawLine(pen, new Point(startX, accountingY), new Point(startX + lineWidth, accountingY));
						if (_font.Underline == UnderlineStyle.AccountingDouble)
						{
							accountingY += accountingUnderlineThickness * 2;
							drawingContext.DrawLine(pen, new Point(startX, accountingY), new Point(startX + lineWidth, accountingY));
						}
					}
					drawingContext.Pop();
				}

				// Estimated horizontal and vertical extent of the rotated line, with text height
				// enlarged by 10%, used only for the bounding box.
				double xDiff = textRotation < 0 ? Math.Floor(textHeight * sin * 1.1) - Math.Ceiling(lineWidth * cos) : Math.Ceiling(textHeight * sin * 1.1) + Math.Ceiling(lineWidth * cos);
				double newX = x + xDiff;
				if (xDiff >= 0)
				{
					if (minX > x) minX = x;
					if (maxX < newX) maxX = newX;
				}
				else
				{
					if (minX > newX) minX = newX;
					if (maxX < x) maxX = x;
				}
				double yDiff = textRotation < 0 ? Math.Floor(lineWidth * sin) - Math.Ceiling(textHeight * cos * 1.1) : Math.Ceiling(lineWidth * sin) + Math.Ceiling(textHeight * cos * 1.1);
				double newY = y + yDiff;
				if (yDiff >= 0)
				{
					if (minY > y) minY = y;
					if (maxY < newY) maxY = newY;
				}
				else
				{
					if (minY > newY) minY = newY;
					if (maxY < y) maxY = y;
				}

				x += nextLineSpace;
				textLine.Dispose();
			}
			double renderedWidth;
			// Non-negative angles measure width from 0 and anchor the clip at the left; negative
			// angles use the box width and anchor the clip at the cell's right edge.
			if (textRotation >= 0)
			{
				renderedWidth = Math.Ceiling(Math.Max(0, Math.Max(minX, maxX))) + spaceLeading * 2;
				_clipRect = new Rect(0, 0, renderedWidth, renderHeight);
			}
			else
			{
				renderedWidth = maxX - minX + spaceLeading * 2;
				_clipRect = new Rect(currentRenderSize.Width - renderedWidth, 0, renderedWidth, renderHeight);
			}
			// Height adds the padding projected by |sin|.
			double renderedHeight = maxY - minY + Math.Ceiling(spaceLeading * 2 * Math.Abs(sin));

			return new Size(renderedWidth, renderedHeight);
		}

		/// <summary>
		/// Lays text out as columns of stacked characters. Text is split into chunks, each chunk
		/// becomes one FormattedText with a line break after every character, and columns are
		/// placed side by side. Drawing returns a zero size; measuring returns the columns' total
		/// width and the tallest column's height. text must not be empty because its first
		/// character is measured.
		/// </summary>
		[System.Security.SecuritySafeCritical]
		private unsafe Size RenderTopDown(DrawingContext drawingContext, string text, GenericTextRunProperties textRunProperties, ref Size renderSize)
		{
			bool isDrawing = drawingContext != null;
			int stringLength = text.Length;
			var textSource = new PlainTextSource(text, textRunProperties, _formatResult.GetDynamicSpacePositions(), -1, 0);
			TextAlignment textAlignment = GetTextAlignment();
			CultureInfo culture = _spread.WorkbookInternal.WorkbookSet.Culture;
			Typeface typeface = textRunProperties.Typeface;
			double fontRenderingEmSize = textRunProperties.FontRenderingEmSize;
			Brush foreground = textRunProperties.ForegroundBrush;
			NumberSubstitution numberSubstitution = textRunProperties.NumberSubstitution;
			TextFormattingMode textFormattingMode = DrawingHelper.GetTextFormattingMode(_spread, textRunProperties.FontRenderingEmSize);
			double pixelsPerDip = textRunProperties.PixelsPerDip;
			// Just only to get textHeight.
			char tempChar = text[0];
			// Height of one character, used for column limits and vertical placement.
			var formattedText = new FormattedText(tempChar.ToString(), culture, FlowDirection.LeftToRight, typeface, fontRenderingEmSize, foreground, numberSubstitution, textFormattingMode, pixelsPerDip);
			double textHeight = formattedText.Height;
			Rect textRect = CalculateRenderingRect(ref renderSize, textHeight);
			if (textRect.Width == 0 || textRect.Height == 0) return default;

			double spaceLeading = GetSpaceLeading(textHeight);
			double width = textRect.Width;
			double height = textRect.Height;
			double textRenderHeight = width - spaceLeading * 2;
			bool wrap = _alignment.WrapText == false;
			// maximumLines is unlimited when WrapText is off, otherwise floor(height / character
			// height) and at least 1; it is handed to the line breaker.
			int maximumLines = wrap ? int.MaxValue : Math.Max(1, (int)(height / textHeight));
			// The string is pinned so the line breaker can read it through a pointer.
			fixed (char* charText = text)
			{
				int index;
				int lineCount = 0;
				var chunks = new List<Chunk>();
				var textLineBreaker = new TextLineBreaker(charText, stringLength, wrap, true);
				while ((index = textLineBreaker.MoveToNextLine(out int length)) != -1)
				{
					int lineEnd = index + length;
					int currentIndex = index;
					// Each source line is split into one or more chunks; a chunk's Index2 is used
					// below as its character count.
					int nextIndex = textLineBreaker.MoveToNextBreakInLineVertical(charText, ref currentIndex, maximumLines, length, out int lengthInLine);
					while (true)
					{
						lineCount++;
						chunks.Add(new Chunk(currentIndex, lengthInLine));
						if (nextIndex >= lineEnd) break;
						length -= nextIndex - currentIndex;
						currentIndex = nextIndex;
						nextIndex = textLineBreaker.MoveToNextBreakInLineVertical(charText, ref currentIndex, maximumLines, length, out lengthInLine);
					}
				}

				// Measure each vertical text line.
				double textWidth = 0;
				double textHeightAfterPlus = 0;
				TextDecorationCollection textDecorations = textRunProperties.TextDecorations;
				var builder = StringBuilderCache.Acquire(16);
				var formattedTexts = new FormattedText[lineCount];
				for (int i = 0; i < lineCount; ++i)
				{
					builder.Clear();
					Chunk chunk = chunks[i];
					// Characters are joined with '\n' so each stands on its own line; the last is
					// appended without a break.
					var lineEnd = chunk.Index + chunk.Index2 - 1;
					for (int currentIndex = chunk.Index; currentIndex < lineEnd; ++currentIndex)
					{
						builder.Append(charText[currentIndex]);
						builder.Append('\n');
					}
					builder.Append(charText[lineEnd]);

					formattedText = new FormattedText(builder.ToString(), culture, FlowDirection.LeftToRight, typeface, fontRenderingEmSize, foreground, numberSubstitution, textFormattingMode, pixelsPerDip);
					// Center alignment without a width limit centers every character on the
					// drawing point's x, so x below is a column center.
					formattedText.TextAlignment = TextAlignment.Center;
					if (textDecorations != null)
					{
						formattedText.SetTextDecorations(textDecorations);
					}

					// The pitch is taken from the widest chunk and the measured height from the
					// tallest.
					var fieldValue = formattedText.Width;
					if (textWidth < fieldValue) textWidth = fieldValue;
					fieldValue = formattedText.Height;
					if (textHeightAfterPlus < fieldValue) textHeightAfterPlus = fieldValue;
					formattedTexts[i] = formattedText;
				}

				// Getting Rendered Vertical Text Width.
				textWidth = Math.Round(textWidth + textHeight * 0.5, MidpointRounding.AwayFromZero);

				// Positioning of Vertical Text
				double x = textRect.X;
				double y = textRect.Y;
				if (isDrawing)
				{
					// x becomes the first column's center: textWidth, the pitch, is the widest
					// chunk plus half a character height, rounded (widest 12 and height 16 give
					// 20); Left and Right alignment add padding, Center splits the leftover width.
					switch (textAlignment)
					{
						case TextAlignment.Right:
							x += width - spaceLeading - (textWidth * lineCount) + (textWidth / 2);
							break;

						case TextAlignment.Center:
							x = ((width - textWidth * lineCount) / 2) + (textWidth / 2);
							break;

						default:
							x += spaceLeading + (textWidth / 2);
							break;
					}

					switch (_alignment.VAlignment)
					{
						case VerticalAlignment.Center:
							for (int i = 0; i < lineCount; ++i)
							{
								// Each column is centered vertically on its own character count.
								y = textRect.Y + ((height - (chunks[i].Index2 * textHeight)) / 2);
								drawingContext.DrawText(formattedTexts[i], new Point(x, y));
								x += textWidth;
							}
							break;

						case VerticalAlignment.Bottom:
							for (int i = 0; i < lineCount; ++i)
							{
								// Each column's last character sits just above the bottom padding.
								y = textRect.Y + height - spaceLeading - (textHeight * chunks[i].Index2);
								drawingContext.DrawText(formattedTexts[i], new Point(x, y));
								x += textWidth;
							}
							break;

						default:
							for (int i = 0; i < lineCount; ++i)
							{
								drawingContext.DrawText(formattedTexts[i], new Point(x, y));
								x += textWidth;
							}
							break;
					}

					return default;
				}

				// Measured size: start position plus padding plus all columns, by the tallest
				// column plus 2.
				return new Size(x + (spaceLeading * 2) + (textWidth * lineCount), y + textHeightAfterPlus + 2);
			}
		}

		/// <summary>
		/// Uses the workbook culture and the formatting mode chosen for this em size, as the text
		/// formatters in this class do.
		/// </summary>
		private FormattedText CreateFormattedText(string text, TextRunProperties textRunProperties)
		{
			TextFormattingMode textFormattingMode = DrawingHelper.GetTextFormattingMode(_spread, textRunProperties.FontRenderingEmSize);
			return new FormattedText(text, _spread.WorkbookInternal.WorkbookSet.Culture, GetFlowDirection(),
				textRunProperties.Typeface, textRunProperties.FontRenderingEmSize, textRunProperties.ForegroundBrush, textRunProperties.NumberSubstitution,
				textFormattingMode, textRunProperties.PixelsPerDip);
		}

		/// <summary>
		/// Number of '#' that fit: floor((width − padding) / '#' width), with padding taken once.
		/// Example: width 50, padding 3 and a 7-pixel '#' give 6. The measured "#" is handed back
		/// for reuse.
		/// </summary>
		private int CalculateHashCharCount(double renderWidth,
			double spaceLeading, TextRunProperties textRunProperties, out FormattedText reusableFormattedText)
		{
			TextFormattingMode textFormattingMode = DrawingHelper.GetTextFormattingMode(_spread, textRunProperties.FontRenderingEmSize);
			reusableFormattedText = new FormattedText("#", _spread.WorkbookInternal.WorkbookSet.Culture, FlowDirection.LeftToRight,
				textRunProperties.Typeface, textRunProperties.FontRenderingEmSize, textRunProperties.ForegroundBrush,
				textRunProperties.NumberSubstitution, textFormattingMode, textRunProperties.PixelsPerDip);
			var hashCharTextWidth = reusableFormattedText.Width;

			return (int)((renderWidth - spaceLeading) / hashCharTextWidth);
		}

		private void RenderHashChars(DrawingContext drawingContext, double spaceLeading, Rect textRect, TextRunProperties textRunProperties)
		{
			// Hash output is clipped, even when only measuring.
			Overflow = CellOverflow.Clip;
			double renderHeight = textRect.Height;
			CultureInfo culture = _spread.WorkbookInternal.WorkbookSet.Culture;
			TextFormattingMode textFormattingMode = DrawingHelper.GetTextFormattingMode(_spread, textRunProperties.FontRenderingEmSize);

			int possibleHashsCount = CalculateHashCharCount(textRect.Width,
				 spaceLeading, textRunProperties, out FormattedText formattedText);

			// For exactly one '#', the measuring text is reused.
			if (possibleHashsCount != 1)
			{
				formattedText = new FormattedText(new string('#', possibleHashsCount), culture, FlowDirection.LeftToRight,
					textRunProperties.Typeface, textRunProperties.FontRenderingEmSize, textRunProperties.ForegroundBrush,
					textRunProperties.NumberSubstitution, textFormattingMode, textRunProperties.PixelsPerDip);
			}

			formattedText.TextAlignment = TextAlignment.Center;

			double y;
			switch (_alignment.VAlignment)
			{
				case VerticalAlignment.Center:
					y = textRect.Y + (renderHeight - formattedText.Height) / 2;
					break;

				case VerticalAlignment.Bottom:
					y = textRect.Y + renderHeight - formattedText.Height;
					break;

				default:
					y = textRect.Y;
					break;
			}

			// With Center alignment and no width limit, FormattedText centers on the origin's x,
			// so passing the rectangle's mid-point centers the hashes; nothing is drawn when
			// measuring.
			drawingContext?.DrawText(formattedText, new Point(textRect.X + textRect.Width / 2, y));
		}

		/// <summary>
		/// Stretches one justified line across the width. Trailing CR/LF is dropped, then a filler
		/// run wider than the width is appended, separated by whitespace, so when formatted with
		/// wrapping the real text becomes a non-final line, which Justify spreads out; only that
		/// first line is drawn. If it still falls short of the width it is formatted again
		/// centered. Paragraph wrapping and alignment are changed only for these calls and
		/// restored.
		/// </summary>
		private void DrawDistributedText(DrawingContext drawingContext, string text, int startCharIndex, TextLine textLine, GenericTextParagraphProperties textParagraphProperties,
			GenericTextRunProperties textRunProperties, double textRenderWidth, Point origin)
		{
			if (textRenderWidth <= 0)
			{
				return;
			}

			// Last index of this line's text, bounded by the string length.
			int lastCharIndex = Math.Min(text.Length, startCharIndex + textLine.Length) - 1;
			while (lastCharIndex >= startCharIndex)
			{
				var c = text[lastCharIndex];
				if (c != '\n' && c != '\r') break;
				lastCharIndex--;
			}

			// A line made only of line breaks is drawn as it is.
			if (lastCharIndex < startCharIndex)
			{
				textLine.Draw(drawingContext, origin, InvertAxes.None);
				return;
			}

			double charWidth;
			string distributedString;
			// The filler repeats the line's first character when it is a letter or digit, else
			// 'A'; its count is floor(width / character width) + 2, so it is wider than the line.
			// Example: width 100 and 9-pixel characters give 13.
			if (char.IsLetterOrDigit(text[startCharIndex]))
			{
				var textBounds = textLine.GetTextBounds(startCharIndex, 1)[0];
				charWidth = textBounds.Rectangle.Width;
				distributedString = new string(text[startCharIndex], (int)(textRenderWidth / charWidth) + 2);
			}
			else
			{
				var formattedText = new FormattedText("A", textRunProperties.CultureInfo, GetFlowDirection(), textRunProperties.Typeface,
					textRunProperties.FontRenderingEmSize, textRunProperties.ForegroundBrush, textRunProperties.PixelsPerDip);
				charWidth = formattedText.Width;
				distributedString = new string('A', (int)(textRenderWidth / charWidth) + 2);
			}

			string substringedText = text.Substring(startCharIndex, lastCharIndex - startCharIndex + 1);
			bool isWhiteSpace = char.IsWhiteSpace(text[lastCharIndex]);
			if (isWhiteSpace)
			{
				substringedText = substringedText.Insert(lastCharIndex - startCharIndex + 1, distributedString);
			}
			else
			{
				substringedText = substringedText.Insert(lastCharIndex - startCharIndex + 1, " " + distributedString);
			}

			var dynamicSpacePositions = _formatResult.GetDynamicSpacePositions();
			// Space positions are cut to this line's range and rebased to start at 0.
			var substringTextSource = new PlainTextSource(substringedText, textRunProperties, dynamicSpacePositions == null ? null : GetTextLineDynamicSpacePositions(dynamicSpacePositions, startCharIndex, lastCharIndex), -1, 0);
			var textFormatter = TextFormatter.Create(DrawingHelper.GetTextFormattingMode(_spread, textRunProperties.FontRenderingEmSize));
			var textWrapping = textParagraphProperties.TextWrapping;
			bool hasChanged = textWrapping != TextWrapping.Wrap;
			if (hasChanged)
			{
				textParagraphProperties.SetTextWrapping(TextWrapping.Wrap);
			}
			var distributedLine = textFormatter.FormatLine(substringTextSource, 0, textRenderWidth, textParagraphProperties, null);
			if (distributedLine.Width < textRenderWidth)
			{
				distributedLine.Dispose();

				TextAlignment textAlignment = textParagraphProperties.TextAlignment;
				textParagraphProperties.SetTextAlignment(TextAlignment.Center);
				distributedLine = textFormatter.FormatLine(substringTextSource, 0, textRenderWidth, textParagraphProperties, null);
				textParagraphProperties.SetTextAlignment(textAlignment);
			}
			if (hasChanged)
			{
				textParagraphProperties.SetTextWrapping(textWrapping);
			}
			distributedLine.Draw(drawingContext, origin, InvertAxes.None);
			distributedLine.Dispose();
			textFormatter.Dispose();
		}

		/// <summary>
		/// Selects sorted space positions between startIndex and endIndex inclusive and shifts them
		/// to start at 0, or returns null if none fall in range. Example: [2, 5, 9] with range 4..8
		/// gives [1]. spacePositions must be sorted for the binary searches.
		/// </summary>
		private int[] GetTextLineDynamicSpacePositions(int[] spacePositions, int startIndex, int endIndex)
		{
			int length = spacePositions.Length;
			int startLocation = Array.BinarySearch(spacePositions, startIndex);
			if (startLocation < 0)
			{
				startLocation = ~startLocation;
				if (startLocation >= length) return null;
			}
			int endLocation = Array.BinarySearch(spacePositions, startLocation, length - startLocation, endIndex);
			// A miss returns the complement of the insertion point; one less than it is the last
			// position not above endIndex.
			if (endLocation < 0)
			{
				endLocation = ~endLocation - 1;
				if (startLocation > endLocation) return null;
			}
			int newLength = endLocation - startLocation + 1;
			var newSpacePositions = new int[newLength];
			for (int i = 0; i < newLength; ++i)
			{
				newSpacePositions[i] = spacePositions[startLocation + i] - startIndex;
			}
			return newSpacePositions;
		}

		/// <summary>
		/// Longest text run that fits diagonally in a cell of this height: height / |sin| less
		/// twice ceil(textHeight / 2 / |tan|), floored, never negative. Example: height 100, text
		/// height 16 at 30 degrees gives 200 − 2 × ceil(13.86) = 172.
		/// </summary>
		private double CalculateRotatedWidth(double height, double textHeight, int rotation)
		{
			double radian = rotation * Math.PI / 180.0D;
			return Math.Max(0, Math.Floor((height / Math.Abs(Math.Sin(radian))) - (Math.Ceiling(textHeight / 2 / Math.Abs(Math.Tan(radian))) * 2)));
		}

		/// <summary>
		/// Area for the text in cell coordinates. The icon inset (icon width plus 2) is skipped for
		/// hash text and centered text. ±90 rotations use the height as the width, and other angles
		/// are limited by CalculateRotatedWidth plus padding. Indent then shifts and narrows the
		/// area, except for hash text.
		/// </summary>
		private Rect CalculateRenderingRect(ref Size renderSize, double textHeight, bool paintingHashChars = false)
		{
			// If drawing hash chars, then width must be fill text for cell clip.
			double x = paintingHashChars || GetTextAlignment() == TextAlignment.Center ? 0 : _cfIconWidth;
			if (x != 0)
			{
				x += 2;
			}
			double y = 0;
			double width = renderSize.Width - x;
			double height = renderSize.Height;
			int textRotation = _alignment.TextRotation;
			switch (textRotation)
			{
				case 0:
				case 255:
					break;

				case 90:
				case -90:
					width = height;
					break;

				default:
					// Assessing whether text belongs trapezoid.
					double trapezoidWidth = CalculateRotatedWidth(height, textHeight, textRotation);
					// When the diagonal limit is narrower than the cell, padding is added back but
					// the cell width still caps it; otherwise the diagonal limit is used as it is,
					// even if wider.
					if (trapezoidWidth < width)
					{
						double spaceLeading = GetSpaceLeading(textHeight);
						width = Math.Min(width, trapezoidWidth + spaceLeading * 2);
					}
					else
					{
						width = trapezoidWidth;
					}
					break;
			}

			if (!paintingHashChars && _alignment.Indent != 0)
			{
				double newX, newY;
				// Indent in pixels = indent × PixelsPerIndent × zoom. Example: if that comes to 18
				// for Left alignment in a 100-wide area, the area starts at 18 and is 82 wide;
				// Justify takes the indent off both sides.
				double indentWidth = _alignment.Indent * _spread.WorkbookInternal.Styles.PixelsPerIndent * _zoomScale;
				// Vertical text indents along the height instead: Top moves the start down, Bottom
				// only shortens it.
				if (textRotation == 255)
				{
					newX = 0;
					switch (_alignment.VAlignment)
					{
						case VerticalAlignment.Top:
							newY = indentWidth;
							height -= indentWidth;
							break;

						case VerticalAlignment.Bottom:
							newY = 0;
							height -= indentWidth;
							break;

						default:
							newY = 0;
							break;
					}
				}
				else
				{
					newY = 0;
					switch (_alignment.HAlignment)
					{
						case HorizontalAlignment.Left:
							newX = indentWidth;
							width -= indentWidth;
							break;

						case HorizontalAlignment.Right:
							newX = 0;
							width -= indentWidth;
							break;

						case HorizontalAlignment.Justify:
							newX = indentWidth;
							width -= indentWidth * 2;
							break;

						default:
							newX = 0;
							break;
					}
				}
				return new Rect(newX + x, newY + y, Math.Max(0, width), Math.Max(height, 0));
			}

			return new Rect(x, y, Math.Max(0, width), Math.Max(height, 0));
		}

		/// <summary>
		/// Claims all the space offered; the text's real size comes from Render called without a
		/// drawing context.
		/// </summary>
		protected override Size MeasureCore(Size availableSize)
		{
			return availableSize;
		}
		#endregion Methods
	}
}
