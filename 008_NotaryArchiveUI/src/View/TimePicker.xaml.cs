/*
 * A numeric up/down control whose value starts at 14 and is held within 1..90. The buttons change
 * NumValue, and its setter writes the text box. TextChanged then parses and clamps the text, so
 * clicked and typed values pass through the same validation.
 */
using System.Windows;
using System.Windows.Controls;

namespace NotaryArchiveUI.View
{
    public partial class TimePicker : UserControl
    {
        private int _numValue = 14;
        public int NumValue
        {
            get { return _numValue; }
            // Values are not clamped here. Setting Text fires txtNum_TextChanged, which does the
            // clamping: Up at 90 sets 91, and the handler resets it to 90.
            set { _numValue = value; txtNum.Text = value.ToString(); }
        }

        public TimePicker()
        {
            InitializeComponent();
            txtNum.Text = _numValue.ToString();
        }

        private void cmdUp_Click(object sender, RoutedEventArgs e)
        {
            NumValue++;
        }

        private void cmdDown_Click(object sender, RoutedEventArgs e)
        {
            NumValue--;
        }

        private void txtNum_TextChanged(object sender, TextChangedEventArgs e)
        {
            // TextChanged can fire during InitializeComponent, before the txtNum field is
            // assigned.
            if (this.txtNum == null)
                return;

            // TryParse writes 0 on failure, so empty or non-numeric text ends up as 1.
            if (!int.TryParse(txtNum.Text, out _numValue))
            {
                _numValue = 1;
                txtNum.Text = "1";
            }
            if (_numValue > 90)
            {
                _numValue = 90;
                txtNum.Text = "90";
            }
            if (_numValue < 1)
            {
                _numValue = 1;
                txtNum.Text = "1";
            }
        }
    }
}
