using System;
using UnityEngine;

/// <summary>
/// Store a group of star objects and contains methods to control them.
/// </summary>
[Serializable]
public class RankingStars {
    [SerializeField]
    private GameObject root;
    [SerializeField]
    private GameObject[] _stars;

    /// <summary>
    /// Sets the number of stars to display.
    /// </summary>
    /// <param name="count">Number of stars to display.</param>
    public void SetCount(int count) {
        root.SetActive(true);
        for (var i = 0; i < count; i++) {
            _stars[i].SetActive(true);
        }
    }
}
