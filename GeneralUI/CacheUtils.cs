/*
 * Keeps a process-wide, time-limited cache of async results keyed by string, reached through one
 * lazily created instance. loadCache returns a stored value while its expiry is still in the
 * future; otherwise it awaits the supplied factory and, for a positive timeout, stores the result
 * and starts a one-second sweep timer. The timer removes expired entries and re-arms itself only
 * while entries remain, so it idles when the cache is empty. Dispose stops the timer and empties
 * the dictionary.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Newtonsoft.Json;
using System.Threading;
using System.Collections.Concurrent;

namespace GeneralUI
{
    /// <summary>
    /// One cached value with local-time creation and expiry stamps; Data is held as object and cast
    /// back by the reader.
    /// </summary>
    public class CacheData
    {
        public DateTime Create { get; set; }
        public DateTime Expiry { get; set; }
        public object Data { get; set; }

    }

    public class CacheUtils:IDisposable
    {
        ConcurrentDictionary<String, CacheData> cacheDate;
        static CacheUtils _instance;
        System.Timers.Timer timer;


        private CacheUtils()
        {
            cacheDate = new ConcurrentDictionary<String, CacheData>(); 
            timer = new System.Timers.Timer();
            timer.Interval = 1000;
            timer.Elapsed += Timer_Elapsed;
        }

        private void Timer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            try
            {
                // Turning the timer off during the sweep keeps Elapsed callbacks from overlapping
                // while keys are removed.
                timer.Enabled = false;
                foreach (String key in cacheDate.Keys)
                {
                    if (cacheDate[key].Expiry < DateTime.Now)
                    {
                        cacheDate.Remove(key, out _);
                        System.Diagnostics.Trace.WriteLine($"CacheUtils remove outdated for key {key} ");
                    }
                }
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine(ex.Message);
            }
            finally
            {
                // When the cache is empty the timer stays off, and the next store in loadCache
                // turns it back on.
                if(cacheDate.Count>0)
                {
                    timer.Enabled = true;
                }
            }


        }

        public static CacheUtils getInstance()
        {
            if (_instance == null)
            {
                _instance = new CacheUtils();
            }

            return _instance;
        }

        public async Task<T> loadCache<T>(Func<Task<T>> func, String key,TimeSpan timeout)
        {
            return await loadCache(func, key, timeout,false);
        }

        public async Task<T> loadCache<T>(Func<Task<T>> func, String key, TimeSpan timeout, Boolean forced )
        {
            if (cacheDate.TryGetValue(key, out CacheData cache))
            {
                // With forced set, the expiry check is skipped, so any existing entry is dropped
                // and refreshed; with a 5 minute timeout, a call 2 minutes after storing returns
                // the cached object unless forced.
                if (!forced&&cache.Expiry > DateTime.Now)
                {
                    System.Diagnostics.Trace.WriteLine($"loadCache {key} return cache");
                    // The cast requires every caller of a given key to ask for the same T.
                    return (T)cache.Data;
                }
                cacheDate.TryRemove(key, out _);
            }
          
            System.Diagnostics.Trace.WriteLine($"loadCache {key} return real");
            T value = await func();
            // A zero or negative timeout returns the fresh value without caching it.
            if (timeout.TotalMilliseconds > 0)
            {
                DateTime now = DateTime.Now;
                cacheDate.TryAdd(key, new CacheData { Create = now, Expiry = now.Add(timeout), Data = value });
                timer.Enabled = true;
            }
            return value;
        }

        public void Dispose()
        {
            System.Diagnostics.Trace.WriteLine($"Dispose CacheUtils");
            try
            {
                if (timer != null)
                {
                    timer.Stop();
                    timer.Dispose();
                }
                foreach(String key in cacheDate.Keys)
                {
                    cacheDate.Remove(key, out _);
                }
            }
            catch(Exception e)
            {
                System.Diagnostics.Trace.WriteLine(e.Message);
            }

        }
    }

}
