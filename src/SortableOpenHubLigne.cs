/*
 * Wraps an OpenHubLineLine in a public field. LigneFilterHandler reads that field directly to
 * select lines by distance and category and to sort them.
 */
using System;
using APIJSON.LINE;

[Serializable]
public class SortableOpenHubLigne : SortableContent
{
    public OpenHubLineLine OpenHubLine;

    public SortableOpenHubLigne(OpenHubLineLine openHubLine)
    {
        OpenHubLine = openHubLine;
    }

    public override string GetName()
    {
        return OpenHubLine.iata + " - " + OpenHubLine.city + " - " + OpenHubLine.name;
    }

    public override int GetID()
    {
        return OpenHubLine.id;
    }

    public override int GetCategory()
    {
        return OpenHubLine.category;
    }
}
