using System.Collections.Generic;
using System.ComponentModel;

using Common;
using Common.Linq;
using Common.Serialization;

namespace Life.Model.Data
{
    public abstract class ManagerBase<T>
    {
        public static readonly T[] EmptyCollection = new T[0];
        [EditorBrowsable(EditorBrowsableState.Never)]
        private readonly IDictionary<string, T> _groups = new Dictionary<string, T>();
        internal void A(T group)
        {
            // Groups are keyed by the name from GroupNameAttribute for their runtime type, so
            // registering two groups of the same type throws on the duplicate key.
            _groups.Add(GroupNameAttribute.A(group.GetType()), group);
        }
        internal IEnumerable<T> A()
        {
            // Returns the live value collection of the dictionary; adding a group while a caller
            // is enumerating it breaks that enumeration.
            return _groups.Values;
        }
    }
}
