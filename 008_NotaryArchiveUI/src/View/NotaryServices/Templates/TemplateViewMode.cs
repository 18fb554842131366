/*
 * Four modes in which the templates view can be shown, valued 0 to 3.
 */
namespace NotaryArchiveUI.View.NotaryServices.Templates
{
    public enum TemplateViewMode
    {
        TemplatesEditView,
        TemplateSelectionView,
        SelectionFromAddEvent,
        CustomerDocumentSignature
    }
}
