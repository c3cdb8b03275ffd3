using System.Windows;
using System.Windows.Controls;

namespace DevComponents.WPF.Controls
{
    /// <summary>
    /// Drag-drop adorner that shows the dragged data through a data template.
    /// </summary>
    public class TemplatedDragDropAdorner : DragDropAdorner
    {
        private readonly ContentPresenter _Presenter;

        /// <summary>
        /// Creates the adorner over adornedElement showing data with template.
        /// </summary>
        public TemplatedDragDropAdorner(UIElement adornedElement, DataTemplate template, object data)
            : base(adornedElement)
        {
            _Presenter = new ContentPresenter();
            _Presenter.ContentTemplate = template;
            _Presenter.Content = data;
            _Presenter.IsHitTestVisible = false;
            AddVisualChild(_Presenter);
        }

        protected override UIElement VisualChild
        {
            get { return _Presenter; }
        }
    }
}
