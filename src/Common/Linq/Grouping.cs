/*
 * A read-only lookup that maps each key to a sequence of values. The null key's values are kept in
 * a separate grouping, because a Dictionary cannot hold a null key. Count, the indexer, Contains
 * and enumeration all treat that separate grouping as one more group, placed first. Each Grouping
 * pairs a key with the value sequence it was given, holding the same reference rather than a copy.
 */
using System;
using System.Collections.Generic;

namespace Common.Linq
{
    public class Lookup<TFirst, TSecond> : ILookup<TFirst, TSecond>
    {
        private IGrouping<TFirst, TSecond> nullGrouping;
        private Dictionary<TFirst, IGrouping<TFirst, TSecond>> groups;

        internal Lookup(Dictionary<TFirst, List<TSecond>> dictionary, IEnumerable<TSecond> nullList)
        {
            // Taking the source dictionary's comparer means keys are treated as equal here exactly
            // when they were equal there.
            groups = new Dictionary<TFirst, IGrouping<TFirst, TSecond>>(dictionary.Comparer);

            foreach (var k in dictionary)
            {
                groups.Add(k.Key, new Grouping<TFirst, TSecond>(k.Key, k.Value));
            }

            // A null nullList means there is no null-key group, while an empty list still counts
            // as a group in Count and Contains.
            if (nullList != null)
            {
                nullGrouping = new Grouping<TFirst, TSecond>(default(TFirst), nullList);
            }
        }


        public int Count
        {
            get
            {
                return nullGrouping != null ? groups.Count + 1 : groups.Count;
            }
        }

        public IEnumerable<TSecond> this[TFirst key]
        {
            get
            {
                // A missing key, including null when there is no null group, yields an empty array
                // rather than null or an exception.
                if (key == null && nullGrouping != null)
                {
                    return nullGrouping;
                }

                IGrouping<TFirst, TSecond> result;

                if (key != null && groups.TryGetValue(key, out result))
                {
                    return result;
                }

                return new TSecond[] { };
            }
        }

        public IEnumerable<T> ApplyResultSelector<T>(Func<TFirst, IEnumerable<TSecond>, T> resultSelector)
        {
            // The null grouping, when present, is yielded first here and in GetEnumerator.
            // Order of the keyed groups follows Dictionary enumeration, which is not
            // defined.
            if (nullGrouping != null)
            {
                yield return resultSelector(nullGrouping.Key, nullGrouping);
            }

            foreach (IGrouping<TFirst, TSecond> g in groups.Values)
            {
                yield return resultSelector(g.Key, g);
            }
        }

        public bool Contains(TFirst key)
        {
            return key == null ? nullGrouping != null : groups.ContainsKey(key);
        }

        public IEnumerator<IGrouping<TFirst, TSecond>> GetEnumerator()
        {
            if (nullGrouping != null)
            {
                yield return nullGrouping;
            }

            foreach (var item in groups.Values)
            {
                yield return item;
            }
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    internal class Grouping<TFirst, TSecond> : IGrouping<TFirst, TSecond>
    {
        private TFirst key;
        private IEnumerable<TSecond> group;

        public Grouping(TFirst key, IEnumerable<TSecond> values)
        {
            // Values are read from the stored sequence on each enumeration, so later changes to
            // that sequence show up in the grouping.
            this.group = values;
            this.key = key;
        }

        public TFirst Key
        {
            get { return key; }
            set { key = value; }
        }

        public IEnumerator<TSecond> GetEnumerator()
        {
            return group.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return group.GetEnumerator();
        }
    }
}
