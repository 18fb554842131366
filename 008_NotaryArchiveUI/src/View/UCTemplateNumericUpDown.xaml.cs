/*
 * A numeric up-down box keeps its value between 5 and 12; the buttons step the value by one, and
 * typed text is parsed and clamped through NumValue.
 */
using System.Windows;
using System.Windows.Controls;

namespace NotaryArchiveUI.View
{
    /// <summary>
    /// Interaction logic for UCTemplateNumericUpDown.xaml
    /// </summary>
    public partial class UCTemplateNumericUpDown : UserControl
    {
        private int _numValue;
        public int NumValue
        {
            get { return _numValue; }
            set
            {
                // Zero or below resets to 7, values 1 to 4 become 5 and anything over 12 becomes
                // 12, so Down at 5 gives 4 and stays at 5, and Up at 12 stays at 12.
                if (value <= 0)
                    _numValue = 7;
                else if (value < 5)
                    _numValue = 5;
                else if (value > 12)
                    _numValue = 12;
                else
                    _numValue = value;

                txtNum.Text = _numValue.ToString();
            }
        }

        public UCTemplateNumericUpDown()
        {
            InitializeComponent();
            txtNum.Text = _numValue.ToString();
        }

        private void cmdUp_Click(object sender, RoutedEventArgs e)
        {
            NumValue += 1;
        }

        private void cmdDown_Click(object sender, RoutedEventArgs e)
        {
            NumValue -= 1;
        }

        private void txtNum_TextChanged(object sender, TextChangedEventArgs e)
        {
            bool isValid = int.TryParse(txtNum.Text, out int num);
            // Empty or non-numeric text puts back the last stored value.
            if ((string.IsNullOrEmpty(txtNum.Text)) || !isValid)
                txtNum.Text = _numValue.ToString();
            else if (num == 1)
                return; // "1" may be the first digit of 10, 11 or 12, so it is not clamped yet.
            else
                NumValue = num;
        }
    }
}
