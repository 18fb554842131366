/*
 * A WPF user control that shows a checked file's name, a Hebrew label with its signature count,
 * and a grid bound to the signature list.
 */
using System.Collections.Generic;
using System.Windows.Controls;
using Common.Models;

namespace NotaryArchiveUI.View.NotaryServices.VerifyPDF
{
    /// <summary>
    /// Shows the signatures found in the checked file.
    /// </summary>
    public partial class UCVerifyPDFSummary : UserControl
    {
        public UCVerifyPDFSummary()
        {
            InitializeComponent();
        }

        public void LoadSignaturesDetails(List<SigDetails> signatures, string fileName)
        {
            txtFileName.Text = fileName;
            // A null list shows a count of 0 instead of throwing; the grid then gets null and
            // shows no rows.
            txtSignaturesCount.Text = "מספר חתימות במסמך: " + (signatures?.Count ?? 0);
            dgSignatures.ItemsSource = signatures;
        }
    }
}
