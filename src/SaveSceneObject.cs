/*
 * Also runs in edit mode and holds a scene root reference and a saveNow flag; Save has an empty
 * body.
 */
using UnityEngine;

[ExecuteInEditMode]
public class SaveSceneObject : GameObjectPro
{
    public GameObject sceneRoot;
    public bool saveNow = false;

    // Use this for initialization
    void Start()
    {

    }

    public void Save()
    {
    }
}
