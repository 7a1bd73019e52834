/// <summary>
/// Adds no members to SideOverlayCat; exists as a distinct component type.
/// </summary>
public class Credits : SideOverlayCat
{
}
