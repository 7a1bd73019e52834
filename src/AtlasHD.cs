using UnityEngine;
#if UNITY_EDITOR 
using UnityEditor;
#endif
[ExecuteInEditMode]
public class AtlasHD : MonoBehaviour
{
    public UIAtlas sdAtlas;
    private UIAtlas hdAtlas;
    public bool RecalculateNow;

    void OnEnable()
    {
        Debug.Log("Enabling AtlasHD");
        if (sdAtlas != null)
        {
            Debug.Log("Recalculing HD borders");
            hdAtlas = GetComponent<UIAtlas> ();
            BetterList<string> sdSprites = sdAtlas.GetListOfSprites (); 
            
            foreach (string name in sdSprites) { 
                if (hdAtlas.GetSprite(name) != null){
                    hdAtlas.GetSprite(name).borderBottom = (sdAtlas.GetSprite (name).borderBottom > 1 || sdAtlas.GetSprite (name).borderBottom == 0) ? sdAtlas.GetSprite (name).borderBottom * 2 : 1;
                    hdAtlas.GetSprite(name).borderTop = (sdAtlas.GetSprite (name).borderTop > 1 || sdAtlas.GetSprite (name).borderTop == 0) ? sdAtlas.GetSprite (name).borderTop * 2 : 1;
                    hdAtlas.GetSprite(name).borderLeft = (sdAtlas.GetSprite (name).borderLeft > 1 || sdAtlas.GetSprite (name).borderLeft == 0) ? sdAtlas.GetSprite (name).borderLeft * 2 : 1;
                    hdAtlas.GetSprite(name).borderRight = (sdAtlas.GetSprite(name).borderRight > 1 || sdAtlas.GetSprite(name).borderRight == 0) ? sdAtlas.GetSprite(name).borderRight * 2 : 1;
                }
            }
        }
    }

    void OnValidate ()
    {
		OnEnable();
        RecalculateNow = false;
    }
}
