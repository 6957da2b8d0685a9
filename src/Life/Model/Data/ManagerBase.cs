/*
 * Holds groups in a dictionary keyed by GroupId, filled through Register and read through Groups,
 * GetGroup and Contains, none of which take a lock.
 */
using System.Collections.Generic;

namespace Life.Model.Data
{
    /// <summary>
    /// グループを管理するマネージャの基底クラス。
    /// </summary>
    /// <typeparam name="T0">管理するグループの型</typeparam>
    public abstract partial class ManagerBase<T0> : IManagerBase where T0 : class, IGroup
    {
        protected readonly IDictionary<GroupId, T0> GroupList = new Dictionary<GroupId, T0>(48);

        #region 構築

        protected ManagerBase()
        {

        }

        #endregion

        #region "メソッド"

        /// <summary>
        /// グループを登録します。
        /// </summary>
        internal void Register(T0 group)
        {
            // Dictionary.Add throws ArgumentException when the GroupId is already registered.
            GroupList.Add(group.GroupId, group);
        }

        public ICollection<T0> Groups
        {
            get
            {
                // This is a live view of the values rather than a copy, so later registrations
                // appear in it.
                return this.GroupList.Values;
            }
        }

        public T0 GetGroup(GroupId k)
        {
            T0 ret;

            if (this.GroupList.TryGetValue(k, out ret))
            {
                return ret;
            }

            // A missing key yields null, which the class constraint on T0 permits.
            return null;
        }

        public bool Contains(GroupId k)
        {
            return this.GroupList.ContainsKey(k);
        }

        #endregion
    }
}
