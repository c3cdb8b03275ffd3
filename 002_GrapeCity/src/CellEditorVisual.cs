/*
 * Renders a cell editor as two cached layers: a background and an overlay that sits on top of it.
 * Subclasses build each layer through CreateBackgroundDrawing and CreateOverlayDrawing. OnRender
 * builds a missing layer on first use and reuses it until a Reset method sets its cache to null.
 * The IsHovered, IsInEditMode and IsBackgroundSuppressed setters clear the affected caches and
 * request a repaint. The brush getters read the owning Field and its editor's UiScope, and fall
 * back to fixed values when those are absent. Measuring, positioning and attaching child visuals
 * are left to the abstract members.
 */
using GrapeCity.Wpf.SpreadSheet.CellType.Editors;
using System.Windows;
using System.Windows.Media;

internal abstract partial class CellEditorVisual : FrameworkElement
{
  /// <summary>
  /// Owning field that supplies the foreground and the editor whose UiScope holds the selection
  /// brush and opacity; the selection getters return fallbacks when it or its Editor is null.
  /// </summary>
  private Field owner;
  /// <summary>
  /// Cached background layer; null means OnRender rebuilds it on the next pass.
  /// </summary>
  private Drawing backgroundDrawing;
  /// <summary>
  /// Cached overlay layer, with the same null-means-rebuild rule as the background.
  /// </summary>
  private Drawing overlayDrawing;
  private bool isHovered;
  private bool isInEditMode;
  private bool isBackgroundSuppressed;

  internal CellEditorVisual(Field view)
  {
    this.owner = view;
  }

  protected Field OwnerField
  {
    get
    {
      return this.owner;
    }
  }

  public virtual bool IsHovered
  {
    get
    {
      return this.isHovered;
    }
    set
    {
      if (this.isHovered != value)
        this.isHovered = value;
      // Hover decides whether the overlay is drawn, so the cached overlay is dropped and a repaint
      // is requested.
      this.ResetOverlay();
      this.InvalidateVisual();
    }
  }

  public virtual bool IsInEditMode
  {
    get
    {
      return this.isInEditMode;
    }
    set
    {
      if (this.isInEditMode != value)
        this.isInEditMode = value;
      // Edit mode affects both layers, so both caches are dropped before the repaint.
      this.ResetBackground();
      this.ResetOverlay();
      this.InvalidateVisual();
    }
  }

  internal virtual bool IsBackgroundSuppressed
  {
    get
    {
      return this.isBackgroundSuppressed;
    }
    set
    {
      if (this.isBackgroundSuppressed != value)
        this.isBackgroundSuppressed = value;
      // Only the background depends on this flag, so only its cache is dropped.
      this.ResetBackground();
      this.InvalidateVisual();
    }
  }

  internal virtual Brush ForegroundBrush
  {
    get
    {
      if (this.OwnerField != null && this.OwnerField.Editor != null)
      {
        EditBase uiScope = this.OwnerField.Editor.UiScope;
        // A disabled editor scope overrides the field's own foreground with its DisabledForeground
        // brush.
        if (!uiScope.IsEnabled)
          return uiScope.DisabledForeground;
      }
      return this.OwnerField.Foreground;
    }
  }

  public virtual Brush SelectionBrush
  {
    get
    {
      if (this.OwnerField != null && this.OwnerField.Editor != null)
        return (Brush) this.OwnerField.Editor.UiScope.GetValue(GrapeCity.Wpf.SpreadSheet.CellType.Editors.EditBase.SelectionBrushProperty);
      return null;
    }
  }

  public double SelectionOpacity
  {
    get
    {
      if (this.OwnerField != null && this.OwnerField.Editor != null)
        return (double) this.OwnerField.Editor.UiScope.GetValue(GrapeCity.Wpf.SpreadSheet.CellType.Editors.EditBase.SelectionOpacityProperty);
      // Default opacity used when there is no owner field or editor to read it from.
      return 0.4;
    }
  }

  internal void ResetBackground()
  {
    this.backgroundDrawing = null;
  }

  internal void ResetOverlay()
  {
    this.overlayDrawing = null;
  }

  internal void Refresh()
  {
    // Drops both caches and invalidates, so the next OnRender calls both Create methods again.
    this.ResetBackground();
    this.ResetOverlay();
    this.InvalidateVisual();
  }

  internal abstract void SetPosition(Point point);

  protected override Size MeasureOverride(Size availableSize)
  {
    return this.MeasureContent(availableSize);
  }

  protected override void OnRender(DrawingContext drawingContext)
  {
    base.OnRender(drawingContext);
    if (!this.IsBackgroundSuppressed)
    {
      // Built once and reused; a null result leaves the cache null, so creation is retried on the
      // next render.
      if (this.backgroundDrawing == null)
        this.backgroundDrawing = this.CreateBackgroundDrawing();
      if (this.backgroundDrawing != null)
        drawingContext.DrawDrawing(this.backgroundDrawing);
    }
    // The overlay is drawn only when the editor is neither hovered nor in edit mode.
    if (this.IsHovered || this.IsInEditMode)
      return;
    if (this.overlayDrawing == null)
      this.overlayDrawing = this.CreateOverlayDrawing();
    if (this.overlayDrawing == null)
      return;
    drawingContext.DrawDrawing(this.overlayDrawing);
  }

  internal abstract Point GetPosition();

  internal abstract void AttachVisual(Visual visual);

  internal abstract void ArrangeContent(Point point, Size size);

  internal abstract void RebuildContent();

  internal abstract void DetachVisual(Visual visual);

  internal abstract Size MeasureContent(Size size);

  internal abstract Drawing CreateBackgroundDrawing();

  internal abstract Drawing CreateOverlayDrawing();
}
