/*
 * Shows a player's profile badge: an avatar sprite, an outer ring coloured by level and a row of
 * stars. Initialize turns a star count into a level of five stars each, picks the ring sprite from
 * that level, and shows the one PlayerStarsLayout whose StarAmount equals the stars left within
 * the level, tinted bronze, silver or gold. The avatar id is read from the picture string and
 * looked up in the Avatars table. When enabled, the component waits for one OnPlayerAirlineUpdated
 * event and then initializes itself from AirlineInfo.
 */
using System;
using Firebase.Crashlytics;
using UnityEngine;
using static AM; // AM is the API root class

public class ProfilePicture : MonoBehaviour
{
    public UISprite PlayerAvatarUISprite;
    public UISprite OuterCircleUISprite;
    /// <summary>
    /// Each entry is a star group for one count within a level; SetPlayerStarsLayout enables only
    /// the entry matching the current count and disables the rest.
    /// </summary>
    public PlayerStarsLayout[] PlayerStarsLayout;
    public const string BronzeStarSpriteName = "Common_Star_Bronze";
    public const string SilverStarSpriteName = "Common_Star_Silver";
    public const string GoldStarSpriteName = "Common_Star_Gold";
    public const string BronzeOuterCircleSpriteName = "OuterCircle_bronze";
    public const string SilverOuterCircleSpriteName = "OuterCircle_silver";
    public const string GoldOuterCircleSpriteName = "OuterCircle_gold";

    /// <summary>
    /// Lookup is by IdAvatar, not by array position, so the order of entries does not affect
    /// SetAvatarSprite.
    /// </summary>
    public static readonly Avatar[] Avatars =
    {
        new Avatar {IdAvatar = 2, CircledAvatarSpriteName = "selection_perso01"},
        new Avatar {IdAvatar = 3, CircledAvatarSpriteName = "selection_perso02"},
        new Avatar {IdAvatar = 4, CircledAvatarSpriteName = "selection_perso03"},
        new Avatar {IdAvatar = 1, CircledAvatarSpriteName = "selection_perso04"},
        new Avatar {IdAvatar = 11, CircledAvatarSpriteName = "selection_perso05"},
        new Avatar {IdAvatar = 10, CircledAvatarSpriteName = "selection_perso06"},
        new Avatar {IdAvatar = 9, CircledAvatarSpriteName = "selection_perso07"},
        new Avatar {IdAvatar = 7, CircledAvatarSpriteName = "selection_perso08"},
        new Avatar {IdAvatar = 6, CircledAvatarSpriteName = "selection_perso09"},
        new Avatar {IdAvatar = 5, CircledAvatarSpriteName = "selection_perso10"}
    };

    /// <summary>
    /// Static, so every ProfilePicture sees the count last passed to SetPlayerStarsLayout by any
    /// instance.
    /// </summary>
    public static int Stars;

    void OnEnable()
    {
        AirlineInfo.OnPlayerAirlineUpdated += AirlineOnAirlineInfoRequestFinished;
    }

    private void AirlineOnAirlineInfoRequestFinished(APIJSON.AIRLINE.Airline json)
    {
        // Unsubscribing here makes the handler run once per OnEnable; a later airline update does
        // not refresh this badge unless the component is enabled again.
        AirlineInfo.OnPlayerAirlineUpdated -= AirlineOnAirlineInfoRequestFinished;
        Initialize(AirlineInfo.Stars, AirlineInfo.ProfilePicture);
    }

    public void Initialize(int stars, string profilePicture)
    {
        // Five stars make one level, rounded up: 7 stars gives 7 / 5f = 1.4, so level 2 and a
        // silver ring; 0 stars gives level 0, which no switch below handles.
        var playerLevel = Mathf.CeilToInt(stars / 5f);
        SetOuterCircleSprite(playerLevel);
        SetPlayerStarsLayout(stars, playerLevel);
        // The id is the integer after the first six characters; a value whose tail is "10" gives
        // id 10, shown as selection_perso06. Values of six characters or fewer fall back to id 1.
        int avatarId = profilePicture.Length > 6 ? int.Parse(profilePicture.Substring(6)) : 1;
        SetAvatarSprite(avatarId);
        // The substring is repeated only to send a Crashlytics report when the value is too short;
        // its result is discarded.
        try
        {
            profilePicture.Substring(6);
        }
        catch (Exception e)
        {
            Crashlytics.LogException(new AvatarCustomException("The profile picture value <" + profilePicture + "> is too short and can't be Substring",e));
        }
    }

    void SetOuterCircleSprite(int playerLevel)
    {
        // Levels other than 1 to 3 leave the ring sprite as it was.
        switch (playerLevel)
        {
            case 1:
                OuterCircleUISprite.spriteName = BronzeOuterCircleSpriteName;
                break;
            case 2:
                OuterCircleUISprite.spriteName = SilverOuterCircleSpriteName;
                break;
            case 3:
                OuterCircleUISprite.spriteName = GoldOuterCircleSpriteName;
                break;

        }
    }

    void SetAvatarSprite(int playerPictureId)
    {
        // The loop has no break, so every entry with a matching id is applied; with no match the
        // avatar sprite is left unchanged.
        foreach (var avatar in Avatars)
        {
            if (avatar.IdAvatar == playerPictureId)
            {
                PlayerAvatarUISprite.spriteName = avatar.CircledAvatarSpriteName;
                // A sprite with no atlas gets HDAtlasSwitcher.ForceUpdate on the same object after
                // the name is set.
                if (PlayerAvatarUISprite.atlas == null)
                    PlayerAvatarUISprite.GetComponent<HDAtlasSwitcher>().ForceUpdate();
            }
        }
    }

    void SetPlayerStarsLayout(int playerStars, int currentStarLevel)
    {
        Stars = playerStars;
        // The count within the level: 12 stars at level 3 gives 12 - 10 = 2, and 7 stars at level
        // 2 gives 2. Unhandled levels keep 0.
        int adjustedCurrentStarValue = 0;

        switch (currentStarLevel)
        {
            case 3:
                adjustedCurrentStarValue = playerStars - 10;
                break;
            case 2:
                adjustedCurrentStarValue = playerStars - 5;
                break;
            case 1:
                adjustedCurrentStarValue = playerStars;
                break;
        }

        foreach (var starsLayout in PlayerStarsLayout)
        {
            // Only groups whose StarAmount equals the adjusted count stay visible, so showing 2 of
            // 5 stars needs a layout entry with StarAmount 2.
            if (starsLayout.StarAmount != adjustedCurrentStarValue)
            {
               starsLayout.Disable();
                continue;
            }

            starsLayout.Enable();

            switch (currentStarLevel)
            {
                case 3:
                    starsLayout.SetStarLevel(global::PlayerStarsLayout.StarLevel.Gold);
                    break;
                case 2:
                    starsLayout.SetStarLevel(global::PlayerStarsLayout.StarLevel.Silver);
                    break;
                case 1:
                    starsLayout.SetStarLevel(global::PlayerStarsLayout.StarLevel.Bronze);
                    break;
            }
        }

    }
}

/// <summary>
/// Serializable so groups can be set in the inspector; each holds the parent object that shows or
/// hides the group and the star sprites it colours.
/// </summary>
[Serializable]
public class PlayerStarsLayout
{
    public int StarAmount;
    public GameObject StarsParent;
    public UISprite[] StarsSprites;

    public enum StarLevel
    {
        Gold,
        Silver,
        Bronze
    }

    /// <summary>
    /// Every sprite in the group gets the same star sprite, chosen by the level.
    /// </summary>
    public void SetStarLevel(StarLevel starLevel)
    {
        foreach (var star in StarsSprites)
        {
            switch (starLevel)
            {
                case StarLevel.Bronze:
                    star.spriteName = ProfilePicture.BronzeStarSpriteName;
                    break;
                case StarLevel.Silver:
                    star.spriteName = ProfilePicture.SilverStarSpriteName;
                    break;
                case StarLevel.Gold:
                    star.spriteName = ProfilePicture.GoldStarSpriteName;
                    break;
            }
        }
    }

    public void Enable()
    {
        StarsParent.SetActive(true);
    }

    public void Disable()
    {
        StarsParent.SetActive(false);
    }
}

/// <summary>
/// Pairs an avatar id with the sprite name shown inside the circle.
/// </summary>
[Serializable]
public class Avatar
{
    public int IdAvatar;
    public string CircledAvatarSpriteName;
}
