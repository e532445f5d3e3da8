using UnityEngine;

public class Bgm : MonoBehaviour 
{
	public float accumulatedTime;
	private bool destroying;

	private Fade fadeType;
	private readonly float volumeMax = 1.0f;
	private float step = 1.0f;
	private float start;
	private float end;
	private float progress;
	
	void Awake()
	{
		// Keeps the music alive across scene loads.
		DontDestroyOnLoad(this);
	}

	void Start () 
	{
		
	}
	
	void Update () 
	{
		//fade control
		if (accumulatedTime > 0f)
		{
			accumulatedTime -= Time.deltaTime;
			progress += step * Time.deltaTime;
			audio.volume = Mathf.Lerp (start,end,progress);			
		}
		
		if (destroying && accumulatedTime <= 0)
		{
			Destroy(gameObject);
		}
	}

	public void FadeNow(float timer, Fade _fadeType, bool _destroy=false)
	{
		accumulatedTime = timer;
		fadeType = _fadeType;
		
		start = (fadeType== Fade.In ) ? 0 : volumeMax;
		end = (fadeType == Fade.In ) ? volumeMax : 0;
		// progress runs from 0 to 1 over timer seconds; e.g. timer 2 gives 0.5 per second. With timer 0
		// the volume is left as is.
		step = 1/timer;
		progress = 0;
		destroying = _destroy;
        if (destroying)
        {
            // Clears the tag so tag lookups no longer find this fading object.
            gameObject.tag = "Untagged";
        }
			
	}
}
