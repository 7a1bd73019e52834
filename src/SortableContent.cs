/// <summary>
/// Content reduced to the name, ID and category that filtering reads.
/// </summary>
public abstract class SortableContent
{
    public abstract string GetName();
    public abstract int GetID();
    public abstract int GetCategory();
}
