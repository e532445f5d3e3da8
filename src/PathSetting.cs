/*
 * Only stores one Cutscene reference and an array of Cutscenes.
 */
using UnityEngine;

public class PathSetting : MonoBehaviour
{
	public Cutscene		escapePath;
	public Cutscene[]	willBeAffectedBy;
}
