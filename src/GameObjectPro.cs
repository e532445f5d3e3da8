/*
 * Loads assets by path, either from the asset bundle registered under "Resources" or from the
 * project's Resources folder, depending on Constant.useAssetBundle. In bundle mode only the last
 * path segment is used as the asset name, so the folders in the path are ignored.
 * InstantiateObject clones a prefab at the origin, then parents it and applies the given local
 * position, rotation and scale. The static loaders return the asset cast to the requested type, or
 * null when the cast fails.
 */
using UnityEngine;

public class GameObjectPro : MonoBehaviour
{

	void Start ()
	{
	
	}

	void Update ()
	{

	}

	protected GameObject InstantiateObject (string _path,Transform _parent, Vector3 _localPos, Vector3 _localEuler, Vector3 _localScale)
	{
		GameObject go = null;

		if (Constant.useAssetBundle)
		{
			AssetBundle bundle = AssetBundleTracker.Instance.Get("Resources");

			// Splits on the '/' character, so "11_GamePlay/LoadSceneController" gives
			// "LoadSceneController", and a path with no slash is used whole.
			string[] parts = _path.Split("/"[0]);
			string filename = parts[parts.Length-1];

			GameObject prefab = bundle.Load(filename, typeof (GameObject)) as GameObject;
			// The clone starts at the world origin; its real placement comes from the local values
			// set after parenting.
			go = (GameObject)Instantiate(prefab,new Vector3(0,0,0), Quaternion.identity);
		}
		else
		{
			go = (GameObject)Instantiate(Resources.Load(_path),new Vector3(0,0,0), Quaternion.identity);
		}

		// Parenting comes first because assigning transform.parent keeps the world pose and
		// recomputes local values, which would change any local values set before it.
		go.transform.parent = _parent;
		go.transform.localPosition = _localPos;
		// The Euler angles are in degrees, converted to a quaternion for the local rotation.
		go.transform.localRotation = Quaternion.Euler(_localEuler);
		go.transform.localScale = _localScale;

		return go;
	}

	public static Texture2D LoadTexture (string _filename)
	{
		if (Constant.useAssetBundle)
		{
			AssetBundle bundle = AssetBundleTracker.Instance.Get("Resources");
			string[] parts = _filename.Split("/"[0]);
			string filename = parts[parts.Length-1];
			return bundle.Load(filename, typeof (Texture2D)) as Texture2D;
		}
		else
		{
			return Resources.Load(_filename, typeof (Texture2D)) as Texture2D;
		}
	}

	public static AudioClip LoadAudio (string _filename)
	{
		if (Constant.useAssetBundle)
		{
			AssetBundle bundle = AssetBundleTracker.Instance.Get("Resources");
			string[] parts = _filename.Split("/"[0]);
			string filename = parts[parts.Length-1];
			return bundle.Load(filename, typeof (AudioClip)) as AudioClip;
		}
		else
		{
			return Resources.Load(_filename, typeof (AudioClip)) as AudioClip;
		}
	}

	public static LightProbes LoadLightProbes (string _filename)
	{
		if (Constant.useAssetBundle)
		{
			AssetBundle bundle = AssetBundleTracker.Instance.Get("Resources");
			string[] parts = _filename.Split("/"[0]);
			string filename = parts[parts.Length-1];
			return bundle.Load(filename, typeof (LightProbes)) as LightProbes;
		}
		else
		{
			return Resources.Load(_filename, typeof (LightProbes)) as LightProbes;
		}
	}

	public static GameObject Load (string _filename)
	{
		if (Constant.useAssetBundle)
		{
			AssetBundle bundle = AssetBundleTracker.Instance.Get("Resources");
			string[] parts = _filename.Split("/"[0]);
			string filename = parts[parts.Length-1];
			return bundle.Load(filename, typeof (GameObject)) as GameObject;
		}
		else
		{
			return Resources.Load(_filename, typeof (GameObject)) as GameObject;
		}
	}

	public static Material LoadMaterial (string _filename)
	{
		if (Constant.useAssetBundle)
		{
			AssetBundle bundle = AssetBundleTracker.Instance.Get("Resources");
			string[] parts = _filename.Split("/"[0]);
			string filename = parts[parts.Length-1];
			return bundle.Load(filename, typeof (Material)) as Material;
		}
		else
		{
			return Resources.Load(_filename, typeof (Material)) as Material;
		}
	}
}
