/*
 * Also runs in edit mode: each Update destroys a direct child named "Colliders" with
 * DestroyImmediate, which Unity requires outside play mode.
 */
using UnityEngine;

[ExecuteInEditMode]
public class RemoveSeedColliders : MonoBehaviour
{
    // Use this for initialization
    void Start ()
    {

    }

    void Update()
    {
        Transform collidersTransform = this.transform.Find("Colliders");
        if (collidersTransform != null)
        {
            GameObject.DestroyImmediate(collidersTransform.gameObject);
        }
    }
}
