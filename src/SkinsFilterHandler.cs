/*
 * Wraps shop skins for the shared FilterHandler, where every filter hook returns its input
 * unchanged. ApplyFilter hands back the base's savedContent as a new array.
 */
using System.Collections.Generic;
using System.Linq;

public class SkinsFilterHandler : FilterHandler<SortableSkin>
{
    protected override List<SortableSkin> FilterByCategory(List<SortableSkin> content)
    {
        return content;
    }

    protected override List<SortableSkin> FilterByType(List<SortableSkin> content)
    {
        return content;
    }

    protected override List<SortableSkin> PrepareForFilter(List<SortableSkin> content)
    {
        return content;
    }
    
    public SortableSkin[] ApplyFilter()
    {
        return savedContent.ToArray();
    }
}

public class SortableSkin : SortableContent
{
    public APIJSON.SKINSSHOP.Skin skin;
    
    public SortableSkin (APIJSON.SKINSSHOP.Skin skin)
    {
        this.skin = skin;
    }

    public override int GetCategory()
    {
        // The price is the category here.
        return skin.price;
    }

    public override int GetID()
    {
        return skin.id;
    }

    public override string GetName()
    {
        return skin.name;
    }
}
