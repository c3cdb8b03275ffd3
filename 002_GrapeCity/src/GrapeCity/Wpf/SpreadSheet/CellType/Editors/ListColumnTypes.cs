/*
 * Five sealed ListColumn subclasses define the text, check box, image, template and sub-item
 * columns of a list. In each, GenerateElement builds the element for a row's SubItem. The text,
 * check box and image columns bind that element one-way to _memberPath. ApplyValueToElement pushes
 * a changed column setting onto an element that already exists, keyed by the name sent through
 * NotifyPropertyChanged. WriteContent and ReadContent store a column as an XML element named after
 * its class. The base writes and reads the shared attributes and child elements, and each subclass
 * adds its own attributes. Nullable fields stand for "unset", so only values that were set
 * explicitly override the element's inherited or styled values.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Media;
using System.Xml;
using GrapeCity.Wpf.SpreadSheet;

namespace GrapeCity.Wpf.SpreadSheet.CellType.Editors
{
	/// <summary>
	/// テキスト列を表します。
	/// </summary>
	[StyleTypedProperty(
		Property = "HeaderStyle",
		StyleTargetType = typeof(ListHeader))]
	[StyleTypedProperty(
		Property = "SubItemStyle",
		StyleTargetType = typeof(SubItem))]
	[StyleTypedProperty(
		Property = "ElementStyle",
		StyleTargetType = typeof(TextBlock))]
	public sealed class ListTextColumn : ListColumn
	{
		#region フィールド

		/// <summary>
		/// A null field means the property was never set; getters map null to a default, while
		/// GenerateElement copies only non-null fields onto the TextBlock so styles and inherited
		/// values still apply.
		/// </summary>
		double? _fontSize;
		FontStyle? _fontStyle;
		FontWeight? _fontWeight;
		Brush _foreground;
		TextTrimming? _textTrimming;
		TextWrapping? _textWrapping;

		#endregion フィールド

		#region プロパティ

		/// <summary>
		/// セルからあふれた文字列の扱いを取得または設定します。
		/// </summary>
		/// <exception cref="System.ComponentModel.InvalidEnumArgumentException">設定値が有効範囲外の場合。</exception>
		public TextTrimming TextTrimming
		{
			// An unset value reads as TextTrimming.None, the enum's zero value.
			get { return _textTrimming.GetValueOrDefault(); }
			set
			{
				const string parameterName = "value";
				// Validation runs before the change test, so a rejected value throws without
				// touching _textTrimming or raising a notification.
				if (!ControlBase.IsDefinedEnumValue(typeof(TextTrimming), value))
				{
					throw new InvalidEnumArgumentException(parameterName, (int)value, typeof(TextTrimming));
				}
				// The nullable comparison treats unset as different from every value, so the first
				// assignment of None still stores it and turns the property from unset into
				// explicitly set.
				if (_textTrimming != value)
				{
					_textTrimming = value;
					NotifyPropertyChanged("TextTrimming");
				}
			}
		}

		/// <summary>
		/// 文字列がセルからあふれた場合に折り返し表示するかどうかを取得または設定します。
		/// </summary>
		/// <exception cref="System.ComponentModel.InvalidEnumArgumentException">設定値が有効範囲外の場合。</exception>
		public TextWrapping TextWrapping
		{
			// NoWrap is given explicitly because the TextWrapping enum's zero value is
			// WrapWithOverflow; WriteContent compares against the same NoWrap default.
			get { return _textWrapping.GetValueOrDefault(TextWrapping.NoWrap); }
			set
			{
				const string parameterName = "value";
				if (!ControlBase.IsDefinedEnumValue(typeof(TextWrapping), value))
				{
					throw new InvalidEnumArgumentException(parameterName, (int)value, typeof(TextWrapping));
				}
				if (_textWrapping != value)
				{
					_textWrapping = value;
					NotifyPropertyChanged("TextWrapping");
				}
			}
		}

		/// <summary>
		/// フォント名を取得または設定します。
		/// </summary>
		public FontFamily FontFamily
		{
			// Unlike the other text settings this one is a dependency property, so its changes
			// reach NotifyPropertyChanged through OnFontFamilyChanged rather than through the
			// setter.
			get { return (FontFamily)GetValue(FontFamilyProperty); }
			set { SetValue(FontFamilyProperty, value); }
		}

		/// <summary>
		/// フォントのサイズを取得または設定します。
		/// </summary>
		public double FontSize
		{
			// NaN stands for "no size": ApplyFontSize clears the element's font size for it and
			// WriteContent omits it.
			get { return _fontSize.GetValueOrDefault(double.NaN); }
			set
			{
				// A nullable compare with NaN is never equal, so assigning NaN always stores it
				// and calls NotifyPropertyChanged again.
				if (_fontSize != value)
				{
					_fontSize = value;
					NotifyPropertyChanged("FontSize");
				}
			}
		}

		/// <summary>
		/// フォントのスタイルを取得または設定します。
		/// </summary>
		public FontStyle FontStyle
		{
			// An unset style reads as Normal; since WriteContent skips Normal, an explicitly set
			// Normal is not saved and reads back as unset.
			get { return _fontStyle ?? FontStyles.Normal; }
			set
			{
				if (_fontStyle != value)
				{
					_fontStyle = value;
					NotifyPropertyChanged("FontStyle");
				}
			}
		}

		/// <summary>
		/// フォントの太さを取得または設定します。
		/// </summary>
		public FontWeight FontWeight
		{
			get { return _fontWeight ?? FontWeights.Normal; }
			set
			{
				if (_fontWeight != value)
				{
					_fontWeight = value;
					NotifyPropertyChanged("FontWeight");
				}
			}
		}

		/// <summary>
		/// 前景ブラシを取得または設定します。
		/// </summary>
		public Brush Foreground
		{
			// No default applies here: null means unset, and the setter compares brush references,
			// so an equal but different brush instance still notifies.
			get { return _foreground; }
			set
			{
				if (_foreground != value)
				{
					_foreground = value;
					NotifyPropertyChanged("Foreground");
				}
			}
		}

		/// <summary>
		/// The Has methods report whether a value was explicitly set, which the getters alone
		/// cannot show because they substitute defaults.
		/// </summary>
		internal bool HasForeground()
		{
			return _foreground != null;
		}

		internal bool HasFontSize()
		{
			return _fontSize != null;
		}

		/// <summary>
		/// The Reset methods go back to "unset" and still call NotifyPropertyChanged, so shown elements can be
		/// updated.
		/// </summary>
		void ResetFontSize()
		{
			_fontSize = null;
			NotifyPropertyChanged("FontSize");
		}

		internal bool HasFontStyle()
		{
			return _fontStyle != null;
		}

		internal bool HasFontWeight()
		{
			return _fontWeight != null;
		}

		internal bool HasTextTrimming()
		{
			return _textTrimming != null;
		}

		void ResetTextTrimming()
		{
			_textTrimming = null;
			NotifyPropertyChanged("TextTrimming");
		}

		internal bool HasTextWrapping()
		{
			return _textWrapping != null;
		}

		void ResetTextWrapping()
		{
			_textWrapping = null;
			NotifyPropertyChanged("TextWrapping");
		}

		#endregion プロパティ

		#region 依存プロパティ

		/// <summary>
		/// <see cref="FontFamily"/> プロパティの依存プロパティを表します。
		/// </summary>
		public static readonly DependencyProperty FontFamilyProperty =
			TextElement.FontFamilyProperty.AddOwner(typeof(ListTextColumn), new FrameworkPropertyMetadata(SystemFonts.MessageFontFamily, FrameworkPropertyMetadataOptions.Inherits, new PropertyChangedCallback(OnFontFamilyChanged)));

		/// <summary>
		/// Relays a dependency-property change into the same notification path the plain properties
		/// use, so ApplyValueToElement handles FontFamily like the rest.
		/// </summary>
		static void OnFontFamilyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			((ListTextColumn)d).NotifyPropertyChanged("FontFamily");
		}

		#endregion 依存プロパティ

		#region メソッド

		/// <summary>
		/// 要素を生成します。
		/// </summary>
		/// <param name="subItem">対応行の <see cref="T:SubItem"/> クラス インスタンス。</param>
		/// <returns>生成した要素。</returns>
		protected override FrameworkElement GenerateElement(SubItem subItem)
		{
			// Builds one TextBlock per row, copying only explicitly set column settings and then
			// binding its text to the row data.
			var textBlock = new TextBlock
			{
				VerticalAlignment = System.Windows.VerticalAlignment.Center,
			};

			if (_textTrimming != null) textBlock.TextTrimming = TextTrimming;
			if (_textWrapping != null) textBlock.TextWrapping = TextWrapping;

			// ReadLocalValue tells a locally set family from an inherited or default one, so only
			// a family set on this column is copied to the TextBlock.
			if (ReadLocalValue(FontFamilyProperty) != DependencyProperty.UnsetValue)
				textBlock.FontFamily = FontFamily;

			if (_fontSize != null)
				textBlock.FontSize = _fontSize.Value;

			if (_fontStyle != null)
				textBlock.FontStyle = _fontStyle.Value;

			if (_fontWeight != null)
				textBlock.FontWeight = _fontWeight.Value;

			if (_foreground != null)
				textBlock.Foreground = _foreground;

			// OneWay binding makes the column display only, so edits in the element never write
			// back through _memberPath.
			var binding = new Binding(_memberPath)
			{
				Mode = BindingMode.OneWay
			};
			// The binding path is resolved against the element's data context, so the row item
			// must be reachable that way for text to appear.
			textBlock.SetBinding(TextBlock.TextProperty, binding);
			return textBlock;
		}

		internal override void ApplyValueToElement(FrameworkElement element, string propertyName)
		{
			// Only a TextBlock is accepted, matching what GenerateElement creates; any other
			// element throws ArgumentException.
			var textBlock = element as TextBlock;
			if (textBlock == null) throw new ArgumentException(SR.GetString("ArgumentException.ValueShouldBe", typeof(TextBlock)), "element");

			// A known property name updates just that property and returns; any other name, null
			// included, falls through to reapplying every setting.
			if (propertyName == "FontFamily")
			{
				textBlock.FontFamily = FontFamily;
				return;
			}

			if (propertyName == "FontSize")
			{
				// FontSize goes through ApplyFontSize so that an unset size clears the local value
				// instead of assigning NaN.
				ApplyFontSize(textBlock, TextBlock.FontSizeProperty);
				return;
			}

			if (propertyName == "FontStyle")
			{
				textBlock.FontStyle = FontStyle;
				return;
			}

			if (propertyName == "FontWeight")
			{
				textBlock.FontWeight = FontWeight;
				return;
			}

			if (propertyName == "Foreground")
			{
				textBlock.Foreground = Foreground;
				return;
			}

			if (propertyName == "TextTrimming")
			{
				textBlock.TextTrimming = TextTrimming;
				return;
			}

			if (propertyName == "TextWrapping")
			{
				textBlock.TextWrapping = TextWrapping;
				return;
			}

			// In this full refresh, unset style, weight, trimming and wrapping are written as
			// their defaults (Normal, NoWrap and so on), unlike GenerateElement; only FontFamily
			// and Foreground are skipped, and only when null.
			if (FontFamily != null)
				textBlock.FontFamily = FontFamily;
			ApplyFontSize(textBlock, TextBlock.FontSizeProperty);
			textBlock.FontStyle = FontStyle;
			textBlock.FontWeight = FontWeight;
			if (Foreground != null) textBlock.Foreground = Foreground;
			textBlock.TextTrimming = TextTrimming;
			textBlock.TextWrapping = TextWrapping;
		}

		/// <summary>
		/// For example, after ResetFontSize FontSize reads NaN and the local value is cleared so
		/// inheritance applies again, while 12 is set as 12.
		/// </summary>
		void ApplyFontSize(DependencyObject target, DependencyProperty property)
		{
			var fontSize = FontSize;
			if (double.IsNaN(fontSize))
			{
				target.ClearValue(property);
				return;
			}

			target.SetValue(property, fontSize);
		}

		/// <summary>
		/// Writes the base attributes first, then this column's non-default settings, then the base
		/// child elements; attributes must come before any child element.
		/// </summary>
		internal override void WriteContent(XmlWriter writer)
		{
			writer.WriteStartElement("ListTextColumn");
			WriteColumnAttributes(writer);

			// Only a locally set family is saved, mirroring GenerateElement, so an inherited
			// family is not written.
			var attribute = ReadLocalValue(FontFamilyProperty);
			if (attribute != DependencyProperty.UnsetValue)
			{
				writer.WriteAttributeString("FontFamily", new FontFamilyConverter().ConvertToString((FontFamily)attribute));
			}

			if (!double.IsNaN(FontSize))
			{
				// Invariant culture keeps the decimal point fixed, for example 10.5 is written
				// "10.5" under any current culture.
				writer.WriteAttributeString("FontSize", FontSize.ToString(System.Globalization.CultureInfo.InvariantCulture));
			}

			if (FontStyle != FontStyles.Normal)
			{
				writer.WriteAttributeString("FontStyle", new FontStyleConverter().ConvertToString(FontStyle));
			}

			if (FontWeight != FontWeights.Normal)
			{
				writer.WriteAttributeString("FontWeight", new FontWeightConverter().ConvertToString(FontWeight));
			}

			if (TextTrimming != TextTrimming.None)
			{
				// Enums are stored as integers, for example CharacterEllipsis is written "1" and
				// TextWrapping.Wrap "2".
				writer.WriteAttributeString("TextTrimming", ((int)TextTrimming).ToString(System.Globalization.CultureInfo.InvariantCulture));
			}

			if (TextWrapping != TextWrapping.NoWrap)
			{
				writer.WriteAttributeString("TextWrapping", ((int)TextWrapping).ToString(System.Globalization.CultureInfo.InvariantCulture));
			}

			WriteColumnElements(writer);
			writer.WriteEndElement();
		}

		internal override void ReadContent(XmlReader reader)
		{
			// IsEmptyElement is read while the reader is still on the element, because it reports
			// false once the reader has moved onto an attribute.
			bool isEmpty = reader.IsEmptyElement;

			if (reader.MoveToFirstAttribute())
			{
				do
				{
					switch (reader.Name)
					{
						// FontFamily goes through its dependency property, so reading it also
						// raises the FontFamily notification.
						case "FontFamily": FontFamily = (FontFamily)new FontFamilyConverter().ConvertFromString(reader.Value); break;
						// The values go through the public setters, so an undefined enum integer
						// throws InvalidEnumArgumentException and each value set calls NotifyPropertyChanged.
						case "FontSize": FontSize = double.Parse(reader.Value, CultureInfo.InvariantCulture); break;
						case "FontStyle": FontStyle = (FontStyle)new FontStyleConverter().ConvertFromString(reader.Value); break;
						case "FontWeight": FontWeight = (FontWeight)new FontWeightConverter().ConvertFromString(reader.Value); break;
						// The integer written by WriteContent is cast back to the enum, for
						// example "1" becomes CharacterEllipsis, and the setter then validates it.
						case "TextTrimming": TextTrimming = (TextTrimming)int.Parse(reader.Value); break;
						case "TextWrapping": TextWrapping = (TextWrapping)int.Parse(reader.Value); break;
						// Attributes that are not handled here are passed on to ReadColumnAttribute, so the base
						// settings can be read in any attribute order.
						default: ReadColumnAttribute(reader); break;
					}
				} while (reader.MoveToNextAttribute());
			}

			// An empty element has no content or end tag, so reading on would consume the
			// following sibling's nodes.
			if (!isEmpty)
			{
				// This returns at the first EndElement, so ReadColumnElement must read each child element
				// through to its own end. Otherwise a nested end tag would end the loop early.
				while (reader.Read())
				{
					switch (reader.NodeType)
					{
						case XmlNodeType.EndElement: return;
						case XmlNodeType.Element: ReadColumnElement(reader); break;
					}
				}
			}
		}

		#endregion メソッド
	}

	/// <summary>
	/// チェック ボックス列を表します。
	/// </summary>
	[StyleTypedProperty(
		Property = "HeaderStyle",
		StyleTargetType = typeof(ListHeader))]
	[StyleTypedProperty(
		Property = "SubItemStyle",
		StyleTargetType = typeof(SubItem))]
	[StyleTypedProperty(
		Property = "ElementStyle",
		StyleTargetType = typeof(CheckBox))]
	public sealed class ListCheckBoxColumn : ListColumn
	{
		/// <summary>
		/// 要素を生成します。
		/// </summary>
		/// <param name="subItem">対応行の <see cref="T:SubItem"/> クラス インスタンス。</param>
		/// <returns>生成した要素。</returns>
		protected override FrameworkElement GenerateElement(SubItem subItem)
		{
			// With hit testing and tab stop off, the check box can be neither clicked nor focused,
			// which matches its one-way binding: it only displays the value.
			var checkBox = new CheckBox
			{
				IsTabStop = false,
				IsHitTestVisible = false,
				HorizontalAlignment = System.Windows.HorizontalAlignment.Center,
				VerticalAlignment = System.Windows.VerticalAlignment.Center,
			};

			// The bound value passes through CheckedStateConverter before it is assigned to
			// IsChecked.
			var binding = new Binding(_memberPath)
			{
				Mode = BindingMode.OneWay,
				Converter = new global::CheckedStateConverter()
			};
			checkBox.SetBinding(ToggleButton.IsCheckedProperty, binding);

			return checkBox;
		}

		internal override void ApplyValueToElement(FrameworkElement element, string propertyName)
		{
			var checkBox = element as CheckBox;
			// Only the element type is checked; this column has no settings of its own to push
			// onto the check box.
			if (checkBox == null) throw new ArgumentException(SR.GetString("ArgumentException.ValueShouldBe", typeof(CheckBox)), "element");
		}

		internal override void WriteContent(XmlWriter writer)
		{
			// Nothing beyond the base attributes and child elements is written, since this column
			// has no settings of its own.
			writer.WriteStartElement("ListCheckBoxColumn");
			WriteColumnAttributes(writer);
			WriteColumnElements(writer);
			writer.WriteEndElement();
		}

		internal override void ReadContent(XmlReader reader)
		{
			// The reading pattern is the same as the text column's, except that every attribute
			// goes to ReadColumnAttribute.
			bool isEmpty = reader.IsEmptyElement;

			if (reader.MoveToFirstAttribute())
			{
				do
				{
					ReadColumnAttribute(reader);
				} while (reader.MoveToNextAttribute());
			}

			if (!isEmpty)
			{
				while (reader.Read())
				{
					switch (reader.NodeType)
					{
						case XmlNodeType.EndElement: return;
						case XmlNodeType.Element: ReadColumnElement(reader); break;
					}
				}
			}
		}
	}

	/// <summary>
	/// 画像列表を表します。
	/// </summary>
	[StyleTypedProperty(
		Property = "HeaderStyle",
		StyleTargetType = typeof(ListHeader))]
	[StyleTypedProperty(
		Property = "SubItemStyle",
		StyleTargetType = typeof(SubItem))]
	[StyleTypedProperty(
		Property = "ElementStyle",
		StyleTargetType = typeof(Image))]
	public sealed class ListImageColumn : ListColumn
	{
		#region フィールド

		/// <summary>
		/// Null means unset, but unlike the text column the value is always applied, so unset acts
		/// as Stretch.None.
		/// </summary>
		Stretch? _stretch;

		#endregion フィールド

		#region プロパティ

		/// <summary>
		/// <see cref="T:Image"/> コントロールに対応した <see cref="P:System.Windows.Media.Stretch"/> 列挙型の値を取得または設定します。
		/// </summary>
		public Stretch Stretch
		{
			// An unset value reads as Stretch.None, the enum's zero value, and GenerateElement
			// assigns it to the Image, so an unset column gets None rather than the Image's own
			// default of Uniform.
			get { return _stretch.GetValueOrDefault(); }
			set
			{
				const string parameterName = "value";
				if (!ControlBase.IsDefinedEnumValue(typeof(Stretch), value)) throw new InvalidEnumArgumentException(parameterName, (int)value, typeof(Stretch));
				if (_stretch != value)
				{
					_stretch = value;
					NotifyPropertyChanged("Stretch");
				}
			}
		}

		/// <summary>
		/// ソートをサポートするかどうかを取得します。
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool CanUserSort { get { return false; } }

		/// <summary>
		/// 列に使われるソート方向を取得します。
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public ListSortDirection? SortDirection { get { return null; } }

		/// <summary>
		/// Sorting is switched off for image columns; CanUserSort and SortDirection report the same
		/// fixed state.
		/// </summary>
		internal override bool IsSortingSupported { get { return false; } }

		internal bool HasStretch()
		{
			return _stretch != null;
		}

		void ResetStretch()
		{
			_stretch = null;
			NotifyPropertyChanged("Stretch");
		}

		#endregion プロパティ

		#region メソッド

		/// <summary>
		/// 要素を生成します。
		/// </summary>
		/// <param name="subItem">対応行の <see cref="T:SubItem"/> クラス インスタンス。</param>
		/// <returns>生成した要素。</returns>
		protected override FrameworkElement GenerateElement(SubItem subItem)
		{
			var image = new Image
			{
				HorizontalAlignment = System.Windows.HorizontalAlignment.Center,
				VerticalAlignment = System.Windows.VerticalAlignment.Center,
			};

			// Stretch is assigned unconditionally, unlike the text column's settings, which are
			// assigned only when they have been set.
			image.Stretch = Stretch;

			// The bound value passes through ImageSourceConverter before it becomes the Image
			// source.
			var binding = new Binding(_memberPath)
			{
				Mode = BindingMode.OneWay,
				Converter = new global::ImageSourceConverter()
			};
			image.SetBinding(Image.SourceProperty, binding);
			return image;
		}

		internal override void ApplyValueToElement(FrameworkElement element, string propertyName)
		{
			// Only an Image is accepted, matching GenerateElement; any other element throws
			// ArgumentException.
			var image = element as Image;
			if (image == null) throw new ArgumentException(SR.GetString("ArgumentException.ValueShouldBe", typeof(Image)), "element");

			if (propertyName == "Stretch")
			{
				image.Stretch = Stretch;
				return;
			}

			image.Stretch = Stretch;
		}

		internal override void WriteContent(XmlWriter writer)
		{
			writer.WriteStartElement("ListImageColumn");
			WriteColumnAttributes(writer);
			// Stretch is always written, even when unset, so a saved and reloaded column has it
			// explicitly set and HasStretch returns true.
			writer.WriteAttributeString("Stretch", ((int)Stretch).ToString(System.Globalization.CultureInfo.InvariantCulture));
			WriteColumnElements(writer);
			writer.WriteEndElement();
		}

		internal override void ReadContent(XmlReader reader)
		{
			bool isEmpty = reader.IsEmptyElement;

			if (reader.MoveToFirstAttribute())
			{
				do
				{
					var name = reader.Name;
					switch (name)
					{
						// The integer is cast back and validated by the setter; for example "2"
						// becomes Uniform.
						case "Stretch": Stretch = (Stretch)int.Parse(reader.Value); break;
						default: ReadColumnAttribute(reader); break;
					}
				} while (reader.MoveToNextAttribute());
			}

			if (!isEmpty)
			{
				while (reader.Read())
				{
					switch (reader.NodeType)
					{
						case XmlNodeType.EndElement: return;
						case XmlNodeType.Element: ReadColumnElement(reader); break;
					}
				}
			}
		}

		#endregion メソッド
	}

	/// <summary>
	/// テンプレート列を表します。
	/// </summary>
	public sealed class ListTemplateColumn : ListColumn
	{
		#region フィールド

		/// <summary>
		/// The template is a plain field, not a dependency property, and it sends no change
		/// notification.
		/// </summary>
		DataTemplate _subItemTemplate;

		#endregion フィールド

		#region プロパティ

		/// <summary>
		/// <see cref="T:SubItem"/> コントロールを表すデータ テンプレートを取得または設定します。
		/// </summary>
		[DefaultValue(null)]
		public DataTemplate SubItemTemplate
		{
			get { return _subItemTemplate; }
			set
			{
				// Even a new template does not raise a notification, so elements that already
				// exist keep the content of the template they were built from.
				if (ReferenceEquals(_subItemTemplate, value)) return;
				_subItemTemplate = value;
			}
		}

		/// <summary>
		/// 要素が表示する値へのパスを取得します。
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string MemberPath { get { return String.Empty; } }

		/// <summary>
		/// セルに使われるスタイルを取得します。
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Style ElementStyle { get { return null; } }

		#endregion プロパティ

		#region メソッド

		/// <summary>
		/// 要素を生成します。
		/// </summary>
		/// <param name="subItem">対応行の <see cref="T:SubItem"/> クラス インスタンス。</param>
		/// <returns>生成した要素。</returns>
		protected override FrameworkElement GenerateElement(SubItem subItem)
		{
			// LoadContent builds a new element tree on each call, one per row; if the template's
			// root is not a FrameworkElement, the as cast yields null.
			if (SubItemTemplate != null) return SubItemTemplate.LoadContent() as FrameworkElement;
			// In the designer a missing template yields no element instead of throwing, so the
			// designer surface can still load.
			if (DesignerProperties.GetIsInDesignMode(this)) return null;
			// At run time a missing template is an error: GenerateElement throws as soon as a row
			// asks for its element.
			throw new TypeInitializationException(SR.GetString("ListTemplateColumn.Exception.SubItemTemplate", typeof(ListTemplateColumn)), null);
		}

		/// <summary>
		/// Reports whether a template was assigned; SubItemTemplate alone can also be read
		/// directly, since it has no substituted default.
		/// </summary>
		internal bool HasSubItemTemplate()
		{
			return _subItemTemplate != null;
		}

		/// <summary>
		/// Only the base attributes and child elements are written; SubItemTemplate is not part of
		/// this XML.
		/// </summary>
		internal override void WriteContent(XmlWriter writer)
		{
			writer.WriteStartElement("ListTemplateColumn");
			WriteColumnAttributes(writer);
			WriteColumnElements(writer);
			writer.WriteEndElement();
		}

		internal override void ReadContent(XmlReader reader)
		{
			bool isEmpty = reader.IsEmptyElement;

			if (reader.MoveToFirstAttribute())
			{
				do
				{
					ReadColumnAttribute(reader);
				} while (reader.MoveToNextAttribute());
			}

			if (!isEmpty)
			{
				while (reader.Read())
				{
					switch (reader.NodeType)
					{
						case XmlNodeType.EndElement: return;
						case XmlNodeType.Element: ReadColumnElement(reader); break;
					}
				}
			}
		}

		#endregion メソッド
	}

	/// <summary>
	/// サブ項目列を表します。
	/// </summary>
	public sealed class ListSubItemColumn : ListColumn
	{
		/// <summary>
		/// 要素が表示する値へのパスを取得します。
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string MemberPath { get { return String.Empty; } }

		/// <summary>
		/// セルに使われるスタイルを取得します。
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Style ElementStyle { get { return null; } }

		/// <summary>
		/// 要素を生成します。
		/// </summary>
		/// <param name="subItem">対応行の <see cref="T:SubItem"/> クラス インスタンス。</param>
		/// <returns>生成した要素。</returns>
		protected override FrameworkElement GenerateElement(SubItem subItem)
		{
			// This column creates no element of its own, so no content is produced for a row's
			// SubItem.
			return null;
		}

		internal override void WriteContent(XmlWriter writer)
		{
			// As with the other columns, the element name written here identifies the column type,
			// and only the base data follows it.
			writer.WriteStartElement("ListSubItemColumn");
			WriteColumnAttributes(writer);
			WriteColumnElements(writer);
			writer.WriteEndElement();
		}

		internal override void ReadContent(XmlReader reader)
		{
			// The flag is taken before moving onto the attributes, for the same reason as in the
			// other columns.
			bool isEmpty = reader.IsEmptyElement;

			if (reader.MoveToFirstAttribute())
			{
				do
				{
					ReadColumnAttribute(reader);
				} while (reader.MoveToNextAttribute());
			}

			if (!isEmpty)
			{
				while (reader.Read())
				{
					switch (reader.NodeType)
					{
						case XmlNodeType.EndElement: return;
						case XmlNodeType.Element: ReadColumnElement(reader); break;
					}
				}
			}
		}
	}
}
