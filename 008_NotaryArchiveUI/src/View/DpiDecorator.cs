/*
 * Scales its content by the inverse of the display's device transform, so children keep the same
 * size in device pixels whatever the system DPI.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace NotaryArchiveUI.View
{
    public class DpiDecorator : Decorator
    {
        public DpiDecorator()
        {
            // A presentation source exists only once the element is in a visual tree, which is why
            // this waits for Loaded.
            this.Loaded += (s, e) =>
            {
                Matrix m = PresentationSource.
                    FromVisual(this).CompositionTarget.TransformToDevice;
                // For example, with M11 = 1.5 the scale is 1/1.5 ≈ 0.667.
                ScaleTransform dpiTransform = new ScaleTransform(
                    1 / m.M11, 1 / m.M22);
                if (dpiTransform.CanFreeze)
                    dpiTransform.Freeze();
                this.LayoutTransform = dpiTransform;
            };
        }
    }
}
