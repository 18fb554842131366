using Common.Enums;

namespace Common.Models
{
    /// <summary>
    /// The pages a stamp or signature goes on, as chosen on screen.
    /// </summary>
    public class SignatureLocationDescription
    {
        public SignatureLocationType SignatureOnPagesLocation { get; set; }
        public string SelectedPagesText { get; set; }
    }
}
