/*
 * Puts four 10-pixel thumbs on the corners of an element placed on a Canvas. Dragging a corner
 * changes the element's width and height. For the left or top corners it also shifts the Canvas
 * position, so the opposite edge stays put. When a drag ends the callback gets the element as an
 * Image, or null if it is not one.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;

namespace NotaryArchiveUI.View.NotaryServices.PDF
{
    /// <summary>
    /// Four corner thumbs on a stamp or signature image; dragging one resizes the image, and the
    /// callback gets the image when the drag ends.
    /// </summary>
    public class ResizingAdorner : Adorner
    {
        private readonly Thumb _topLeft, _topRight, _bottomLeft, _bottomRight;
        private readonly VisualCollection _visualChildren;
        private readonly Action<Image> _resizeDone;

        public ResizingAdorner(UIElement adornedElement, Action<Image> resizeDone) : base(adornedElement)
        {
            _visualChildren = new VisualCollection(this);
            _resizeDone = resizeDone;

            // Deltas are signed per corner so that dragging outward grows the image: dragging the
            // top-left thumb 5 to the left gives dx -5, so widthChange is +5.
            _topLeft = buildCorner(Cursors.SizeNWSE, (e, dx, dy) => resize(e, -dx, -dy, true, true));
            _topRight = buildCorner(Cursors.SizeNESW, (e, dx, dy) => resize(e, dx, -dy, false, true));
            _bottomLeft = buildCorner(Cursors.SizeNESW, (e, dx, dy) => resize(e, -dx, dy, true, false));
            _bottomRight = buildCorner(Cursors.SizeNWSE, (e, dx, dy) => resize(e, dx, dy, false, false));
        }

        private Thumb buildCorner(Cursor cursor, Action<FrameworkElement, double, double> onDrag)
        {
            var thumb = new Thumb { Cursor = cursor, Width = 10, Height = 10, Opacity = 0.6, Background = Brushes.SteelBlue };
            thumb.DragDelta += (s, e) =>
            {
                if (AdornedElement is FrameworkElement element)
                    onDrag(element, e.HorizontalChange, e.VerticalChange);
            };
            // The callback runs once per drag when the mouse is released, not on every move.
            thumb.DragCompleted += (s, e) => _resizeDone?.Invoke(AdornedElement as Image);
            _visualChildren.Add(thumb);
            return thumb;
        }

        private static void resize(FrameworkElement element, double widthChange, double heightChange, bool moveLeft, bool moveTop)
        {
            // An element with no set Width or Height reads NaN, so the rendered size is used as
            // the starting size.
            var oldWidth = double.IsNaN(element.Width) ? element.ActualWidth : element.Width;
            var oldHeight = double.IsNaN(element.Height) ? element.ActualHeight : element.Height;
            // Size has a floor of 10. For example, width 12 dragged in by 5 becomes 10, so a
            // left-corner drag moves Left by only 2 and the right edge stays where it was.
            var newWidth = Math.Max(oldWidth + widthChange, 10);
            var newHeight = Math.Max(oldHeight + heightChange, 10);

            if (moveLeft)
                Canvas.SetLeft(element, Canvas.GetLeft(element) - (newWidth - oldWidth));
            if (moveTop)
                Canvas.SetTop(element, Canvas.GetTop(element) - (newHeight - oldHeight));

            element.Width = newWidth;
            element.Height = newHeight;
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            var width = AdornedElement.RenderSize.Width;
            var height = AdornedElement.RenderSize.Height;
            // Each 10-pixel thumb is offset by -5, which centres it on its corner of the element's
            // rendered size.
            _topLeft.Arrange(new Rect(-5, -5, 10, 10));
            _topRight.Arrange(new Rect(width - 5, -5, 10, 10));
            _bottomLeft.Arrange(new Rect(-5, height - 5, 10, 10));
            _bottomRight.Arrange(new Rect(width - 5, height - 5, 10, 10));
            return finalSize;
        }

        protected override int VisualChildrenCount => _visualChildren.Count;

        protected override Visual GetVisualChild(int index) => _visualChildren[index];
    }
}
