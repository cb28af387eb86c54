namespace KBEngine
{
    /// <summary>
    /// An entity that can carry states: its StateBox replaces the container, and each State writes
    /// its effects to it.
    /// </summary>
    public interface IStateEntity
    {
        AttributeContainer attrContainer { get; set; }
    }
}
