namespace Torrelia.License.SDK.Interfaces
{
    /// <summary>
    /// Opertaion with data
    /// </summary>
    internal interface ITimerOpertaion
    {
        /// <summary>
        /// Opertaion with data
        /// </summary>
        /// <param name="obj">data</param>
        /// <returns>any data</returns>
        object Opertaion(object obj = null);
    }
}
