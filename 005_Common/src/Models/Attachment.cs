namespace Common.Models
{
    /// <summary>
    /// An attachment of a will (WillData.Attachments).
    /// </summary>
    public class Attachment
    {
    }
}
