/// <summary>
/// A route drawn on the planisphere: from one airport to another.
/// </summary>
[System.Serializable]
public class Line
{
	public Airport departure;
	public Airport arrival;

	public Line(Airport departure, Airport arrival)
	{
		this.departure = departure;
		this.arrival = arrival;
	}
}
