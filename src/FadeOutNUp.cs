/*
 * Floats the object upward by offsetPerSec each second while fading its child UILabels, scaling
 * each label's starting color (alpha included) by a factor that falls from 1 to 0.
 */
using UnityEngine;

public class FadeOutNUp : MonoBehaviour
{
    float timeRemain;
    UILabel[] labels;
    Color[] labelColors;
    public Vector3 offsetPerSec = new Vector3(0, 50, 0);
    public float fadeOutTime = 2;
    public float waitOnStart = 0.5f;

    void Start()
    {
        timeRemain = fadeOutTime;
        labels = GetComponentsInChildren<UILabel>();
        labelColors = new Color[labels.Length];

        for (int i = 0; i < labels.Length; i++ )
        {
            labelColors[i] = labels[i].color;
        }
    }

    void Update()
    {
        timeRemain -= Time.deltaTime;
        transform.localPosition += offsetPerSec * Time.deltaTime;
        // For the first waitOnStart seconds, wait pushes the ratio past 1 so colors stay full;
        // after that the factor is sin(remain/fadeOutTime·π/2), so with fadeOutTime 2 and 1 s left
        // it is sin(π/4) ≈ 0.71.
        float wait = (fadeOutTime - timeRemain < waitOnStart) ? waitOnStart : 0.0f;
        float colorRate = Mathf.Sin(Mathf.Clamp((wait + timeRemain) / fadeOutTime, 0.0f, 1.0f) * Mathf.PI / 2);
        for (int i = 0; i < labels.Length; i++)
        {
            labels[i].color = labelColors[i] * colorRate;
        }
    }
}
