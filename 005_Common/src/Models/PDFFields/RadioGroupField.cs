/*
 * Named radio group: its buttons and the selected button's name.
 */
namespace Common.Models.PDFFields
{
    public class RadioGroupField
    {
        public string Name { get; set; }
        public RadioField[] RadioFields { get; set; }
        public string SelectedRadioName { get; set; }
    }
}
