namespace Life.Model.Data
{
    /// <summary>
    /// A definition group as JsonMapper fills it: the name its JSON is stored under, and the list
    /// type the JSON is parsed into.
    /// </summary>
    public interface IDefinitionGroupCollection : IGroup
    {
        GroupNameAttribute A();

        System.Type b();
    }
}
