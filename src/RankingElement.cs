using UnityEngine;

public class RankingElement : GenericRankingElement {
    private const int StarsPerLevel = 5;

    [SerializeField]
    private RankingStars[] _starLevels;

    public override void Init(APIJSON.RANKING.RankedPlayer rankedPlayer, EventDelegate.Callback action) {
        base.Init(rankedPlayer, action);
        SetStars(rankedPlayer.stars);
    }

    private void SetStars(int stars) {
        int level = Mathf.FloorToInt((float)stars / StarsPerLevel);
        int starsToSet = stars % StarsPerLevel;

        //When stars is a multiple of StarsPerLevel, we need to set the previous level with 5 stars.
        if (starsToSet == 0 && level > 0) {
            starsToSet = 5;
            level--;
        }

        _starLevels[level].SetCount(starsToSet);
    }
}
