/*
 * Wraps an OpenHubLineLine behind a read-only property that is fixed at construction. Besides
 * name, id and category, it exposes the final price and the distance as floats for callers that
 * need them.
 */
using APIJSON.LINE;

public class SortableLineItem : SortableContent
{
    private readonly OpenHubLineLine _lineProfile;
    public OpenHubLineLine LineProfile => _lineProfile;

    public SortableLineItem(OpenHubLineLine lineProfile)
    {
        _lineProfile = lineProfile;
    }

    public override string GetName()
    {
        return _lineProfile.iata + " - " + _lineProfile.city + " - " + _lineProfile.name;
    }

    public override int GetID()
    {
        return _lineProfile.id;
    }


    public override int GetCategory()
    {
        return _lineProfile.category;
    }

    public float GetPrice() => _lineProfile.price.final;

    public float GetDistance() => _lineProfile.distance;
}
