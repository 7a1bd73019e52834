// Size in pixels of the world map texture (2048 wide, or 2867 on HD screens, set by FlightsInit), written from its callers.
public static class PlanisphereProperties
{
	public static int PLANISPHERE_WIDTH = 2048;
	public static int PLANISPHERE_HEIGHT = 1024;
}
