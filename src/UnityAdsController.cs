using UnityEngine;
using UnityEngine.Advertisements;

/// <summary>
/// Initialises the ads SDK and hands the rewarded ad's result back to the game.
/// </summary>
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
