/*
 * Describes one entry of a currency picker: a display label plus the NumberFormat it applies. The
 * constructor picks the label from the locale. For the four named locales it joins the culture's
 * currency symbol and display name. For None it loads a resource string and also flags the entry
 * as special. The label may hold an underscore marking an access key: Text drops underscores,
 * while AccessText renders the character after the first one underlined.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using GrapeCity.Spreadsheet;
using GrapeCity.Wpf.SpreadSheet.Design.Common;
using GrapeCity.Wpf.SpreadSheet.Design.Views;

internal class CurrencyItem
{
	private string _text;

	private NumberFormat _formatDefinition;

	public CurrencyItem.CurrencyLocale SelectedLocale;

	public bool IsSpecialEntry;

	private readonly string[] _currencyFormatPrefixes = new string[]
	{
		"[$$-en-US]",
		"[$¥-ja-JP]",
		"[$¥-zh-CN]",
		"[$₩-ko-KR]"
	};

	public override string ToString()
	{
		return _text;
	}

	public bool IsSpecialItem
	{
		get
		{
			return IsSpecialEntry;
		}
	}

	public string Text
	{
		get
		{
			return _text.Replace("_", "");
		}
	}

	/// <summary>
	/// Splits the label around the first underscore and underlines the one character after it; for
	/// "Mo_re" this yields "Mo", an underlined "r", then "e". Later underscores stay as plain text.
	/// </summary>
	public TextBlock AccessText
	{
		get
		{
			TextBlock textBlock = new TextBlock();
			int num = _text.IndexOf("_");
			if (num == -1)
			{
				textBlock.Inlines.Add(_text);
				return textBlock;
			}
			string text = _text.Substring(0, num);
			string text2 = _text.Substring(num + 2, _text.Length - num - 2);
			textBlock.Inlines.Add(new Run(text));
			textBlock.Inlines.Add(new Underline(new Run(_text[num + 1].ToString())));
			textBlock.Inlines.Add(new Run(text2));
			return textBlock;
		}
	}

	public NumberFormat FormatDefinition
	{
		get
		{
			return _formatDefinition;
		}
		private set
		{
			_formatDefinition = value;
		}
	}

	public string GetCurrencyLabel(string cultureName)
	{
		System.Globalization.CultureInfo cultureInfo = System.Globalization.CultureInfo.GetCultureInfo(cultureName);
		// Gives the culture's currency symbol, a space, then the culture's display name.
		return string.Format("{0} {1}", cultureInfo.NumberFormat.CurrencySymbol, cultureInfo.DisplayName);
	}

	public CurrencyItem(CurrencyItem.CurrencyLocale locale, NumberFormat format)
	{
		SelectedLocale = locale;
		FormatDefinition = format;
		switch (SelectedLocale)
		{
			case CurrencyItem.CurrencyLocale.None:
				IsSpecialEntry = true;
				_text = ResourceHelper.GetString("HomeRibbonNumberFormat.Category.Currency.More", false);
				return;
			case CurrencyItem.CurrencyLocale.EnUs:
				_text = GetCurrencyLabel("en-US");
				return;
			case CurrencyItem.CurrencyLocale.JaJp:
				_text = GetCurrencyLabel("ja-JP");
				return;
			case CurrencyItem.CurrencyLocale.ZhCn:
				_text = GetCurrencyLabel("zh-CN");
				return;
			case CurrencyItem.CurrencyLocale.KoKr:
				_text = GetCurrencyLabel("ko-KR");
				return;
			// Any value outside the named members leaves an empty label.
			default:
				_text = string.Empty;
				return;
		}
	}

	public enum CurrencyLocale
	{
		EnUs,
		JaJp,
		ZhCn,
		KoKr,
		None
	}
}
