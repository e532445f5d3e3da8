/*
 * Drives a fill bar that tracks a target through UIFollowObject: OnSpawned binds follow to target,
 * refills the bar and enables every sprite under follow, and OnDespawned disables those sprites.
 */
using UnityEngine;

public class FollowBar : MonoBehaviour
{
    public UIFollowObject follow;

    public UISprite filledSprite;
    public Transform target;

    public void OnSpawned()
    {
        // target persists across spawns, so this transform is used only if no target was ever set.
        if (target == null)
        {
            target = this.transform;
        }
        follow.target = target;
        follow.FindAnchorAsParent();
        filledSprite.fillAmount = 1.0f;

        var sprites = follow.GetComponentsInChildren<UISprite>();
        foreach (var s in sprites)
        {
            s.enabled = true;
        }
    }

    public void OnDespawned()
    {
        var sprites = follow.GetComponentsInChildren<UISprite>();
        foreach (var s in sprites)
        {
            s.enabled = false;
        }
    }

    public void UpdateFillAmount(float _amount)
    {
        filledSprite.fillAmount = _amount;
    }
}
