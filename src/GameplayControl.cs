/*
 * Runs a driving session. Awake spawns the car set chosen in PlayerPrefs and points the camera at
 * it. Start sets gift mode and the score origin, then schedules road obstacles. Update turns
 * forward travel into the distance score and live best score. Pause, game over and the
 * rewarded-video panel mute audio and slow time to almost nothing. Resume and RestartAfterReward
 * undo this, and RestartAfterReward respawns the cars at latestPostion without reloading the
 * scene.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using UnityEngine.SceneManagement;

public class GameplayControl : MonoBehaviour {
	public static GameplayControl instance;

	private bool gameOver;
	private float currentScore;
	private float playerStartingZ;
	private GameObject player;
	private GameObject cars;
	public GameObject[] chainedCars;
	public PlayerCarCamera carCamera;
	public GameObject bridge;
	public GameObject speedBreaker;
	public GameMenuManager menuManager;
	public Menu gameplayMenu;
	public Menu pauseMenu;
	public Menu gameoverMenu;
	public Menu loadingMenu;
	public Menu rewardedVide;
	public int selectedCar;
	public Text gameplayScore;
	public Text gameoverScore;
	public Text bestScore;
	public bool GiftMission;
	public bool CheckPointMission;
	public GameObject GiftTextObject;
	public GameObject gameOverText;
	public Text BestScoreDisplayGamePlay;
	public  Transform latestPostion ;
	void Start () {
		AudioListener.volume= 1f; // set volume accordingly
		Time.timeScale = 1f;
		gameOver = false;
		if(PlayerPrefs.GetInt("SelectedMode") == 1)
                    GiftMission = true;
                    else
                    GiftMission = false;
		if(GiftMission)
		{
			GiftTextObject.SetActive(true);
			gameOverText.SetActive(true);
		}
		else
		{	gameOverText.SetActive(false);
			GiftTextObject.SetActive(false);
		}
		// player comes from Awake, which runs before Start; the score is counted from this
		// starting z.
		currentScore = player.transform.position.z;
		playerStartingZ  = currentScore;	
		// Calls the spawner by name after 1 second and then every 20 seconds for the life of this
		// component.
		InvokeRepeating("InstantitateRoadObject", 1.0f, 20.0f);
	}
    void Awake()
    {

        instance = this;
        // The spawned set's child 0 is the player car, and that car's child 4 is the camera
        // anchor.
        cars = Instantiate(chainedCars[PlayerPrefs.GetInt("CurrentCar")]);

        player = cars.transform.GetChild(0).gameObject; 
		
		   carCamera.camPosition = player.transform.GetChild(4);

    }
    public void RestartAfterReward()
    {
        
        // Removes all objects tagged SpeedBreaker before the old cars are destroyed and new ones
        // spawned.
        GameObject [] RoadObjects = GameObject.FindGameObjectsWithTag ("SpeedBreaker");
        for(int i=0; i<RoadObjects.Length; i++)
                          {Destroy(RoadObjects[i]);}
	
        Destroy(cars.gameObject);
        player = null;
		
        // x is fixed at 1, while y, z and rotation come from latestPostion.
        Vector3 posToInitilize = new Vector3(1f, latestPostion.position.y , latestPostion.position.z ) ;

        cars = Instantiate(chainedCars[PlayerPrefs.GetInt("CurrentCar")],posToInitilize,latestPostion.rotation);
		player = cars.transform.GetChild(0).gameObject; 
         carCamera.camPosition = player.transform.GetChild(4);
		AudioListener.volume= 1f;
		Time.timeScale = 1f;
	    // The static broken-joint flag is cleared for the new car set.
	    ChainBreak.jointBroken = false;
		gameOver = false;

		if(PlayerPrefs.GetInt("SelectedMode") == 1)
                    GiftMission = true;
                    else
                    GiftMission = false;
		if(GiftMission)
		{
			GiftTextObject.SetActive(true);
			gameOverText.SetActive(true);
		}
		else
		{	gameOverText.SetActive(false);
			GiftTextObject.SetActive(false);
		}
		// Spawns obstacles at once instead of waiting for the next repeating call, which keeps its
		// own schedule.
		InstantitateRoadObject();
		menuManager.ChangeMenu(gameplayMenu);

       
    }
		
	/// <summary>
	/// Speed breakers and a bridge each have a one in two chance. Breakers come in 1 to 3 at 200,
	/// 230 and 260 units ahead of the player, and a bridge at 200. Each object gets the player
	/// transform for RoadObjectDestroy.
	/// </summary>
	void InstantitateRoadObject()
	{   int roadObjects = Random.Range(0,2); // 0 = spawn speedbraker ... 1 = bridge
		if(roadObjects==0)
		{
			int count = Random.Range(1,4);
			for(int i=0; i<count; i++)
				{
					GameObject instantiatedSpeedBreaker = Instantiate(speedBreaker);
					instantiatedSpeedBreaker.GetComponent<RoadObjectDestroy>().player = player.transform;
					instantiatedSpeedBreaker.transform.position = new Vector3 (instantiatedSpeedBreaker.transform.position.x,instantiatedSpeedBreaker.transform.position.y, player.transform.position.z+200f+(i*30));
				}
		}
		else
		{
			
				GameObject instantiatedBridge = Instantiate(bridge);
				instantiatedBridge.GetComponent<RoadObjectDestroy>().player = player.transform;
				instantiatedBridge.transform.position = new Vector3 (instantiatedBridge.transform.position.x,instantiatedBridge.transform.position.y, player.transform.position.z+200f);
			
		}
	}
	void Update () {

				Debug.Log ("GameOver" + gameOver);
				Debug.Log (Time.timeScale + "Time Scale");

		       if(!gameOver && player!=null)
		      		  {
		      		  	 // The score is truncated to whole metres for display, and Best is raised
		      		  	 // as soon as it is passed.
		      		  	 currentScore = player.transform.position.z - playerStartingZ;
		      		  	 gameplayScore.text = ((int)currentScore).ToString()+"m";
		      		  	 BestScoreDisplayGamePlay.text = PlayerPrefs.GetInt ("Best").ToString () + "m";
		      		  	 if(currentScore > PlayerPrefs.GetInt("Best"))
		      		  	{
		      		  		PlayerPrefs.SetInt("Best",(int)currentScore);
		      		  	}
		      		  }
		     
	}
	public void Pause()
	{
		menuManager.ChangeMenu(pauseMenu);
		AudioListener.volume= 0f; // set volume accordingly 
		// timeScale stays just above zero, so scaled timers still advance, only extremely slowly.
		Time.timeScale = 0.0000001f;
		InterstitialAdScene.instance.ShowInterstitial ();
	}
	public void Resume()
	{
		AudioListener.volume= 1f;
		Time.timeScale = 1f;
		menuManager.ChangeMenu(gameplayMenu);

	}
	public void Restart()
	{
		menuManager.ChangeMenu(loadingMenu);
		SceneManager.LoadSceneAsync(SceneManager.GetActiveScene().buildIndex);
	}
	public void Menu()
	{
		menuManager.ChangeMenu(loadingMenu);
		SceneManager.LoadSceneAsync("MainMenu");
	}
	public void CallGameOver(float wait)
	{
		// The flag lets repeated calls start only one GameOver coroutine until RestartAfterReward
		// clears it.
		if(!gameOver) 
		{
        gameOver = true;
		StartCoroutine(GameOver(wait));
		}
	}
	IEnumerator GameOver(float wait){
		yield return new  WaitForSeconds(wait);
		// With score 620 and best 480, Best becomes 620, and since 620 >= 500, CarsUnlocked is set
		// to 1 if it was below 1.
		int score = (int) currentScore;
		int best = PlayerPrefs.GetInt ("Best");
		gameoverScore.text = score.ToString () + "m";
		if (score > best) {
			PlayerPrefs.SetInt("Best", score);
			best = score;
		}
		bestScore.text = best.ToString () + "m";
		if(best >= 500 && PlayerPrefs.GetInt("CarsUnlocked") < 1)
		{
			PlayerPrefs.SetInt("CarsUnlocked",1);
		}
		menuManager.ChangeMenu(gameoverMenu);
		AudioListener.volume = 0f; // set volume accordingly 
		Time.timeScale = 0.0000001f;
		InterstitialAdScene.instance.ShowInterstitial ();
	}
	public void CallRewardVideoPanel()
	{

		
	Debug.Log("CallingRewardVideo");
	StartCoroutine(RewardVideoZone());

	}
	IEnumerator RewardVideoZone()
	{
		Debug.Log("I am here in rewardedVideo Zone");
		// Waits 2 seconds of scaled time, then shows the panel, starts StartTimer and freezes
		// play.
		yield return new  WaitForSeconds(2f);
		menuManager.ChangeMenu(rewardedVide);
		AudioListener.volume= 0f;
		StartTimer.instance.StartingTimer();
		Time.timeScale = 0.0000001f;
		Debug.Log("Hello Brother");

    }
    public void RewardVideoSkipped()
    {
	    // The coroutine waits until a later frame, so timeScale is 1 until GameOver slows it
	    // again.
	    CallGameOver(0);
	    Debug.Log("Skipped");
        Time.timeScale = 1f;
	}

	public void WatchRewardVideo()
	{
		// Stops the countdown before requesting the rewardedVideo ad placement.
		StartTimer.instance.startTimerNow = false;
		UnityAdsController.instance.ShowAd("rewardedVideo");
	}
}
