using UnityEngine;
using UnityEngine.UI;

public class GiftCollected : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public void OnTriggerEnter(Collider other)
	{
		// Only colliders tagged "Player" collect the gift.
		if (other.gameObject.tag == "Player") 
		{
			TotalGifts.instance.UpdateGifts ();
			SoundEffect.instance.PlaySound ();
			// Removes the parent so the whole gift object goes.
			Destroy (transform.parent.gameObject);
		}
	}
}
