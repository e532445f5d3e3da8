/*
 * Acts as a one-shot trigger. The first OnPress swaps buttons[0] for buttons[1], restarts every
 * trap animation and raises onPressed with trapId, while later presses do nothing.
 */
using UnityEngine;

public class Switch : MonoBehaviour {
    public static event System.Action<int> onPressed;

	public Animation[] traps;
	public GameObject[] buttons;
	
	public int trapId = 1;
	bool pressed = false;

	public void OnPress()
	{
		if (!pressed)
		{		
			pressed = true;
			buttons[0].SetActive(false);
			buttons[1].SetActive(true);

	        for (int i = 0; i < traps.Length; i++)
	        {            
	            traps[i].Stop();
	            traps[i].Play();            
	        }

			if(onPressed != null){
				onPressed(trapId);
			}
	    }
	}



}
