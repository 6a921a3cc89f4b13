/*
 * Handles a joint on this object breaking by ending the run once: it records the player's
 * transform, plays a random break clip, shows the break effect for 5 seconds, then opens the
 * reward video panel if a video is available or calls game over after 3 seconds.
 */
using UnityEngine;

public class ChainBreak : MonoBehaviour
{
    AudioSource myAudio;
    public GameObject breakP;
    public AudioClip[] breakSound;
    /// <summary>
    /// Static, so shared by every ChainBreak: after the first break, later ones return early until
    /// a Start resets it.
    /// </summary>
    public static bool jointBroken;
    public static ChainBreak instance;

    void Awake()
    {
        instance = this;
        myAudio = GetComponent<AudioSource>();
    }
    private void Start()
    {
        jointBroken = false;
    }
    void OnJointBreak(float breakForce)
    {
        Debug.LogError("Chain Break " + gameObject.name);
        if (jointBroken == true)
            return;
        Debug.LogError("OnJointBreak");
        jointBroken = true;
        GameObject player = GameObject.FindGameObjectWithTag("Player");
        GameplayControl.instance.latestPostion = player.transform;
        myAudio.PlayOneShot(breakSound[Random.Range(0, breakSound.Length)]);
        if (breakP.activeInHierarchy == true)
            breakP.SetActive(false);
        breakP.SetActive(true);
        Invoke("TurnOff", 5f);
        if (UnityAdsController.instance.CheckForRewardVideo())
        {
            Debug.Log("I am here");
            GameplayControl.instance.CallRewardVideoPanel();
        }
        else
        {
            GameplayControl.instance.CallGameOver(3f);
        }

    }
    void TurnOff()
    {
        breakP.SetActive(false);
    }
}
