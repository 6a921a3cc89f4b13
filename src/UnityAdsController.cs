/*
 * Initialises ads on Start, reports whether rewardedVideo is ready and shows a placement; a
 * finished view calls RestartAfterReward on GameplayControl, and any other result, failed shows
 * included, calls RewardVideoSkipped.
 */
using UnityEngine;
using UnityEngine.Advertisements;

public class UnityAdsController : MonoBehaviour {
	public static UnityAdsController instance;
	public string gameId;

	void Awake () {
		instance = this;
	}

	void Start () {
		Advertisement.Initialize (gameId);
	}

	public bool CheckForRewardVideo()
	{
		return Advertisement.IsReady ("rewardedVideo");
	}

	public void ShowAd(string placement)
	{
		Advertisement.Show (placement, new ShowOptions { resultCallback = HandleShowResult });
	}

	void HandleShowResult(ShowResult result)
	{
		if (result == ShowResult.Finished)
			GameplayControl.instance.RestartAfterReward ();
		else
			GameplayControl.instance.RewardVideoSkipped ();
	}
}
