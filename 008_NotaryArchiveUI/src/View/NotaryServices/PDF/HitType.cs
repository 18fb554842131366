namespace NotaryArchiveUI.View.NotaryServices.PDF
{
    /// <summary>
    /// The part of a stamp or signature image under the mouse: its body, a corner or an edge.
    /// </summary>
    public enum HitType
    {
        None, Body, UL, UR, LR, LL, L, R, T, B
    }
}
