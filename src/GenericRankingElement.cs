/*
 * Fills one ranking row from a ranked-player record: Init stores the record, writes the formatted
 * rank and airline name, adds the click callback, then sets the money labels and the row styling.
 * The stored player lets the list that owns the row find it by airline id afterwards.
 */
using UnityEngine;

public class GenericRankingElement : ListElement {
    [SerializeField]
    private UILabel _rank;
    [SerializeField]
    private UILabel _name;
    [SerializeField]
    private UILabel _structuralProfitLabel;
    [SerializeField]
    private UILabel _valorisationLabel;
    [SerializeField]
    private UIButton _button;
    [SerializeField]
    private GameObject _myCompanyFrame;
    [SerializeField]
    private GameObject _background;

    public APIJSON.RANKING.RankedPlayer player { get; private set; }

    public virtual void Init(APIJSON.RANKING.RankedPlayer rankedPlayer, EventDelegate.Callback action) {
        player = rankedPlayer;
        _rank.text = AMTools.FormatNumberWithSeparator(rankedPlayer.rank);
        _name.text = rankedPlayer.airline.name;
        _button.onClick.Add(new EventDelegate(action));
        SetRankType(rankedPlayer);
        SetLayout(rankedPlayer);
    }

    private void SetLayout(APIJSON.RANKING.RankedPlayer rankedPlayer) {
        // The background shows only on even ranks, which alternates the rows: rank 4 is shaded,
        // rank 5 is not.
        _background.SetActive(rankedPlayer.rank % 2 == 0);

        // Highlights the row of the logged-in player's own airline by comparing airline ids.
        _myCompanyFrame.SetActive(rankedPlayer.airline.id == API_AM_Info._id_player);
    }

    /// <summary>
    /// Sets the valorization and structural profit labels.
    /// </summary>
    /// <param name="rankedPlayer">Ranked player.</param>
    private void SetRankType(APIJSON.RANKING.RankedPlayer rankedPlayer) {
        _valorisationLabel.text = AMTools.AddCurrencyAndFormat(rankedPlayer.valorization);
        _structuralProfitLabel.text = AMTools.AddCurrencyAndFormat(rankedPlayer.structuralProfit);
    }
}
