/// <summary>
/// One shake tier: the touched-object count that unlocks it and the divisor applied to the base
/// force and vibrato.
/// </summary>
public class ShakeInfo
{
    public const int DIRECTION_FORCE = 25;
    public const int VIBRATO = 80;

    public int ObjectsNeeded;
    public float Diviser;

    public ShakeInfo(int objectsNeeded, float diviser)
    {
        ObjectsNeeded = objectsNeeded;
        Diviser = diviser;
    }
}
