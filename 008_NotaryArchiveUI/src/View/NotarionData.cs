namespace NotaryArchiveUI.View
{
    /// <summary>
    /// The notary's name greeted on the main page.
    /// </summary>
    public class NotarionData
    {
        public string NotarionFirstName { get; set; }
    }
}
