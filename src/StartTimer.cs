using UnityEngine;
using UnityEngine.UI;

// Counts in unscaled time, since the game is near-frozen under the reward panel.
public class StartTimer : MonoBehaviour {
	public static StartTimer instance;
	public bool startTimerNow;
	public Text timerText;
	public float timerSeconds = 5f;
	private float timeLeft;

	void Awake () {
		instance = this;
	}

	public void StartingTimer()
	{
		timeLeft = timerSeconds;
		startTimerNow = true;
	}

	void Update () {
		if (!startTimerNow)
			return;
		timeLeft -= Time.unscaledDeltaTime;
		timerText.text = Mathf.CeilToInt (timeLeft).ToString ();
		if (timeLeft <= 0)
		{
			startTimerNow = false;
			GameplayControl.instance.RewardVideoSkipped ();
		}
	}
}
