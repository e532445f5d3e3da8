/*
 * Shows a microphone name, records two seconds at 44100 Hz from it, boosts the recording and plays
 * it back through the attached AudioSource.
 */
using UnityEngine;

public class AudioRecorder : MonoBehaviour {
	public UILabel device;
	// Use this for initialization
	void Start () {
		// The label ends with the last device listed; with none, it keeps its text.
		foreach(string s in Microphone.devices)  
			{   
		       device.text = s;
		       Debug.Log("Name: " + s);  
   			}  
	}
	
	// Update is called once per frame
	void Update () {
		
	}

	void OnRecord()  
	{  
		audio.clip= Microphone.Start(device.text, false, 2, 44100);         
	}  
	  
  
	void OnStop()  
	{     
		Microphone.End(device.text);  
		// Nothing was recorded yet.
		if (audio.clip == null) return;
		float[] samples = new float[audio.clip.samples *audio.clip.channels];  
		audio.clip.GetData(samples, 0);  
		for (int i = 0; i < samples.Length; i++) {  
			// Amplifies each sample tenfold; values past ±1 are not clamped here.
			samples[i] = samples[i]*10;  
		}  
		
		audio.clip.SetData(samples, 0);  
	} 

	void OnPlay()  
	{  
		audio.Play(); 
	}
}
