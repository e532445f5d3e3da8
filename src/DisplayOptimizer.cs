/*
 * Shows and hides level zones around the player so that few of them are active at once. After
 * GameController raises onPostLoaded, Assign finds the player and all zone and result-zone objects
 * by tag, sorts the zones from largest x to smallest, hides everything and resets two cursors;
 * Update does nothing until that has run. Each frame the appear cursor and the disappear cursor
 * each move at most one zone along the sorted array, while result zones are toggled by vertical
 * distance alone.
 */
using UnityEngine;

public class DisplayOptimizer : MonoBehaviour
{
	public string zoneTag = "Zone";
	public string player1Tag = "Player1";
	public float appearRadius = 35;
	public float appearY = 10;
	public string resultZoneTag = "ResultZone";

	public GameObject[] zones;
	public GameObject[] resultZones;
	public Transform player1;

	public int nextToAppear, nextToDisappear;
	public int nextToAppear2;

	private bool assigned = false;

	void OnEnable()
	{
		GameController.onPostLoaded += Assign;
		GameController.onRestart += OnRestart;
	}

	private void OnDisable()
	{
		GameController.onPostLoaded -= Assign;
		GameController.onRestart -= OnRestart;
	}


	void Assign()
	{
		GameObject tmpGO = GameObject.FindWithTag(player1Tag);
		if ( tmpGO != null)
		{
			player1 = tmpGO.GetComponent<Transform>();
		}
		
		zones = GameObject.FindGameObjectsWithTag(zoneTag);
		
		//Sort descending by x to ease the update
		for(int i=0; i<zones.Length; i++)
		{
			for(int j=i+1; j<zones.Length; j++)
			{
				// Swaps whenever a later zone has a larger x, so slot i ends up with the largest
				// remaining; for example x values 5, 20, 10 become 20, 10, 5.
				if (zones[i].transform.position.x < zones[j].transform.position.x)
				{
					var tmp = zones[i];
					zones[i] = zones[j];
					zones[j] = tmp;
				}
			}
		}

		for(int i=0; i<zones.Length; i++)
		{
			zones[i].SetActive(false);
		}

		resultZones = GameObject.FindGameObjectsWithTag(resultZoneTag);
		for(int i=0; i<resultZones.Length; i++)
			resultZones[i].SetActive(false);

		// Restart, also reached through onRestart, only rewinds the cursors and leaves zone
		// visibility as it is.
		Restart ();
		assigned = true;
	}

	void Restart()
	{
		nextToAppear = 0;
		nextToDisappear = 0;
	}
	
	void OnRestart()
	{
		Restart();
	}

	// Use this for initialization
	void Start () 
	{

	}
	
	// Update is called once per frame
	void Update () 
	{
		if ( assigned == false)
			return;

		if ( player1 == null)
			return;

		//Trun on zones in front
		if ( zones.Length > 0 && (player1.position.x - zones[nextToAppear].transform.position.x) < appearRadius)
		{
			zones[nextToAppear].SetActive(true);
			// Clamped to the last index, so once it is reached that zone is re-tested every frame
			// instead of the cursor running past the array.
			nextToAppear = Mathf.Min(nextToAppear + 1, zones.Length-1);
		}
		
		//Trun off zones back
		if (zones.Length > 0 && zones[nextToDisappear].transform.position.x - player1.position.x > appearRadius)
		{
			zones[nextToDisappear].SetActive(false);
			nextToDisappear = Mathf.Min(nextToDisappear + 1, zones.Length-1);
		}	


		for(int i=0; i<resultZones.Length; i++)
		{
			if (resultZones[i].activeSelf == true)
			{
				// A result zone is shown while within appearY of the player's height and hidden
				// beyond it; SetActive is called only when that state changes.
				if (Mathf.Abs(resultZones[i].transform.position.y - player1.position.y) > appearY)
				{
					resultZones[i].SetActive(false);
				}
			}
			else
			{
				if (Mathf.Abs(resultZones[i].transform.position.y - player1.position.y) <= appearY)
				{
					resultZones[i].SetActive(true);
				}
			}
		}

	}
}
