/*
 * Fills one row of a ranking list from a RankedPlayer: rank, airline name, two dollar amounts
 * formatted by AMTools, and a row of tier-coloured stars. Init must run before the link button is
 * clicked, because the click handler reads the stored player to open a company info popup for its
 * airline.
 */
using UnityEngine;
using System.Collections;
using APIJSON.RANKING;

public class RankedPlayerBehaviour : MonoBehaviour {

    public  UILabel rankLabel;
    public  UILabel airlineLabel;
    public  UILabel marketValueLabel;
    public  UILabel TSLabel;
    public  UISprite[] stars;
    public  UIButton airlineLinkButton;

    public GameObject backgroundHighlight;

    public RankedPlayer myRankedPlayer;
    public void Init(RankedPlayer rankedPlayer)
    {
        myRankedPlayer = rankedPlayer;
        gameObject.name = myRankedPlayer.rank.ToString();

        rankLabel.text = myRankedPlayer.rank.ToString();
        airlineLabel.text = myRankedPlayer.airline.name;

        marketValueLabel.text = AMTools.FormatNumberWithSpace(myRankedPlayer.valorization, true, true) + " $";
        TSLabel.text = AMTools.FormatNumberWithSpace(myRankedPlayer.structuralProfit, true, true) + " $";

        // Blank every slot first so that slots beyond the number filled below show nothing.
        for (int i = 0; i < stars.Length; i++)
            stars[i].spriteName = string.Empty;

        // Each five stars make one tier (0 bronze, 1 silver, 2 gold), and the remainder is the
        // number of stars shown; for example, 7 gives tier 1 with 2 silver stars.
        float rank = (float)myRankedPlayer.stars / 5.0f;
        int RankClass = Mathf.FloorToInt(rank);
        int modulo = myRankedPlayer.stars % 5;
        // An exact multiple shows a full row of the lower tier, so 10 gives tier 1 with 5 silver
        // stars. A tier outside 0 to 2 leaves every sprite blank.
        if (modulo == 0)
        {
            modulo = 5;
            RankClass--;
        }

        for (int i = 0; i < modulo; i++)
        {
            switch (RankClass)
            {
                case 0:
                    stars[i].spriteName = "bronzeStar_small";
                    stars[i].atlas = AMTools.GetAtlasForSprite(stars[i].spriteName);
                    break;
                case 1:
                    stars[i].spriteName = "silverStar_small";
                    stars[i].atlas = AMTools.GetAtlasForSprite(stars[i].spriteName);
                    break;
                case 2:
                    stars[i].spriteName = "goldStar_small";
                    stars[i].atlas = AMTools.GetAtlasForSprite(stars[i].spriteName);
                    break;
            }
        }

        EventDelegate.Add(airlineLinkButton.onClick, HandleCallback);

        if (rankedPlayer.airline.id == API_AM_Info._id_player)
            this.backgroundHighlight.SetActive(true);
    }

    void HandleCallback()
    {
        Hashtable myHash = new Hashtable();
        // The popup receives the airline id under the key "id".
        myHash.Add("id", myRankedPlayer.airline.id);
        AMPopupManager.instance.OpenPopupWithParams("Company Infos", myHash, false);
    }
}
