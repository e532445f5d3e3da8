/*
 * Derives a countdown duration and rotation speed from bulletSpeed, scaled against the static
 * normal values, and counts that duration down each frame. Remove destroys child iTween
 * components, resets the scale and clears the FollowObject target.
 */
using UnityEngine;

public class TargetCircle : MonoBehaviour
{
	public GameObject[] objects;
	public float timeRemain;
	public static float bulletSpeedNormal = 15;
	public static float durationNormal = 0.7f;
	public static float rotateSpeedNormal = 1.5f;
	public static float holdTime = 0.3f;

	public Vector3[] from = new Vector3[] { new Vector3(0, 0, 45), new Vector3(0, 1.6f, 0), new Vector3(1.4f, 0, 0), new Vector3(0, -1.2f, 0), new Vector3(-1.4f, 0, 0) };
	public Vector3[] to = new Vector3[] { new Vector3(0, 0, -315), new Vector3(0, 0, 0), new Vector3(0, 0, 0), new Vector3(0, 0, 0), new Vector3(0, 0, 0) };

	public float bulletSpeed = 15;

	float speedFactor = 1;
	float duration = 5;
	float rotateSpeed = 5;

	void Start()
	{
		FirstAnimation();
	}

	/// <summary>
	/// Duration shrinks with the square root of speed: 60 gives 0.7 / sqrt(4) = 0.35 s, and 15
	/// gives 0.7 s.
	/// </summary>
	public static float RotationTime(float _speed){
		return durationNormal / Mathf.Pow(_speed / bulletSpeedNormal, 0.5f);
	}

	void Init()
	{

	}

	public void FirstAnimation()
	{
		// For bulletSpeed 30, the factor is 2, rotateSpeed is 3 and the duration is about 0.495 s.
		speedFactor = bulletSpeed / bulletSpeedNormal;
		duration = TargetCircle.RotationTime(bulletSpeed);
		rotateSpeed = rotateSpeedNormal * speedFactor;
		timeRemain = duration;
	}

	void Update()
	{
		if (timeRemain > 0)
		{
			timeRemain = Mathf.Max(timeRemain - Time.deltaTime, 0);
			float value = 1f - timeRemain / duration;
		}
	}

	void Remove()
	{
		iTween[] anims = gameObject.GetComponentsInChildren<iTween>();
		for (int i = 0; i < anims.Length; i++)
		{
			Destroy(anims[i]);
		}

		transform.localScale = Vector3.one;
		GetComponent<FollowObject>().target = null;        
	}
}
