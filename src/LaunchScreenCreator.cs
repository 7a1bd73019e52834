/*
 * A single scene-wide holder that creates the launch screen under a set parent and destroys it
 * again through the LaunchScreen singleton.
 */
using UnityEngine;

public class LaunchScreenCreator : MonoBehaviour
{
    public static LaunchScreenCreator Instance;

    [SerializeField] private LaunchScreen _launchScreenPrefab;
    [SerializeField] private Transform _launchScreenParent;
    
    private void Awake() 
    {
        // The first instance to wake is kept, and any later copy destroys its whole GameObject at
        // once.
        if (Instance != null) {
            DestroyImmediate(this.gameObject);
            return;
        }

        Instance = this;
    }

    public void InstantiateLaunchScreen()
    {
        // Keeps the world position while parenting, then resets the local scale to one.
        var launchScreen = Instantiate(_launchScreenPrefab, _launchScreenParent, true);
        launchScreen.transform.localScale = new Vector3(1, 1, 1);
    }

    public void DestroyLaunchScreen()
    {
        // Does nothing when no launch screen exists.
        if (!LaunchScreen.Instance)
        {
            return;
        }
        
        Destroy(LaunchScreen.Instance.gameObject);
    }
}
