// A point of the world (latitude north, longitude east, in degrees), written from its callers: interpolated along a
// flight and placed on the world map texture (equirectangular, its centre at 0°, 0°).
using UnityEngine;

public class WorldCoordinate
{
	public float north;
	public float east;

	public WorldCoordinate(float north, float east)
	{
		this.north = north;
		this.east = east;
	}

	// The point a fraction t of the way from start to end.
	public static WorldCoordinate Interpolate(WorldCoordinate start, WorldCoordinate end, float t)
	{
		return new WorldCoordinate(start.north + (end.north - start.north) * t, start.east + (end.east - start.east) * t);
	}

	// Position on a map texture of that size, from its centre: x = east/180 * width/2, y = north/90 * height/2.
	public Vector2 GetTextureCoordinates(int width, int height)
	{
		return new Vector2(east / 180f * width / 2f, north / 90f * height / 2f);
	}
}
