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

	private const string PermissionsAskedKey = "AdPermissionsAsked";

	public static bool PermissionsAsked => PlayerPrefs.GetInt(PermissionsAskedKey, 0) == 1;

	// The player's consent to ads: asked once, remembered (across starts).
	public static void AskAdPermissions()
	{
		if (PermissionsAsked)
		{
			return;
		}
		PlayerPrefs.SetInt(PermissionsAskedKey, 1);
		PlayerPrefs.Save();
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

	public static bool InterstitialAdAvailable()
	{
		return Heyzap.HZInterstitialAd.IsAvailable();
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

	// A shown interstitial, or one that could not be shown, ends in OnInterstitialAdClosed, so the caller's flow goes on.
	public void ShowInterstitialAd(string tag)
	{
		Heyzap.HZInterstitialAd.SetDisplayListener(OnInterstitialEvent);
		Heyzap.HZInterstitialAd.ShowWithOptions(new Heyzap.HZShowOptions { Tag = tag });
	}

	private static void OnInterstitialEvent(string state, string tag)
	{
		if (state == "hide" || state == "failed")
		{
			OnInterstitialAdClosed?.Invoke(tag);
		}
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
