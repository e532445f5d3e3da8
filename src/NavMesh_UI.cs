/*
 * Draws two stacked on-screen labels, redrawn every GUI pass, describing the scene's mouse
 * control.
 */
using UnityEngine;

public class NavMesh_UI : MonoBehaviour {

    void OnGUI(){
        GUILayout.Label("Basic Animator Controller, with NavMesh");    
        GUILayout.Label("Press Left mouse button to select a destination");          
    }
}
