/*
 * When the HD flag is set, replaces this widget's texture with the asset of the same name from the
 * "texturehd" bundle. Awake records the current texture name and starts a coroutine. The coroutine
 * waits for the bundle system, loads the texture, assigns it, doubles the border once for sliced
 * or tiled widgets, then marks the widget changed. Reload repeats the whole sequence.
 */
using UnityEngine;
using System.Collections;

public class TextureHD : MonoBehaviour
{
    private UITexture texture;
    private Texture2D texture2D;
    private string textureName;

    public string path = "UITexture";
    private string assetBundleName = "texturehd";
    private bool borderDoubled = false;

    void Awake()
    {
        texture = this.GetComponent<UITexture>();
        if (texture.mainTexture != null)
        {
            textureName = texture.mainTexture.name;
        }

        if (AMTools.isHD)
        {
            StartCoroutine( LoadAsset());
        }
    }

    private IEnumerator LoadAsset()
    {
        // Polls once per frame until the bundle system is initialized.
        while (!LoadingScreen.BundleInitialized)
        {
            yield return false;
        }

        // The current texture's name is the lookup key, so nothing can be loaded without it.
        if (texture.mainTexture == null)
        {
            yield break;
        }
        AssetBundles.AssetBundleLoadAssetOperation request = AssetBundles.AssetBundleManager.LoadAssetAsync(assetBundleName, new AssetBundles.AssetData(texture.mainTexture.name, "Texture"));
        yield return request;
        
        texture2D = request.GetAsset<Texture>() as Texture2D;
        if (texture2D != null)
        {
            texture.mainTexture = texture2D;

            if (AMTools.isHD)
            {
                Rect newUvRect = new Rect(texture.uvRect.x , texture.uvRect.y, texture.uvRect.width, texture.uvRect.height);
                texture.uvRect = newUvRect;

                // The flag lasts across Reload calls, so a border of 8 becomes 16 once and never
                // 32.
                if (!borderDoubled && (texture.type == UIBasicSprite.Type.Sliced || texture.type == UIBasicSprite.Type.Tiled))
                {
                    texture.border *= 2;
                    borderDoubled = true;
                }
            }
        }
        // Runs even when no texture came back.
        texture.MarkAsChanged();
    }

    public void Reload()
    {
        Awake();
    }
}
