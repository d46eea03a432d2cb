/*
 * Wraps a data source so that the last good value for each key can stand in while the source is
 * failing. GetData always calls the source first and stores each success with a local timestamp.
 * Only when that call throws does it look in the cache, returning the stored value while it is
 * younger than Configuration.TimeWithoutConnection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace FenvoTor.ServiceOperationContract.Licensing
{
    internal class TransparentCache<TIn, TOut>  where TIn: IEquatable<TIn>
    {
        /// <summary>
        /// JsonProperty lets Newtonsoft.Json serialize this private field, so the cached values and
        /// their timestamps travel with the object.
        /// </summary>
        [JsonProperty]
        private readonly Dictionary<TIn, (TOut, DateTime)> internalCache;

        public TransparentCache()
        {
            internalCache = new Dictionary<TIn, (TOut, DateTime)>();
        }

        private TimeSpan DataTimeToLife => Configuration.TimeWithoutConnection;

        public TOut GetData(TIn dataKey, Func<TIn,TOut> getDataDelegate)
        {
            try
            {
                var response = getDataDelegate(dataKey);
                internalCache[dataKey] = (response, DateTime.Now);
                return response;
            }
            catch (Exception ex)
            {
                if (internalCache.ContainsKey(dataKey))
                {
                    var value = internalCache[dataKey];
                    // With a one-hour limit, a value stored 30 minutes ago is returned. One stored
                    // two hours ago raises the outdated CacheMissedException, which wraps the
                    // source's exception.
                    if (DateTime.Now - value.Item2 < DataTimeToLife)
                    {
                        return value.Item1;
                    }

                    throw new CacheMissedException("Failed to get value from cache because data is outdated.", ex);
                }
                throw new CacheMissedException("Failed to get value from cache because data not found.", ex);

            }
        }

        public bool RemoveData(TIn dataKey) => internalCache.ContainsKey(dataKey) && internalCache.Remove(dataKey);

        public void RemoveData(Predicate<TIn> predicate)
        {
            // ToList collects the matching keys before any removal, because removing from a
            // Dictionary while enumerating it throws InvalidOperationException.
            internalCache.Where(it => predicate(it.Key)).Select(it => it.Key).ToList().ForEach(key => RemoveData(key));
        }
    }
}
