/*
 * Saves, reads and removes a single string-to-string dictionary through DataSerializer, always
 * under the key "stage_result", so all three calls share one stored entry.
 */
using UnityEngine;
using System.Collections.Generic;

public class PendingDataController : MonoBehaviour
{
	// Use this for initialization
	void Start ()
	{
	
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}
	
	public void SavePendingResult (Dictionary<string, string> _dictionary)
	{
		DataSerializer.Serialize("stage_result", _dictionary);
	}
	
	public Dictionary<string, string> GetPendingResult ()
	{
		return DataSerializer.Deserialize("stage_result");
	}
	
	public void RemovePendingResult ()
	{
		DataSerializer.Remove("stage_result");
	}
}
