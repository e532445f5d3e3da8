/*
 * Unity component holding one Transform reference, serialized and assignable in the Inspector.
 */
using UnityEngine;

public class ColliderType : MonoBehaviour {
	
	public Transform effectPrefab;
}
