/*
 * Makes all child renderers, UILabels and UISprites flicker by toggling their enabled flags every
 * blinkInterval until blinkRemain runs out, then leaves them shown. Blink can start it, either
 * directly or after a waitOnStart delay.
 */
using UnityEngine;

public class BlinkObject : MonoBehaviour
{
    public float blinkInterval = 0.07f;
    public float blinkDuration = 1f;

    public bool  blinkOnStart;
    public float waitOnStart;

    public float blinkRemain;
    private float blinkToggle;
    private bool displaying = true;

    public Renderer[] renderers;
    UILabel[] labels;
    UISprite[] sprites;

    void Awake()
    {
        renderers = GetComponentsInChildren<Renderer>();
        labels    = GetComponentsInChildren<UILabel>();
        sprites   = GetComponentsInChildren<UISprite>();
    }

    void Update()
    {
        // waitOnStart drops below zero only once, so the delayed blink fires a single time.
        if (blinkOnStart && waitOnStart >= 0)
        {
            waitOnStart -= Time.deltaTime;
            if (waitOnStart < 0)
            {
                Blink(true);
            }
        }
        if (blinkRemain > 0)
        {
            blinkRemain -= Time.deltaTime;
            if (blinkRemain <= 0)
            {
                // On expiry everything is forced visible and the toggle phase reset, so the next
                // blink starts from a shown state.
                blinkToggle = 0;
                displaying = true;
                EnableHelper(true);
            }
            else
            {
                blinkToggle += Time.deltaTime;
                if (blinkToggle >= blinkInterval)
                {
                    // Subtracting keeps leftover time, so long frames don't shift the toggle
                    // rhythm.
                    blinkToggle -= blinkInterval;

                    displaying = !displaying;
                    EnableHelper(displaying);
                }
            }
        }
    }

    private void EnableHelper(bool _status)
    {
        for (int i = 0; i < renderers.Length; i++)
        {
            renderers[i].enabled = _status;
        }
        if (labels != null)
        {
            for (int i = 0; i < labels.Length; i++)
            {
                labels[i].enabled = _status;
            }
        }
        if (sprites != null)
        {
            for (int i = 0; i < sprites.Length; i++)
            {
                sprites[i].enabled = _status;
            }
        }
    }

    public void Blink(bool _status)
    {
        blinkRemain = _status ? blinkDuration : 0;
        // Blink(false) cancels at once and shows everything.
        if (!_status)
        {
            displaying = true;
            EnableHelper(true);
        }
    }

    public void BlinkOnce()
    {
        // With interval 0.07, remain is 0.15: hidden at 0.07, shown at 0.14, then restored at
        // expiry.
        blinkRemain = blinkInterval*2 + 0.01f; //一个blink周期加上一个blink间隔
    }
}
