namespace NotaryArchiveUI
{
    /// <summary>
    /// App.OnStartup calls Load with the program folder; no code reads a member of it.
    /// </summary>
    public static class NotaryConfig
    {
        public static void Load(string baseDirectory)
        {
        }
    }
}
