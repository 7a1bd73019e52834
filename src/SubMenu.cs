using System.Collections.Generic;

// One group of home-page menu buttons that HandleSubMenu pops out and back together.
[System.Serializable]
public class SubMenu
{
  // Set per group in the scene; no code names a value.
  public enum SubMenuCategory
  {
  }

  public SubMenuCategory subMenuCategory;
  public bool opened;
  public string soundEventName;
  public List<UITweener> tweeners = new List<UITweener>();
}
