public class Credits : SideOverlayCat
{
}
