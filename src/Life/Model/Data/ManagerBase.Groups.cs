/*
 * Keeps a manager's groups in a dictionary keyed by the name GroupNameAttribute gives for each
 * group's runtime type, and adds and registers them, looks them up by name and lists them all.
 */
using System.Collections.Generic;
using System.ComponentModel;

using Common;
using Common.Linq;
using Common.Serialization;

namespace Life.Model.Data
{
    public abstract partial class ManagerBase<T0>
    {
        public static readonly T0[] EmptyCollection = new T0[0];
        [EditorBrowsable(EditorBrowsableState.Never)]
        private readonly IDictionary<string, T0> _groups = new Dictionary<string, T0>();
        internal void A(T0 group)
        {
            // Dictionary.Add throws ArgumentException when a second group resolves to an existing
            // name, and Register is then not reached.
            _groups.Add(GroupNameAttribute.A(group.GetType()), group);
            Register(group);
        }
        internal T0 Get(string name)
        {
            T0 group;
            _groups.TryGetValue(name, out group);
            return group;
        }
        internal IEnumerable<T0> A()
        {
            return _groups.Values;
        }
    }
}
