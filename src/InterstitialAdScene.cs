/*
 * Keeps the last awakened instance static and shows the video placement only when ads report it
 * ready.
 */
using UnityEngine;
using UnityEngine.Advertisements;

public class InterstitialAdScene : MonoBehaviour {
	public static InterstitialAdScene instance;

	void Awake () {
		instance = this;
	}

	public void ShowInterstitial()
	{
		if (Advertisement.IsReady ("video"))
			Advertisement.Show ("video");
	}
}
