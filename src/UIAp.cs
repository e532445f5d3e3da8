/*
 * Shows the player's energy (ap) and a second counter (cp) from SavedData: a fill sprite, the
 * current number, and a minutes:seconds countdown to the next point while below the maximum. Start
 * initialises both counters in SavedData before anything reads them. Update then polls SavedData
 * every frame, so time-based refills appear without any event. While enabled it also listens for
 * UISelectStage.onDeductHeart to show the current stage's cost as a negative number.
 */
using UnityEngine;

/// <summary>
/// UI Ap
/// </summary>
public class UIAp : MonoBehaviour {
#region Field
    public UILabel apTime;
	public UILabel apNum;
	public UILabel cpNum;
	public UILabel apDeduct;

    public UISprite apSprite;

    /// <summary>
    /// Holds -1 until Start or the first Update copies SavedData.ap in.
    /// </summary>
    public int apCurrent = -1;
#endregion

#region Mono
    void OnEnable()
    {
        UpdateApOnScreen();
        UISelectStage.onDeductHeart += OnDeductHeart;

        apNum.transform.localScale = Vector3.one * 3f;
    }

    void OnDisable()
    {
        apNum.transform.localScale = Vector3.one * 3f;
        UISelectStage.onDeductHeart -= OnDeductHeart;
    }

    void Start() 
    {
        SavedData.InitAP ();
        SavedData.InitCP();
        UpdateApOnScreen();

        apCurrent = SavedData.ap;
	}
    private void UpdateApOnScreen()
    {
        // Energy is a whole number of points, so the sprite fills only in whole-point steps,
        // e.g. 3 of 5 fills 0.6.
        apSprite.fillAmount = (((float)SavedData.ap) / ((float)SavedData.GetApMax()));
    }
    
    void Update () 
    {
        UpdateAP();
        UpdateCP();
	}

    void UpdateCP()
    {
        // The cp label's animation plays only on frames where AddCPIfTimeUp returns true; the text
        // is rewritten every frame either way.
        if (SavedData.AddCPIfTimeUp() == true)
        {
            if (cpNum != null)
            {
                cpNum.animation.Play();
            }
        }

        if (cpNum != null)
        {
            cpNum.text = string.Format("{0}", SavedData.cp);
        }
    }

    void UpdateAP()
    {
        SavedData.AddAPIfTimeUp();
        
        apCurrent = SavedData.ap;
        
        apNum.text = apCurrent.ToString();
        // At the maximum no refill is pending, so the countdown label is blanked.
        if (SavedData.ap == SavedData.GetApMax())
        {
            apTime.text = string.Empty;
        }
        else
        {
            apTime.text = string.Format("{0:00}:{1:00}",
                                           SavedData.timeRemainOfAp.Minutes,
                                           SavedData.timeRemainOfAp.Seconds);
        }
    }

    private void OnDeductHeart()
    {
        Debug.Log("OnDeductHeart");
        if (apDeduct != null)
        {
            // Shows the current stage's cost negated, e.g. a cost of 5 displays as -5. The label
            // is only activated here and is hidden elsewhere.
            apDeduct.text = string.Format("{0}", -Constant.stageAps[SavedData.Instance.currentStage]);
            apDeduct.gameObject.SetActive(true);
        }        
    }
#endregion
}
