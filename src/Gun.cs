using UnityEngine;

/// <summary>
/// A gun model: the bullet prefabs it fires (bulletWontHit for shots meant to miss) and the
/// muzzle they leave from.
/// </summary>
public class Gun : MonoBehaviour {
	public GameObject bullet;
	public GameObject bulletWontHit;
	public Transform muzzle;
	public Renderer gunRenderer;
	public bool disappearWhenShoot;
	public bool shootThrough;
	// Local rotation in the hand; the off hand adds 180 degrees of yaw.
	public Vector3 gunEulerNormal;
}
