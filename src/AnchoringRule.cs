// An anchoring rule's anchor: the rect a side is anchored to, its relative position on it and the fixed offset in pixels.
public class AnchoringRule
{
    [System.Serializable]
    public class Anchor
    {
        public UIRect rect;
        public float relative;
        public int fixedAbsolute;
    }
}
