// A point of the world (latitude north, longitude east, in degrees), written from its callers: interpolated along a
// flight (the great circle, the shortest way on the globe) and placed on the world map texture (equirectangular, its
// centre at 0°, 0°).
using System;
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

	// The point a fraction t of the way from start to end along the great circle through both (t beyond 1 goes on).
	public static WorldCoordinate Interpolate(WorldCoordinate start, WorldCoordinate end, float t)
	{
		double[] a = start.OnSphere(), b = end.OnSphere();
		double angle = Math.Acos(Math.Max(-1.0, Math.Min(1.0, a[0] * b[0] + a[1] * b[1] + a[2] * b[2])));
		if (angle < 1e-6 || Math.PI - angle < 1e-6)   // the same point, or antipodes (no single great circle): straight on the map
			return new WorldCoordinate(start.north + (end.north - start.north) * t, start.east + (end.east - start.east) * t);
		double wa = Math.Sin((1 - t) * angle) / Math.Sin(angle), wb = Math.Sin(t * angle) / Math.Sin(angle);
		double x = a[0] * wa + b[0] * wb, y = a[1] * wa + b[1] * wb, z = a[2] * wa + b[2] * wb;
		return new WorldCoordinate((float)(Math.Atan2(z, Math.Sqrt(x * x + y * y)) * RadToDeg), (float)(Math.Atan2(y, x) * RadToDeg));
	}

	const double RadToDeg = 180.0 / Math.PI;

	// The unit vector of this point (x towards 0° E on the equator, z towards the north pole).
	double[] OnSphere()
	{
		double lat = north / RadToDeg, lon = east / RadToDeg;
		return new[] { Math.Cos(lat) * Math.Cos(lon), Math.Cos(lat) * Math.Sin(lon), Math.Sin(lat) };
	}

	// Position on a map texture of that size, from its centre: x = east/180 * width/2, y = north/90 * height/2.
	public Vector2 GetTextureCoordinates(int width, int height)
	{
		return new Vector2(east / 180f * width / 2f, north / 90f * height / 2f);
	}
}
