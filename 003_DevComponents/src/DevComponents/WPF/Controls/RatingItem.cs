/*
 * A rating element whose look comes from its Data: assigning Data can swap the control's Style for
 * the resource found under the data's StyleKey. AverageRatingFraction and State are read-only
 * dependency properties that only code in the same assembly can change, through their internal
 * setters. Value is a plain public integer property, and the two component resource keys name a
 * path-based style and an image-based style that a theme can supply.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace DevComponents.WPF.Controls
{
	[DesignTimeVisible(false)]
	public class RatingItem : Control
	{
		static RatingItem()
		{
			// Overriding the default style key makes WPF use the theme style registered for
			// RatingItem rather than the one for Control.
			DefaultStyleKeyProperty.OverrideMetadata(typeof(RatingItem), new FrameworkPropertyMetadata(typeof(RatingItem)));
		}

		public static readonly ComponentResourceKey PathBasedStyleKey = new ComponentResourceKey(typeof(RatingItem), "PathBasedStyleKey");

		public static readonly ComponentResourceKey ImageBasedStyleKey = new ComponentResourceKey(typeof(RatingItem), "ImageBasedStyleKey");

		/// <summary>
		/// The key is private, so outside code can read AverageRatingFraction but only the internal
		/// setter writes it. The default value is 1.0.
		/// </summary>
		private static readonly DependencyPropertyKey _AverageRatingFractionPropertyKey = DependencyProperty.RegisterReadOnly("AverageRatingFraction", typeof(double), typeof(RatingItem), new UIPropertyMetadata((Double)1.0));
		
		public static readonly DependencyProperty AverageRatingFractionProperty = _AverageRatingFractionPropertyKey.DependencyProperty;

		/// <summary>
		/// The changed callback passes both the old and the new value to OnDataChanged.
		/// </summary>
		public static readonly DependencyProperty DataProperty = DependencyProperty.Register("Data", typeof(RatingItemData), typeof(RatingItem), new UIPropertyMetadata(null, (a, b) => ((RatingItem)a).OnDataChanged((RatingItemData)b.OldValue, (RatingItemData)b.NewValue)));

		private static readonly DependencyPropertyKey _StatePropertyKey = DependencyProperty.RegisterReadOnly("State", typeof(RatingItemState), typeof(RatingItem), new UIPropertyMetadata(RatingItemState.Unrated));
		
		public static readonly DependencyProperty StateProperty = _StatePropertyKey.DependencyProperty;

		public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(int), typeof(RatingItem), new UIPropertyMetadata((Int32)0));
		
		public double AverageRatingFraction
		{
			get { return ((double)GetValue(AverageRatingFractionProperty)); }
			internal set { SetValue(_AverageRatingFractionPropertyKey, value); }
		}

		public RatingItemData Data { 
			get { return ((RatingItemData)GetValue(DataProperty)); }
			set
			{
				// SetCurrentValue keeps any binding on Data in place, where SetValue would replace
				// it.
				SetCurrentValue(DataProperty, value);
			}
		}

		public RatingItemState State
		{
			get { return ((RatingItemState)GetValue(StateProperty)); }
			internal set { SetValue(_StatePropertyKey, value); }
		}
		
		public int Value {
			get { return ((int)GetValue(ValueProperty)); }
			set
			{
				SetCurrentValue(ValueProperty, value);
			}
		}

		/// <summary>
		/// Only the new value is used. If b is null nothing is done, so Data may be
		/// cleared to null. The style is looked up only when StyleKeySet is false and a key is
		/// present. If the lookup fails, Style becomes null.
		/// </summary>
		private void OnDataChanged(RatingItemData a, RatingItemData b)
		{
			if (b != null && !b.StyleKeySet && b.StyleKey != null)
			{
				Style = TryFindResource(b.StyleKey) as Style;
			}
		}

		/// <summary>
		/// A new item starts as Unrated, which is the State property's default.
		/// </summary>
		public enum RatingItemState
		{
			Unrated,
			PreviewUnrated,
			Rated,
			PreviewRated,
			AverageRated
		}
	}
}
