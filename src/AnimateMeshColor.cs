/*
 * Flashes a set of renderers by swapping their materials for a red or blue set for a limited time,
 * then restores the materials captured at Start. An effect index of 0 or less picks red, anything
 * higher picks blue. AnimateColor and AnimateBlink start a timed flash that Update counts down,
 * optionally toggling between tint and originals each blinkInterval. ChangeColor tints with no
 * timer, and ResetColor ends a flash and restores the originals.
 */
using UnityEngine;

public class AnimateMeshColor : MonoBehaviour {
    public Renderer[] renderers;
    public Material[] materialInRed;
    public Material[] materialInBlue;
    public Material[] materialOri;      //back to ori

    public float duration = 0.2f;
    public float blinkInterval = 0.1f;

    public bool blink;
	
    private float timeRemain;
    private float lastBlinkTime;
    private bool  flashShown;
    private int blinkIndex;
	// Use this for initialization
	void Start () {
        // Captures each renderer's material at start so the tint can be undone; materialInRed and
        // materialInBlue are read at the same index, so they need at least as many entries as
        // renderers.
        materialOri = new Material[renderers.Length];
        for (int i = 0; i < renderers.Length; i++)
        {
            materialOri[i] = renderers[i].material;
        }
	}
	
	// Update is called once per frame
	void Update () {
        // Runs only while a flash is active; ResetColor sets timeRemain to -1 to stop it, and an
        // expired countdown also leaves it negative.
        if (timeRemain >= 0)
        {
            timeRemain -= Time.deltaTime;
            if (blink)
            {
                // Toggles whenever blinkInterval has passed since the last toggle; e.g. duration
                // 0.2 and interval 0.1 show the tint, restore the originals with 0.1 left, then
                // tint again near 0 before the final restore.
                if (lastBlinkTime - timeRemain >= blinkInterval)
                {
                    if (flashShown)
                    {
                        for (int i = 0; i < renderers.Length; i++)
                        {
                            renderers[i].material = materialOri[i];
                        }
                    }
                    else
                    {
                        for (int i = 0; i < renderers.Length; i++)
                        {
                            if (blinkIndex <= 0)
                            {
                                renderers[i].material = materialInRed[i];
                            }
                            else
                            {
                                renderers[i].material = materialInBlue[i];
                            }
                        }
                    }
                    flashShown = !flashShown;
                    lastBlinkTime = timeRemain;
                }
            }
            // The countdown just crossed zero, so the originals come back whatever the blink phase
            // was.
            if (timeRemain < 0)
            {
                for (int i = 0; i < renderers.Length; i++)
                {
                    renderers[i].material = materialOri[i];
                }
            }
        }
	}

    public void ChangeColor(int _effectIndex)
    {
        // Remembered so AnimateBlink reuses this color.
        blinkIndex = _effectIndex;
        if (_effectIndex <= 0)
        {
            for (int i = 0; i < renderers.Length; i++)
            {
                renderers[i].material = materialInRed[i];
            }
        }
        else
        {
            for (int i = 0; i < renderers.Length; i++)
            {
                renderers[i].material = materialInBlue[i];
            }
        }
    }

    public void Animate(int _effectIndex) //0 for in red ,else in blue
    {
        AnimateColor(_effectIndex, 0.1f);
    }

    public void AnimateColor(int _effectIndex, float _duration = 0.2f)
    {
        timeRemain = _duration;
        this.duration = _duration;
        if (_effectIndex <= 0)
        {
            for (int i = 0; i < renderers.Length; i++)
            {
                renderers[i].material = materialInRed[i];
            }
        }
        else
        {
            for (int i = 0; i < renderers.Length; i++)
            {
                renderers[i].material = materialInBlue[i];
            }
        }
        lastBlinkTime = timeRemain;
        flashShown = true;
    }

    /// <summary>
    /// Restarts the flash with the last duration and the color chosen by the last ChangeColor; only
    /// the first original material is replaced by the one passed in.
    /// </summary>
    public void AnimateBlink(Material _materialCurrent)
    {
        timeRemain = this.duration;
        this.materialOri[0] = _materialCurrent;

        if (blinkIndex <= 0)
        {
            for (int i = 0; i < renderers.Length; i++)
            {
                renderers[i].material = materialInRed[i];
            }
        }
        else
        {
            for (int i = 0; i < renderers.Length; i++)
            {
                renderers[i].material = materialInBlue[i];
            }
        }
        lastBlinkTime = timeRemain;
        flashShown = true;
    }

    public void ResetColor()
    {
        timeRemain = -1;
        for (int i = 0; i < renderers.Length; i++)
        {
            renderers[i].material = materialOri[i];
        }
    }
}
