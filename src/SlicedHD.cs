/*
 * On HD, resizes the attached UISprite once at Awake: a non-zero customSize is applied as-is;
 * otherwise the chosen axes are doubled, starting from the sprite's current size or, when an
 * HDAtlasSwitcher is attached, from its saved width and height.
 */
using UnityEngine;

public class SlicedHD : MonoBehaviour {
    public enum Side {
        Both,
        Horizontal,
        Vertical
    }


    public Side side;
    public Vector2 customSize;
	public bool _isDebug;

    private HDAtlasSwitcher atlasSwitcher;
    // Use this for initialization
    void Awake ()
    {
        if (AMTools.isHD)
        {
			atlasSwitcher = GetComponent<HDAtlasSwitcher>();
            UISprite sprite = GetComponent<UISprite>();
            // A customSize of (0, 0) counts as unset, and the int cast truncates any fractional
            // part.
            if(customSize != Vector2.zero)
            {
                sprite.width = (int)customSize.x;
                sprite.height = (int)customSize.y;
            }
			else if(atlasSwitcher == null)
            {
				if(_isDebug)Debug.Log("plop"+sprite.width + " & " + sprite.height);
                if (side == Side.Both) {
                    sprite.width *= 2;
                    sprite.height *= 2;
				}
                else if(side == Side.Horizontal)
                    sprite.width *= 2;
                else
                    sprite.height *= 2;
            }
            else {
				if(_isDebug)Debug.Log(sprite.width+ " & " + sprite.height);
				if(side == Side.Both){
					// With saved values of 50x20, Both gives 100x40 whatever the sprite's current
					// size is.
					sprite.width = atlasSwitcher.saveWidth * 2;
                    sprite.height = atlasSwitcher.saveHeight * 2;
				}
                else if(side == Side.Horizontal)
                    sprite.width = atlasSwitcher.saveWidth * 2;
                else
                    sprite.height = atlasSwitcher.saveHeight * 2;
            }
        }
    }
}
