/*
 * Holds one progress preference as an integer index paired with a value of any type. Both are set
 * once, through the constructor, and the private setters keep them read-only outside the class.
 */
using System;
using Common.Collection;
using UnityEngine;
using PropertyAttribute = Common.Serialization.PropertyAttribute;
using Common.Serialization;

namespace Life.Model.Progress
{
    /// <summary>
    /// 进度偏好设置对象
    /// </summary>
    public sealed class ProgressPreferenceItem
    {
        /// <summary>
        /// 反序列化时使用的无参构造函数
        /// </summary>
        private ProgressPreferenceItem()
        {

        }
        internal ProgressPreferenceItem(int index, object value)
        {
            Index = index;
            Value = value;
        }
        [Property(PropertyName = "i", Required = Required.Always)]
        public int Index
        {
            get;
            private set;
        }

        /// <summary>
        /// Value is typed as object, so a value-type argument such as an int or bool is boxed when
        /// stored.
        /// </summary>
        [Property(PropertyName = "v", Required = Required.Always)]
        public object Value
        {
            get;
            private set;
        }

    }
}
