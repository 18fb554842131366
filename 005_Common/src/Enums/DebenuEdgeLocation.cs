/*
 * Edge names numbered 0 to 3: left, top, width and height.
 */
namespace Common.Enums
{
    public enum DebenuEdgeLocation
    {
        Left = 0,
        Top = 1,
        Width = 2,
        Height = 3
    }
}
