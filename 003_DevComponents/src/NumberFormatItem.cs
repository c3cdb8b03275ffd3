/*
 * One entry of the number-format list, pairing a localized category label with a preview of a
 * sample value in that format. The predefined-format constructor chooses the label and renders the
 * preview through its formatter. The other constructor builds either the General entry or the
 * entry leading to more formats, both with fixed preview text and no formatter. SetPreviewValue
 * re-renders the preview for a new sample and notifies bindings, and CurrentFormatCode gives the
 * code to apply.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Fluent;
using GrapeCity.Spreadsheet;
using GrapeCity.Wpf.SpreadSheet.Design.Common;
using GrapeCity.Wpf.SpreadSheet.Design.Views;

internal class NumberFormatItem : INotifyPropertyChanged
{
	private string _text;

	private string _previewFormatting;

	private string _icon;

	public PredefinedNumberFormats PredefinedFormat;

	private bool _isMoreFormat;

	private IFormatter _formatter;

	public string Text
	{
		get
		{
			return _text;
		}
	}

	public string PreviewFormating
	{
		get
		{
			return _previewFormatting;
		}
		private set
		{
			_previewFormatting = value;
		}
	}

	public string Icon
	{
		get
		{
			return _icon;
		}
		private set
		{
			_icon = value;
		}
	}

	public bool IsMoreFormat
	{
		get
		{
			return _isMoreFormat;
		}
	}

	public event PropertyChangedEventHandler PropertyChanged;

	/// <summary>
	/// Passes a null property name, which bindings treat as a change to every property.
	/// </summary>
	public void RaisePropertyChanged()
	{
		PropertyChangedEventHandler handler = PropertyChanged;
		if (handler == null)
		{
			return;
		}
		handler(this, new PropertyChangedEventArgs(null));
	}

	internal string CurrentFormatCode
	{
		get
		{
			// Entries without a formatter, the General and more-formats ones, report the General
			// format's code.
			if (_formatter != null)
			{
				return _formatter.FormatCode;
			}
			NumberFormat generalFormat = NumberFormat.General;
			return generalFormat.FormatCode;
		}
	}

	public NumberFormatItem(bool isMore)
	{
		if (!isMore)
		{
			PredefinedFormat = (PredefinedNumberFormats)(-1);
			_text = ResourceHelper.GetString("HomeRibbonNumberFormat.Category.General", false);
			PreviewFormating = ResourceHelper.GetString("HomeRibbonNumberFormat.Category.NoSpecificFormat", false);
			return;
		}
		// A more-formats entry sets only its preview text and flag, so Text and ToString return
		// null.
		PreviewFormating = ResourceHelper.GetString("HomeRibbonNumberFormat.Category.MoreNF", false);
		_isMoreFormat = true;
	}

	/// <summary>
	/// ShortDate and LongDate share the dialog's Date label when useDateCategory is set, so both
	/// then read the same; any unlisted format gets the General label. The formatter must not be
	/// null, as the preview is rendered from it at once.
	/// </summary>
	public NumberFormatItem(PredefinedNumberFormats format, IFormatter formatter, object previewValue, bool useDateCategory)
	{
		PredefinedFormat = format;
		switch (format)
		{
			case PredefinedNumberFormats.Number:
				_text = ResourceHelper.GetString("HomeRibbonNumberFormat.Category.Number", false);
				break;
			case PredefinedNumberFormats.Currency:
				_text = ResourceHelper.GetString("HomeRibbonNumberFormat.Category.Currency", false);
				break;
			case PredefinedNumberFormats.Accounting:
				_text = ResourceHelper.GetString("HomeRibbonNumberFormat.Category.Accounting", false);
				break;
			case PredefinedNumberFormats.ShortDate:
				_text = (useDateCategory
					? ResourceHelper.GetString("FormatCellsDialog_CellType_General_Category_Date", false)
					: ResourceHelper.GetString("HomeRibbonNumberFormat.Category.SDate", false));
				break;
			case PredefinedNumberFormats.LongDate:
				_text = (useDateCategory
					? ResourceHelper.GetString("FormatCellsDialog_CellType_General_Category_Date", false)
					: ResourceHelper.GetString("HomeRibbonNumberFormat.Category.LDate", false));
				break;
			case PredefinedNumberFormats.Time:
				_text = ResourceHelper.GetString("HomeRibbonNumberFormat.Category.Time", false);
				break;
			case PredefinedNumberFormats.Percentage:
				_text = ResourceHelper.GetString("HomeRibbonNumberFormat.Category.Percentage", false);
				break;
			case PredefinedNumberFormats.Fraction:
				_text = ResourceHelper.GetString("HomeRibbonNumberFormat.Category.Fraction", false);
				break;
			case PredefinedNumberFormats.Scientific:
				_text = ResourceHelper.GetString("HomeRibbonNumberFormat.Category.Scientific", false);
				break;
			case PredefinedNumberFormats.Text:
				_text = ResourceHelper.GetString("HomeRibbonNumberFormat.Category.Text", false);
				break;
			default:
				_text = ResourceHelper.GetString("HomeRibbonNumberFormat.Category.General", false);
				break;
		}
		_formatter = formatter;
		PreviewFormating = formatter.Format(previewValue, FormatOptions.None).Text;
	}

	public void SetPreviewValue(object value)
	{
		// The General and more-formats entries keep their fixed preview text, yet bindings are
		// still notified.
		if (_formatter != null)
		{
			PreviewFormating = _formatter.Format(value, FormatOptions.None).Text;
		}
		RaisePropertyChanged();
	}

	public override string ToString()
	{
		return Text;
	}
}
