/*
 * Stores an object under a key for a number of minutes and reads back a list of objects per key.
 */
using System.Collections.Generic;

namespace Common.Interfaces
{
    public interface ICaching
    {
        void UpdateCache(string key, object obj, int minutes);
        List<object> GetFromCache(string key);
    }
}
