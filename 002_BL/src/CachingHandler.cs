/*
 * Wraps a process-wide MemoryCache held in the static Cache.Caching. The first instance creates
 * it, and later instances reuse it. UpdateCache wraps each object in a one-element list, and
 * GetFromCache casts that list back.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Caching;
using Common.Interfaces;
using Common.Models;

namespace BL
{
    public class CachingHandler : ICaching
    {
        private ILogs _log;
        public CachingHandler(ILogs log) {
            try {
                _log = log;
                // The check keeps a second handler from replacing the shared cache and dropping
                // its entries.
                if (Cache.Caching == null) {
                    Cache.Caching = new MemoryCache("user_cache");
                } 
            }catch (Exception e) {
                _log.Error("Error in CachingHandler ctor: " + e);
            }
        }

        public void UpdateCache(string key,object obj, int minutes) {
            Cache.Caching[key] = new List<object>() { obj};
        }

        public List<object> GetFromCache(string key) {
            // A missing key gives null, which the cast passes through unchanged.
            return (List<object>) Cache.Caching[key];
        }
    }

}
