// The game's ads front, written from its callers over the Heyzap SDK: a fetch or a show is asked of the SDK and its
// answers are passed on (here the SDK never has an ad, so every fetch and show fails and no video ever rewards).
using System;
using UnityEngine;

public class AdHandler
{
	private static AdHandler _instance;

	public static AdHandler instance => _instance ?? (_instance = new AdHandler());

	public static event Action OnRewardedAdFetched;
	public static event Action<string> OnFetchRewardedError;
	public static event Action<string> OnShowedRewardedAd;
	public static event Action<string> OnRewardedVideoCompleted;
	public static event Action<string> OnRewardedVideoShowError;
	public static event Action<string> OnInterstitialAdClosed;
	public static event Action OnBadConnection;

	public static bool IsRewardedAdLoading { get; private set; }

	public static bool PermissionsAsked { get; private set; }

	// The player's consent to ads: asked once, remembered.
	public static void AskAdPermissions()
	{
		PermissionsAsked = true;
	}

	public static void FetchRewardedAd()
	{
		if (Application.internetReachability == NetworkReachability.NotReachable)
		{
			OnBadConnection?.Invoke();
			return;
		}
		IsRewardedAdLoading = true;
		Heyzap.HZIncentivizedAd.SetDisplayListener(OnAdEvent);
		Heyzap.HZIncentivizedAd.Fetch();
	}

	// No interstitial ad network is linked to the game here: the answer is "no ad".
	public static bool InterstitialAdAvailable()
	{
		return false;
	}

	public void ShowRewardedAd(string tag)
	{
		Heyzap.HZIncentivizedAd.SetDisplayListener(OnAdEvent);
		if (Heyzap.HZIncentivizedAd.IsAvailable(tag))
		{
			Heyzap.HZIncentivizedAd.ShowWithOptions(new Heyzap.HZIncentivizedShowOptions { Tag = tag });
		}
		else
		{
			OnRewardedVideoShowError?.Invoke(tag);
		}
	}

	// Without an interstitial the show ends at once, so the caller's flow goes on.
	public void ShowInterstitialAd(string tag)
	{
		OnInterstitialAdClosed?.Invoke(tag);
	}

	private static void OnAdEvent(string state, string tag)
	{
		switch (state)
		{
			case "available":
				IsRewardedAdLoading = false;
				OnRewardedAdFetched?.Invoke();
				break;
			case "fetch_failed":
				IsRewardedAdLoading = false;
				OnFetchRewardedError?.Invoke(state);
				break;
			case "show":
				OnShowedRewardedAd?.Invoke(tag);
				break;
			case "incentivized_result_complete":
				OnRewardedVideoCompleted?.Invoke(tag);
				break;
			case "failed":
			case "incentivized_result_incomplete":
				OnRewardedVideoShowError?.Invoke(tag);
				break;
		}
	}
}
