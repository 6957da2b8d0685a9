using System;

namespace Life.Model.Data
{
    /// <summary>
    /// The name a group is registered and stored under. A group type without the attribute goes
    /// by its type name.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class GroupNameAttribute : Attribute
    {
        private readonly string name;

        public GroupNameAttribute(string name)
        {
            this.name = name;
        }

        public string A()
        {
            return name;
        }

        public static string A(Type type)
        {
            GroupNameAttribute attribute = (GroupNameAttribute) GetCustomAttribute(type, typeof (GroupNameAttribute));
            return null == attribute ? type.Name : attribute.A();
        }
    }
}
