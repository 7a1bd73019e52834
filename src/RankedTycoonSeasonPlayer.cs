/*
 * Fills one row of a season's tycoon ranking from a ranked player: rank, airline name, market
 * value and structural-profit labels, a reward block through the attached RankReward, a row of
 * tier-coloured stars and an alternating background. Clicking the airline link button opens that
 * airline's company info popup, using the player stored by Init.
 */
using UnityEngine;
using System;
using System.Collections;

public class RankedTycoonSeasonPlayer : MonoBehaviour
{
    public UILabel rankLabel;
    public UILabel airlineLabel;
    public UILabel marketValueLabel;
    public UILabel TSLabel;
    public UISprite[] stars; 
    public UIButton airlineLinkButton;
    public UISprite background;
    public GameObject rewards;

    /// <summary>
    /// Set by Init and read later by HandleCallback, so the click only works once Init has run.
    /// </summary>
    public APIJSON.RANKINGTYCOONSEASON.RankedPlayer myRankedPlayer;

    public void Init(APIJSON.RANKINGTYCOONSEASON.RankedPlayer rankedPlayer, APIJSON.RANKINGTYCOONSEASON.Badge[] badges)
    {
        this.myRankedPlayer = rankedPlayer;
        gameObject.name = myRankedPlayer.rank.ToString();
        rankLabel.text = myRankedPlayer.rank.ToString();
        airlineLabel.text = myRankedPlayer.airline.name;
        marketValueLabel.text = (AMTools.FormatNumberWithSeparator(myRankedPlayer.valorization, true, true)) + " :dollar:";
        TSLabel.text = (AMTools.FormatNumberWithSeparator(myRankedPlayer.structuralprofit, true, true)) + " :dollar:";
        // Picks the badge whose id matches the airline's gained badgeId; Array.Find returns null
        // when none matches, and that null is passed on as is.
        APIJSON.RANKINGTYCOONSEASON.Badge badge = Array.Find(badges, x => myRankedPlayer.airline.gains.badgeId == x.id);
        // The player's own rank is passed as both ends of the range.
        GetComponent<RankReward>().Init(badge, myRankedPlayer.airline.gains, rankedPlayer.rank, rankedPlayer.rank);
        
        // Clears every star first, so stars past the count set below stay blank.
        for (int i = 0; i < stars.Length; i++)
        {
            stars[i].spriteName = string.Empty;
        }

        // The star total is split into a tier (0 bronze, 1 silver, 2 gold) and a count within it:
        // 7 stars gives tier 1 and count 2, so two silver stars.
        int starIndex = Mathf.FloorToInt(myRankedPlayer.stars / 5f);
        int starCount = myRankedPlayer.stars % 5;

        // An exact multiple of five means a full lower tier rather than zero stars of the next
        // one: 10 gives tier 1 and count 5, so five silver stars. The stars array needs at least
        // five sprites for this.
        if (starCount == 0)
        {
            starCount = 5;
            starIndex--;
        }

        for (int i = 0; i < starCount; i++)
        {
            // A tier outside 0 to 2 matches no case and leaves the stars blank.
            switch (starIndex)
            {
                case 0:
                    stars[i].spriteName = "Common_Star_Bronze"; stars[i].atlas = AMTools.GetAtlasForSprite(stars[i].spriteName); break;
                case 1:
                    stars[i].spriteName = "Common_Star_Silver"; stars[i].atlas = AMTools.GetAtlasForSprite(stars[i].spriteName); break;
                case 2:
                    stars[i].spriteName = "Common_Star_Gold"; stars[i].atlas = AMTools.GetAtlasForSprite(stars[i].spriteName); break;
            }
        }

        EventDelegate.Add(airlineLinkButton.onClick, HandleCallback);

        // Even ranks get the darker blue and odd ranks the lighter one, which makes striped rows.
        if (rankedPlayer.rank % 2 == 0)
            background.color = new Color(0.784f, 0.874f, 1f, 1f);
        else
            background.color = new Color(0.894f, 0.941f, 1f, 1f);


    }
    private void HandleCallback()
    {
        // Passes the airline id under the key "id" to the company info popup.
        Hashtable ht = new Hashtable();
        ht.Add("id", myRankedPlayer.airline.id);
        PopupOpener.HashOpenCompanyInfos(ht);
    }
}
