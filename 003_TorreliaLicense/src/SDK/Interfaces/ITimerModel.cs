namespace Torrelia.License.SDK.Interfaces
{
    /// <summary>
    /// Marker for the data a timer operation works on
    /// </summary>
    internal interface ITimerModel
    {
    }
}
