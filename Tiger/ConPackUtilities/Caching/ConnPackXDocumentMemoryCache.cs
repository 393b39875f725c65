/*
 * Narrows the shared cache to XmlDocument entries that belong to one file. When DocumentPath is
 * set, a cached document loaded from a different file counts as absent and is removed from the
 * shared cache. GetData and Remove both call HasData, so setting DocumentPath first makes those
 * calls apply this file check.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Runtime.Caching;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.Caching
{
    public class ConnPackXDocumentMemoryCache : ConnPackMemoryCache<XmlDocument>
    {
        public override bool HasData(string key)
        {
            if (!base.HasData(key))
            {
                return false;
            }


            return HasSameData(key);
        }
        public string DocumentPath { get; set; }
        private bool HasSameData(string key)
        {
            // A null or empty DocumentPath turns off the file check, so any cached document under
            // the key is accepted.
            if (string.IsNullOrEmpty(DocumentPath))
            {
                return true;
            }
            var cache = MemoryCache.Default;
            var cachedDoc = (XmlDocument)cache.Get(key);

            if (!GetCacheFileName(cachedDoc).Equals(DocumentPath, StringComparison.InvariantCultureIgnoreCase))
            {
                cache.Remove(key);
                return false;
            }
            return true;
        }

        private string GetCacheFileName(XmlDocument cacheDoc)
        {
            string baseUrl = cacheDoc.BaseURI;
            if (string.IsNullOrEmpty(baseUrl))
            {
                return string.Empty;
            }
            return new Uri(baseUrl).LocalPath;
        }

       
    }
}
