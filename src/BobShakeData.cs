/*
 * Maps a count of bounced obstacles to a shake setting, alongside shared direction force and
 * vibrato values.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Scriptables/Bob/ShakeData")]
public class BobShakeData : ScriptableObject
{
    [System.Serializable]
    public class ShakeInfo
    {
        public int ObstaclesBouncedThreshold;
        public float Diviser;
    }

    public int DirectionForce = 25;
    public int Vibrato = 80;
    public ShakeInfo[] ShakeInfoList;

    /// <summary>
    /// Scans from the end and returns the last entry whose threshold is at most nObstacles, or null
    /// if none qualifies; with thresholds 0, 5, 10 and nObstacles 7 it returns the entry at index
    /// 1.
    /// </summary>
    public ShakeInfo GetShakeInfo(int nObstacles)
    {
        for (int i = ShakeInfoList.Length - 1; i >= 0; i--)
        {
            if (ShakeInfoList[i].ObstaclesBouncedThreshold <= nObstacles)
            {
                return ShakeInfoList[i];
            }
        }
        return null;
    }
}
