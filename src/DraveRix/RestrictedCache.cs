/*
 * Keeps a list of at most maxCache distinct strings, ordered from oldest to newest saved, and
 * persists it in PlayerPrefs under one key. Each item is stored as "-" followed by the item with
 * '%' and '-' escaped. The constructor reads and unescapes this string. SaveInCache moves or
 * appends an item to the end, trims the oldest items from the front, and writes the list back. For
 * example, the stored string "-a-b%2Dc" reads back as ["a", "b-c"].
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace DraveRix
{
    public class RestrictedCache
    {
        List<string> cacheList;
        string m_PrefsKey = string.Empty;
        int m_CacheRestrictedNumber = -1;

        public RestrictedCache(string key, int maxCache)
        {
            m_PrefsKey = key;
            m_CacheRestrictedNumber = maxCache;

            cacheList = new List<string>();

            // A missing key defaults to "-", which splits into two empty strings and yields
            // nothing; the stored string always starts with '-', so index 0 is empty and the loop
            // starts at 1.
            string[] infos = PlayerPrefs.GetString(m_PrefsKey, "-").Split(new char[] { '-' });
            for (int i = 1; i < infos.Length; i++)
            {
                try
                {
                    if (!string.IsNullOrEmpty(infos[i]))
                    {
                        cacheList.Add(Uri.UnescapeDataString(infos[i]));

                        if (Config.EnableDebugLog())
                        {
                            Debug.Log(string.Format("[Unity] Cache {0} - {1} : {2}", m_PrefsKey, i, infos[i]));
                        }
                    }
                }
                catch (Exception)
                {
                    // A malformed escape makes UnescapeDataString throw; the whole stored list is
                    // then wiped rather than partly kept.
                    ClearCache();
                    cacheList.Clear();

                    break;
                }
            }

            // Trims from the front, dropping the oldest items, when the limit is smaller than what
            // was stored.
            while (cacheList.Count > m_CacheRestrictedNumber)
            {
                cacheList.RemoveAt(0);
            }
        }

        public void SaveInCache(string info)
        {
            if (string.IsNullOrEmpty(info))
            {
                return;
            }

            int alreadyIn = cacheList.FindIndex((string infoInCache) =>
            {
                return infoInCache == info;
            });

            // Saving the item that is already newest changes nothing and skips the write; the
            // Count check stops an empty list, where FindIndex gives -1 and Count - 1 is also -1,
            // from returning early.
            if (alreadyIn == cacheList.Count - 1 && cacheList.Count != 0)
            {
                return;
            }

            // An existing copy is removed first, so a repeat is moved to the end instead of being
            // stored twice.
            if (alreadyIn >= 0)
            {
                cacheList.RemoveAt(alreadyIn);
            }
            cacheList.Add(info);

            if (Config.EnableDebugLog())
            {
                Debug.Log(string.Format("[Unity] Cache {0} save info : {1}", m_PrefsKey, info));
            }

            while (cacheList.Count > m_CacheRestrictedNumber)
            {
                cacheList.RemoveAt(0);
            }

            StoreCurrentCacheInPrefs();
        }

        public bool RemoveFromCache(string info)
        {
            bool removeResult = cacheList.Remove(info);

            // Writes back even when nothing was removed.
            StoreCurrentCacheInPrefs();

            return removeResult;
        }

        private void StoreCurrentCacheInPrefs()
        {
            var cachedDataStr = new StringBuilder();

            foreach (string dataStr in cacheList)
            {
                // '%' and '-' inside an item are escaped, so it reads back as one entry.
                cachedDataStr.Append("-").Append(dataStr.Replace("%", "%25").Replace("-", "%2D"));
            }

            PlayerPrefs.SetString(m_PrefsKey, cachedDataStr.ToString());
        }

        public List<string> ReadFromCache()
        {
            // Returns the live list, not a copy; changes made through it reach PlayerPrefs only on
            // the next save or remove.
            return cacheList;
        }

        public void ClearCache()
        {
            cacheList.Clear();

            // An empty string splits into a single empty item, which the constructor skips.
            PlayerPrefs.SetString(m_PrefsKey, string.Empty);

            if (Config.EnableDebugLog())
            {
                Debug.Log("[Unity] Clear cache : " + m_PrefsKey);
            }
        }
    }
}
