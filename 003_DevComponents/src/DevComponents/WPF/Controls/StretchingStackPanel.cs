/*
 * A panel that stacks its children in a row or a column and shares the leftover space among
 * children that ask for unbounded room. Measuring first offers every child MaxValue on both axes;
 * a child whose desired size comes back as something other than MaxValue counts as fixed, and the
 * others count as stretching. When the fixed children already exceed the available length, or no
 * child stretches, their totals are returned. Otherwise the remaining length is split evenly among
 * the stretching children, which are measured again with that share. Arranging then places every
 * child end to end at its desired size, centred across the stack.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace DevComponents.WPF.Controls
{
	[System.ComponentModel.DesignTimeVisibleAttribute(false)]
	public class StretchingStackPanel : Panel
   {
      public static readonly DependencyProperty OrientationProperty = 
         DependencyProperty.Register( 
            "Orientation", 
            typeof( Orientation ), 
            typeof( StretchingStackPanel ), 
            new FrameworkPropertyMetadata( 
               Orientation.Horizontal, 
               FrameworkPropertyMetadataOptions.AffectsMeasure ) );

      public Orientation Orientation
      {
         get { return (Orientation)GetValue( OrientationProperty );  }
         set { this.SetCurrentValue( OrientationProperty, value ); }
      }

      protected override Size MeasureOverride( Size availableSize )
      {
         if ( this.Orientation == Orientation.Horizontal )
         {
            return MeasureHorizontal( availableSize );
         }
         else
         {
            return MeasureVertical( availableSize );
         }
      }

      private Size MeasureHorizontal( Size availableSize )
      {
         var stretchingCount = 0;
         var totalDesiredWidth = 0.0;
         var maxDesiredHeight = 0.0;
         
         var size = new Size( double.MaxValue, double.MaxValue );
         foreach ( UIElement child in this.Children )
         {
            child.Measure( size );

            if ( child.DesiredSize.Width != double.MaxValue &&
                child.DesiredSize.Height != double.MaxValue )
            {
               totalDesiredWidth += child.DesiredSize.Width;
               maxDesiredHeight = Math.Max( maxDesiredHeight, child.DesiredSize.Height );

               // Despite its name, this counts the fixed children; nonStretchingCount below holds
               // the total child count.
               ++stretchingCount;
            }
         }
         double nonStretchingCount = this.Children.Count;

         // The totals are returned early when the fixed children alone exceed the width, or when
         // every child is fixed with finite totals; in those cases no share is computed.
         if ( totalDesiredWidth > availableSize.Width ||
            ( stretchingCount == nonStretchingCount && 
            !double.IsPositiveInfinity( totalDesiredWidth ) && 
            !double.IsPositiveInfinity( maxDesiredHeight ) ) )
         {
            return new Size( totalDesiredWidth, maxDesiredHeight );
         }
         else
         {
            // An infinite available height becomes MaxValue, so the size offered to stretching
            // children has no infinity in it.
            var availableHeight = double.IsPositiveInfinity( availableSize.Height ) ?
               double.MaxValue : availableSize.Height;
            // Each stretching child gets an equal share of what the fixed children leave. Width
            // 300, fixed widths 50 and 70, and one stretching child give 180.
            double setWidth = ( availableSize.Width - totalDesiredWidth ) / ( nonStretchingCount - stretchingCount );
            if( double.IsPositiveInfinity( setWidth ))
            {
               // With unbounded width, the owning ItemsControl's MinWidth supplies the space. When
               // the panel is not an items host, its own MinWidth and MinHeight are used instead.
               var itemsCotrol = ItemsControl.GetItemsOwner( this ) ?? (FrameworkElement)this;
               // An infinite available width makes the share infinite, so the owner's MinWidth is
               // used as the total length instead.
               if ( itemsCotrol.MinWidth > 0 )
               {
                  setWidth = ( itemsCotrol.MinWidth - totalDesiredWidth ) / ( nonStretchingCount - stretchingCount );
               }
               else if ( double.IsInfinity( availableSize.Height ) )
               {
                  if ( itemsCotrol.MinHeight > 0 )
                  {
                     // With only a MinHeight to go on, stretching children are offered MaxValue
                     // width and the MinHeight as their height.
                     setWidth = double.MaxValue;
                     availableHeight = itemsCotrol.MinHeight;
                  }
                  else
                  {
                     // With no minimums at all, the fixed children's totals are used when they are
                     // finite; otherwise the base measure is used.
                     if ( !double.IsInfinity( totalDesiredWidth ) && !double.IsInfinity( maxDesiredHeight ) )
                     {
                        return new Size( totalDesiredWidth, maxDesiredHeight );
                     }
                     else
                     {
                        return base.MeasureOverride( availableSize );
                     }
                  }
                }
               else
               {
                  // The height is bounded but the width is not, so stretching children are offered
                  // MaxValue width.
                  setWidth = double.MaxValue;
               }
            }
            size = new Size( setWidth, availableHeight );

            totalDesiredWidth = 0.0;
            maxDesiredHeight = 0.0;
            foreach ( UIElement child in this.Children )
            {
               // The blank line does not end the if: only the Measure call is conditional, so
               // fixed children keep their first-pass size while every child is added to the sums.
               if ( child.DesiredSize.Width == double.MaxValue ||
                   child.DesiredSize.Height == double.MaxValue )

                  child.Measure( size );
               
               totalDesiredWidth += child.DesiredSize.Width;
               maxDesiredHeight = Math.Max( child.DesiredSize.Height, maxDesiredHeight );
            }

            return new Size( totalDesiredWidth, maxDesiredHeight );
         }
      }

      private Size MeasureVertical( Size availableSize )
      {
         // Mirrors MeasureHorizontal with the axes swapped. Here nonStretchingCount counts the
         // fixed children and stretchingCount holds the total.
         var nonStretchingCount = 0;
         var totalDesiredHeight = 0.0;
         var maxDesiredWidth = 0.0;

         var size = new Size( double.MaxValue, double.MaxValue );
         foreach ( UIElement child in this.Children )
         {
            child.Measure( size );

            if ( child.DesiredSize.Width != double.MaxValue &&
                child.DesiredSize.Height != double.MaxValue )
            {
               totalDesiredHeight += child.DesiredSize.Height;
               maxDesiredWidth = Math.Max( maxDesiredWidth, child.DesiredSize.Width );

               ++nonStretchingCount;
            }
         }
         double stretchingCount = this.Children.Count;

         if ( totalDesiredHeight > availableSize.Height ||
            ( nonStretchingCount == stretchingCount && 
            !double.IsPositiveInfinity( maxDesiredWidth ) && 
            !double.IsPositiveInfinity( totalDesiredHeight ) ) )
         {
            return new Size( maxDesiredWidth, totalDesiredHeight );
         }
         else
         {
            // Height 400, fixed heights 100 and 60, and two stretching children give each
            // stretching child 120.
            double setHeight = ( availableSize.Height - totalDesiredHeight ) / ( stretchingCount - nonStretchingCount );
            var availableWidth = double.IsInfinity( availableSize.Width ) ?
               double.MaxValue : availableSize.Width; 
            if ( double.IsPositiveInfinity( setHeight ) )
            {
               // Unbounded height falls back to the owner's MinHeight, then to its MinWidth as the
               // width. Without an ItemsControl owner, the panel's own values are used.
               var itemsCotrol = ItemsControl.GetItemsOwner( this ) ?? (FrameworkElement)this;
               if ( itemsCotrol.MinHeight > 0 )
               {
                  setHeight = ( itemsCotrol.MinHeight - totalDesiredHeight ) / ( stretchingCount - nonStretchingCount );
               }
               else if ( double.IsInfinity( availableSize.Width ) )
               {
                 // Unlike the horizontal case, having neither MinWidth nor MinHeight goes straight
                 // to the base measure, without returning the fixed totals.
                 if ( itemsCotrol.MinWidth > 0 )
                  {
                     availableWidth = itemsCotrol.MinWidth;
                     setHeight = double.MaxValue;
                  }
                  else
                  {
                     return base.MeasureOverride( availableSize );
                  }
               }
                else
                {
                   setHeight = double.MaxValue;
                }
            }
            size = new Size( availableWidth, setHeight );

            maxDesiredWidth = 0.0;
            totalDesiredHeight = 0.0;
            foreach ( UIElement child in this.Children )
            {
               // As in the horizontal pass, only Measure depends on this if; the sums run for
               // every child.
               if ( child.DesiredSize.Width == double.MaxValue ||
                   child.DesiredSize.Height == double.MaxValue )

                  child.Measure( size );
               
               totalDesiredHeight += child.DesiredSize.Height;
               maxDesiredWidth = Math.Max( child.DesiredSize.Width, maxDesiredWidth );
            }

            return new Size( maxDesiredWidth, totalDesiredHeight );
         }
      }

      protected override Size ArrangeOverride( Size finalSize )
      {
         double totalVariableSize = this.Children.Count;
         var resultWidth = 0.0;
         var resultHeight = 0.0;

         if ( this.Orientation == Orientation.Horizontal )
         {
            double x = 0;
            foreach ( UIElement child in this.Children )
            {
               // Centres the child across the row. Math.Max pins a child taller than finalSize to
               // the top instead of giving it a negative offset.
               var y = Math.Max(0, ( finalSize.Height - child.DesiredSize.Height ) / 2);
               child.Arrange( new Rect( x, y, child.DesiredSize.Width, child.DesiredSize.Height ) );
               x += child.DesiredSize.Width;
               resultHeight = Math.Max( resultHeight, child.DesiredSize.Height );
               resultWidth += child.DesiredSize.Width;
            }
         }
         else
         {
            double y = 0;
            foreach ( UIElement child in this.Children )
            {
               // Centres the child across the column; a child wider than finalSize is pinned to
               // the left edge.
               var x = Math.Max(0, (finalSize.Width - child.DesiredSize.Width) / 2);
               child.Arrange( new Rect( x, y, child.DesiredSize.Width, child.DesiredSize.Height ) );
               y += child.DesiredSize.Height;
               resultHeight += child.DesiredSize.Height;
               resultWidth = Math.Max( resultWidth, child.DesiredSize.Width);
            }
         }

         // The panel reports the extent of its stacked children, not finalSize.
         return new Size( resultWidth, resultHeight ); 

      }
   }
}
