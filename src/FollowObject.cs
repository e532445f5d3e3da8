/*
 * Each LateUpdate moves this object to target's position plus a world offset, optionally copying
 * target's local rotation; nothing happens while target is null.
 */
using UnityEngine;

public class FollowObject : MonoBehaviour
{
    public Vector3 offset = Vector3.zero;
    public Transform target;
    public bool followRotation;

    void LateUpdate()
    {
        if (target != null)
        {
            transform.position = target.position + offset;
            if (followRotation)
            {
                transform.localRotation = target.localRotation;
            }
        }
    }
}
