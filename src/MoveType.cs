// How a flight of the weekly planning is being moved: an existing flight, or a new one being placed.
public enum MoveType
{
    MOVE,
    ADD
}
