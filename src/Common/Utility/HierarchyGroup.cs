/*
 * Tree node base class in which T0 is the deriving node type itself, so Parent and Children are
 * typed as the subclass, and T1 is a payload held in Collection. Add and Remove keep a child's
 * Parent in step with this node's Children list through SetParent, the only way Parent changes.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace Common.Utility
{
    public class HierarchyGroup<T0, T1> where T0 : HierarchyGroup<T0, T1>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private T0 parent;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private List<T0> children;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private T1 collection;
        
        public HierarchyGroup(T1 collection)
        {
            Children = new List<T0>();
            Collection = collection;
        }

        public HierarchyGroup()
        {
            Children = new List<T0>();
        }

        public T0 Parent { get { return parent; } private set { parent = value; } }
        public List<T0> Children { get { return children; } private set { children = value; } }

        public T1 Collection { get { return collection; } set { collection = value; } }

        public virtual void Add(T0 child)
        {
            Add(child, Children.Count);
        }

        public virtual void Add(T0 child, int index)
        {
            // Duplicates, as judged by Equals, are ignored; an index outside 0 to Count makes
            // Insert throw.
            if (!Children.Contains(child))
            {
                Children.Insert(index, child);

                // A child already in another group stays in that group's Children; only its Parent
                // is overwritten.
                child.SetParent(this as T0);
            }
        }
        
        public virtual void Remove(T0 child)
        {
            bool result = Children.Remove(child);
            if (result)
            {
                // Parent is cleared only when the child was actually in this list.
                child.SetParent(null);
            }
        }

        protected virtual void SetParent(T0 parent)
        {
            Parent = parent;
        }
    }
}
