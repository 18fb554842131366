using System.Windows.Controls;

namespace NotaryArchiveUI.View
{
    /// <summary>
    /// A main-menu button; MainWindow switches its style between normal, clicked and disabled.
    /// </summary>
    public class ButtonWithModes : Button
    {
    }
}
