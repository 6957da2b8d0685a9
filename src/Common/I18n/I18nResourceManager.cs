/*
 * Keeps a list of loaders and answers lookups by walking an ordered list of their resource sets
 * for the requested culture. That list also covers every parent culture up to the invariant one.
 * The first set returning a non-null string wins; otherwise the key itself comes back. These lists
 * are cached per culture under a lock on the CacheResourceSets dictionary, and a merged follow-tag
 * dictionary is cached separately under CacheFollowTagsSyncRoot. AddLoader and RemoveLoader clear
 * both caches, so the next lookup rebuilds them from the current loaders.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;

namespace Common.I18n
{
    /// <summary>
    /// 国际化资源管理器
    /// </summary>
	public class I18nResourceManager
	{
        /// <summary>
        /// 跟进标签缓存
        /// </summary>
        protected IDictionary<string, string> cacheFollowTags;
        /// <summary>
        /// 国际化资源加载器集合
        /// </summary>
		protected readonly List<II18nResourceSetLoader> Loaders = new List<II18nResourceSetLoader>();
        /// <summary>
        /// 国际化资源集缓存
        /// </summary>
        protected readonly Dictionary<CultureInfo, ICollection<II18nResourceSet>> CacheResourceSets = new Dictionary<CultureInfo, ICollection<II18nResourceSet>>();
        /// <summary>
        /// 国际化跟进缓存同步锁
        /// </summary>
        protected readonly object CacheFollowTagsSyncRoot = new object();
        /// <summary>
        /// 国际化资源管理器构造函数
        /// </summary>
        public I18nResourceManager()
		{}

        /// <summary>
        /// 添加国际化资源加载器
        /// </summary>
        public virtual void AddLoader(II18nResourceSetLoader loader, string path)
		{
			// loader.Load(path) runs before the loader is listed, so if it throws, Loaders stays
			// unchanged.
			loader.Load(path);
			Loaders.Add(loader);
			// Lists cached before this call lack the new loader's sets, so both caches are
			// dropped.
			ResetCache();
		}
        /// <summary>
        /// 删除国际化资源加载器
        /// </summary>
        public virtual void RemoveLoader(string path)
        {
            // Walks from the end so that RemoveAt does not shift entries still to be visited.
            // Every loader with an equal Path is removed; with no match, nothing changes.
            int i = Loaders.Count - 1;
            while (i >= 0)
            {
                II18nResourceSetLoader loader = Loaders[i];
                if (loader.Path.Equals(path))
                {
                    Loaders.RemoveAt(i);
                    ResetCache();
                }
                i--;
            }
        }
        /// <summary>
        /// 重置缓存
        /// </summary>
        public virtual void ResetCache()
        {
            {
                // The two caches use separate locks, taken one after the other and never nested.
                // Here the dictionary itself is the monitor, the same one that A and ContainsKey
                // lock.
                object cacheResourceSets = CacheResourceSets;
                Monitor.Enter(cacheResourceSets);
                try
                {
                    CacheResourceSets.Clear();
                }
                finally
                {
                    Monitor.Exit(cacheResourceSets);
                }
            }
            object cacheFollowTagsSyncRoot = CacheFollowTagsSyncRoot;
            Monitor.Enter(cacheFollowTagsSyncRoot);
            try
            {
                // null marks the follow-tag cache as unbuilt, so GetResourceSet rebuilds it on its
                // next call.
                cacheFollowTags = null;
            }
            finally
            {
                Monitor.Exit(cacheFollowTagsSyncRoot);
            }
        }

        /// <summary>
        /// 获取国际化资源数据
        /// </summary>
        public virtual string GetString(CultureInfo culture, string name)
        {
            foreach (II18nResourceSet set in A(culture))
            {
                // skipParents is passed as true because the list from A already holds the parent
                // cultures' sets.
                string text = set.A(name, true);
                if (text != null) { return text; }
            }
            return name;
        }
        /// <summary>
        /// 获取国际化资源数据
        /// </summary>
        public virtual string GetString(CultureInfo culture, string name, long n)
        {
            foreach (II18nResourceSet set in A(culture))
            {
                string text = set.A(name, true, n);
                if (text != null) { return text; }
            }
            return name;
        }
        /// <summary>
        /// 获取国际化资源数据
        /// </summary>
        public virtual string GetString(CultureInfo culture, string name, params object[] args)
        {
            // When the key is missing, the key text itself becomes the format string.
            // string.Format throws FormatException if its placeholders do not fit args.
            return string.Format(culture, GetString(culture, name), args);
        }

        /// <summary>
        /// 获取国际化资源数据 带n
        /// </summary>
        public virtual string a(CultureInfo culture, string name, long n)
        {
            // n is the only format argument, so {0} in the chosen plural form receives it. For
            // example, a form "{0} files" with n = 3 gives "3 files".
            return string.Format(culture, this.GetString(culture, name, n), n);
        }

        /// <summary>
        /// 判断是否存在国际化资源
        /// </summary>
        public virtual bool ContainsKey(CultureInfo culture, string name)
        {
            // Unlike GetString, this holds the lock across the whole scan. The call to A locks the
            // same monitor again, which Monitor allows on the same thread.
            object cacheResourceSets = CacheResourceSets;
            Monitor.Enter(cacheResourceSets);
            try
            {
                foreach (II18nResourceSet set in A(culture))
                {
                    string text = set.A(name, true);
                    if (text != null) { return true; }
                }
            }
            finally
            {
                Monitor.Exit(cacheResourceSets);
            }
            return false;
        }
        /// <summary>
        /// 获取国际化资源
        /// </summary>
		protected ICollection<II18nResourceSet> A(CultureInfo culture, bool skipCache = false)
		{
            // With no loaders, the shared static empty list is returned and nothing is cached.
            ICollection<II18nResourceSet> result = emptyResourceSets;
            if (0 < Loaders.Count)
            {
                object cacheResourceSets = CacheResourceSets;
                Monitor.Enter(cacheResourceSets);
                try
                {
                    if (skipCache || !CacheResourceSets.TryGetValue(culture, out result))
                    {
                        List<II18nResourceSet> list = new List<II18nResourceSet>();
                        // The invariant culture ends the parent chain. Every other culture first
                        // collects its parent's sets, uncached, then adds one set per loader in
                        // loader order.
                        if (!culture.Equals(CultureInfo.InvariantCulture))
                        {
                            ICollection<II18nResourceSet> set2 = A(culture.Parent, true);
                            if (set2 != null) { list.AddRange(set2); }
                        }
                        foreach (II18nResourceSetLoader loader in Loaders)
                        {
                            II18nResourceSet item = loader.GetStrings(culture);
                            list.Add(item);
                        }
                        if (!skipCache)
                        {
                            // Only the top call reverses the list. Take culture c with parent p,
                            // under the invariant culture i, and loaders L1 and L2. The list
                            // builds as L1i, L2i, L1p, L2p, L1c, L2c and is stored as L2c, L1c,
                            // L2p, L1p, L2i, L1i. So the most specific culture comes first, and
                            // within it the loader added last.
                            list.Reverse();
                            CacheResourceSets.Add(culture, list);
                        }
                        result = list;
                    }
                }
                finally
                {
                    Monitor.Exit(cacheResourceSets);
                }
            }
            return result;
		}
        /// <summary>
        /// 获取国际化资源集合
        /// </summary>
		public IDictionary<string, string> GetResourceSet()
		{
			object cacheFollowTagsSyncRoot = CacheFollowTagsSyncRoot;
			Monitor.Enter(cacheFollowTagsSyncRoot);
			try
			{
                // Built once and reused until ResetCache sets it back to null. Callers receive
                // this same dictionary instance.
                if (cacheFollowTags != null) { return cacheFollowTags; }
				cacheFollowTags = new Dictionary<string, string>(256);
                foreach (II18nResourceSetLoader loader in Loaders)
				{
                    foreach (KeyValuePair<string, string> pair in loader.GetFollowTags())
                    { 
                        // A key supplied by two loaders makes Add throw ArgumentException.
                        cacheFollowTags.Add(pair.Key, pair.Value);
                    }
				}
				return cacheFollowTags;
			}
			finally
			{
				Monitor.Exit(cacheFollowTagsSyncRoot);
			}
		}

        protected static ICollection<II18nResourceSet> emptyResourceSets = new List<II18nResourceSet>();
	}
}
