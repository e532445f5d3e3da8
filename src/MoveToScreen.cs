/*
 * Over duration seconds, moves the object from where it started toward a point near the top of the
 * screen, offset left or right of centre, while shrinking it to 15% of its scale. When the move
 * ends it sends messageOnKill once, if that is set, and then "Remove". With messageSentAsap, the
 * message goes out on the first Update instead. OnSpawned starts a new run from the current
 * position.
 */
using UnityEngine;

public class MoveToScreen : MonoBehaviour {
	
	public float duration = 0.5f;
	public Vector2 offsetTopLeft = new Vector2(-422, -69);
	public Vector2 offsetTopRight = new Vector2(422, -69);
	public bool isRightAnchor = true;
	public string messageOnKill = string.Empty;
	public string parameterOnKill = string.Empty;
	public bool messageSentAsap = true;
	
	private float timeElapse;
	private Vector3 positionOri;
	private Vector3 localScaleOri;
	private Vector3 localScaleTarget;
	private bool killed;
	private bool messageSent;

	private void Start () 
	{
		localScaleOri = transform.localScale;
		localScaleTarget = localScaleOri * 0.15f;
		Restart();
	}
	
	private void Restart()
	{
		timeElapse = 0;
		positionOri = transform.position;
		killed = false;
		messageSent = false;
	}
	
	private void Update()
	{
		// Clamping keeps the lerp factor within 0..1; with duration 0.5, after 0.25 s the factor
		// is 0.5.
		timeElapse = Mathf.Clamp(timeElapse + Time.deltaTime, 0, duration);
		if (Camera.main != null)
		{
			Vector3 posTarget;
			if (isRightAnchor) 
			{
				// The screen target is (width/2 + x, height + y) at depth 2; on a 1280×720 screen
				// with the right offset that gives (1062, 651), which is 69 px below the top.
				posTarget = Camera.main.ScreenToWorldPoint(new Vector3(Screen.width / 2 + offsetTopRight.x, Screen.height + offsetTopRight.y, 2));
			}
			else 
			{
				posTarget = Camera.main.ScreenToWorldPoint(new Vector3(Screen.width / 2 + offsetTopLeft.x, Screen.height + offsetTopLeft.y, 2));        
			}
			
			float timeLerp = timeElapse / duration;
			
			transform.position = Vector3.Lerp(positionOri, posTarget, timeLerp);
			transform.localScale = Vector3.Lerp(localScaleOri, localScaleTarget, timeLerp);
		}
		
		// killed makes "Remove" go out once per run, even without a camera, since the timer still
		// advances.
		if (timeElapse >= duration && !killed)
		{
			killed = true;
			if (!messageSent)
			{
				messageSent = true;
				if (messageOnKill != string.Empty)
				{
					SendMessage(messageOnKill, parameterOnKill, SendMessageOptions.DontRequireReceiver);
				}
			}
			SendMessage("Remove", SendMessageOptions.DontRequireReceiver);
		}
		
		// Sends on the first frame; messageSent then stops a second send when the move ends.
		if (messageSentAsap && !messageSent) 
		{
		    messageSent = true;
		    if (messageOnKill != string.Empty)
		    {
				SendMessage(messageOnKill, parameterOnKill, SendMessageOptions.DontRequireReceiver);
		    }
		}
	}
	
	public void OnSpawned() 
	{
		Restart();
	}

	public void OnDespawned() 
	{
	
	}
	
}
