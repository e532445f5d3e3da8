/*
 * Shows the number of collected items from SavedData. The count refreshes on enable and whenever
 * the player reports an item collected, and the count animation replays each time. On event stages
 * while the event runs, Start also swaps the icon to the event's sprite.
 */
using UnityEngine;

public class UICollectItem : MonoBehaviour {
    public UISprite itemSprite;
    public UILabel count;
    public Animation countAnimation;

    void OnEnable()
    {
        PlayerController.onCollectItemObtained += OnItemCollected;

        count.text = SavedData.Instance.collectedItems.ToString();
    }

    void OnDisable()
    {
        PlayerController.onCollectItemObtained -= OnItemCollected;
    }
    
    void Start ()
    {
        if (SavedData.stageIsEvent && SavedData.eventIsRun)
        {
            itemSprite.spriteName = Constant.eventCollectItemSprites[SavedData.eventCostumeId];
            count.text = SavedData.Instance.collectedItems.ToString();            
        }
    }
    
    void Update () 
    {
    }

    void OnItemCollected()
    {
        count.text = SavedData.Instance.collectedItems.ToString();
        // Stopping first makes the animation restart from the beginning if an item arrives while
        // it is still playing.
        countAnimation.Stop();
        countAnimation.Play();
    }
}
