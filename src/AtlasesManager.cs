/*
 * Keeps one persistent instance that holds the UI atlases and, on first wake, tells each atlas's
 * RefAtlasTool to start loading.
 */
using UnityEngine;

public class AtlasesManager : MonoBehaviour
{
    public UIAtlas[] atlases;
    public static AtlasesManager Instance;

    void Awake()
    {
        // A second copy destroys its whole GameObject and returns before it touches the shared
        // atlas count or starts any loading.
        if (AtlasesManager.Instance != null)
        {
            DestroyImmediate(this.gameObject);
            return;
        }
        DontDestroyOnLoad(this.gameObject);
        AtlasesManager.Instance = this;
        RefAtlasTool.MaxAtlas = this.atlases.Length;
        UIAtlas[] atlases = this.atlases;
        for (int i = 0; i < atlases.Length; i++)
        {
            atlases[i].GetComponent<RefAtlasTool>().StartLoading();
        }
    }

    public static UIAtlas[] GetAtlases()
    {
        return AtlasesManager.Instance.atlases;
    }
}
