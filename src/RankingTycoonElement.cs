/*
 * Converts a season ranking record into the generic ranked-player shape, copying the rank, money
 * figures, stars and airline fields, then reuses the base row setup. The rank is also kept on this
 * type for the list's custom sort.
 */
using UnityEngine;

public class RankingTycoonElement : GenericRankingElement {
    public int Rank { get; private set; }

    internal void Init(APIJSON.RANKINGTYCOONSEASON.RankedPlayer rankedTycoonPlayer, EventDelegate.Callback action) {
        APIJSON.RANKING.RankedPlayer rankedPlayer = new APIJSON.RANKING.RankedPlayer() {
            rank = rankedTycoonPlayer.rank,
            valorization = rankedTycoonPlayer.valorization,
            structuralProfit = rankedTycoonPlayer.structuralprofit,
            stars = rankedTycoonPlayer.stars
        };
        // Exposed here because the sorting comparator reads Rank directly from this type.
        Rank = rankedPlayer.rank;

        rankedPlayer.airline = new APIJSON.RANKING.Airline() {
            id = rankedTycoonPlayer.airline.id,
            name = rankedTycoonPlayer.airline.name,
            isBannedName = rankedTycoonPlayer.airline.isBannedName,
            isFromSameAlliance = rankedTycoonPlayer.airline.isFromSameAlliance
        };

        base.Init(rankedPlayer, action);
    }
}
