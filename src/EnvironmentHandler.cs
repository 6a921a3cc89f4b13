/*
 * Keeps a ring of startingPieces + 1 copies of the chosen environment prefab laid end to end along
 * offset. It moves the piece the player has just left to the front as the player advances. Start
 * takes the prefab from TotalEnvironments and calls Init, which fills the ring. MovePiece is then
 * called by EnvironmentTrigger with the root name of the piece entered. The static instance exists
 * only while this component is enabled. currentNumber indexes the next piece to move, and
 * numberForDistance is the slot number that piece lands on.
 */
using UnityEngine;

public class EnvironmentHandler : MonoBehaviour {
	public static EnvironmentHandler instance;
	public GameObject prefab;
	public Vector3 offset;
	private int currentNumber;
	private int numberForDistance;
	public int startingPieces = 5;
	public bool assignLightmap;

	private GameObject[] environment;

	private GameObject insEnvironment;
	public GameObject insPoint;

	void OnEnable()
    {
		instance = this;
    }
	
	private void OnDisable()
    {
		instance = null;
    }
	
	void Start ()
    {
		TotalEnvironments.instance.SelectedEnvironment();
		prefab = TotalEnvironments.instance.Environments[TotalEnvironments.instance.selectedEnvironment];
		Init();
	}

	public void Init()
	{
		insEnvironment = Instantiate(prefab,insPoint.transform.position,insPoint.transform.rotation);
		currentNumber = 0;
		numberForDistance = startingPieces;
		// Index 0 holds the piece at insPoint and indices 1 to startingPieces hold the rest, so
		// startingPieces = 5 gives six slots, Environment0 to Environment5.
		environment = new GameObject[startingPieces + 1];
		environment[0] = insEnvironment;
		environment [0].name = "Environment0";
		// Lightmap index and scale-offset are read from the prefab's renderers and copied onto
		// each copy by child order, so copies reuse the prefab's baked lightmap data.
		if (assignLightmap) {
			Renderer[] renderers = prefab.GetComponentsInChildren<Renderer> ();
			int[] previousLightmapIndex = new int[renderers.Length];
			Vector4[] previousOffset = new Vector4[renderers.Length];

			for (int i = 0; i < renderers.Length; i++) {
				previousLightmapIndex [i] = renderers [i].lightmapIndex;
				previousOffset [i] = renderers [i].lightmapScaleOffset;
			}
			GameObject newEnvironment;
			for (int i = 1; i < startingPieces + 1; i++) {
				// Piece i sits at i times offset, so offset.z = 100 puts Environment3 at z = 300.
				newEnvironment = Instantiate (prefab, new Vector3 (i * offset.x, i * offset.y, i * offset.z), Quaternion.identity);

				environment [i] = newEnvironment;
				environment [i].name = "Environment" + i;

				renderers = newEnvironment.GetComponentsInChildren<Renderer> ();
				for (int j = 0; j < previousLightmapIndex.Length; j++) {
					renderers [j].lightmapIndex = previousLightmapIndex [j];
					renderers [j].lightmapScaleOffset = previousOffset [j];
				}
				newEnvironment.SetActive (true);
			}
		} else {
			GameObject newEnvironment;
			for(int i =1; i<startingPieces + 1; i++)
			{
				newEnvironment = Instantiate(prefab,new Vector3(i*offset.x,i*offset.y,i*offset.z),Quaternion.identity);

				environment[i] = newEnvironment;
				environment[i].name = "Environment" +i;
			newEnvironment.SetActive (true);
			}
		}

	}
	public void MovePiece(string name)
	{
		bool CheckForMove = false;
		// A move happens only on entering the piece after currentNumber, or piece 0 once
		// currentNumber is the last index, so re-entering or skipping pieces moves nothing.
		for(int i= 0; i<= startingPieces; i++)
		{
			if(name == "Environment" +i)
			{
				 if(i==currentNumber +1)
                      CheckForMove = true;
                if(i==0 && currentNumber == startingPieces)
                      CheckForMove = true;		
		
			}
		}
		if(CheckForMove)
		{
			// numberForDistance starts at startingPieces, so with 5 pieces and offset.z = 100 the
			// first move puts piece 0 at z = 600, just past the last piece; x and y stay.
			numberForDistance++;
			Transform checkpointPos = environment[currentNumber].transform;
			checkpointPos.position = new Vector3(checkpointPos.position.x,checkpointPos.position.y,numberForDistance * offset.z);
			if(PlayerPrefs.GetInt("SelectedMode") == 1)
			{
				environment[currentNumber].transform.GetComponentInChildren<InstantiatingGifts>().DeleteGifts();
			}
			currentNumber++;

			// Wraps after the last index, so the pieces are recycled in a fixed cycle.
			if(currentNumber > startingPieces)
			{
				currentNumber = 0;
			}
		}
	}
}
