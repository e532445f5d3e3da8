/*
 * Shows count icons out of a row, choosing coin or skull sprites by mission and by side (red).
 * Update redraws only when count changes; a drop plays the reset animation. A full row plays the
 * merge animation and shows the merged icon 0.5 s later through SetMerge. Reset clears everything
 * and cancels a pending merge.
 */
using UnityEngine;

public class UISkulls : MonoBehaviour {
	public GameObject[] skulls;
	public GameObject skullMerged;
	public int count;
	public string mergeAnimation = "skull_merge_1";
	public string resetAnimation = "skull_merge_1_reset";
	/// <summary>
	/// Last count drawn; compared with count every frame.
	/// </summary>
	private int countInternal;
	public bool red = true;
	
	// Use this for initialization
	void Start () {
		Reset();
	}
	
	// Update is called once per frame
	void Update () {
		if( count != countInternal ) {
			// For example, count falling from 3 to 1.
			if( count < countInternal ) {
				animation.Play(resetAnimation);
			}
			countInternal = count;
			for( int i=0 ; i<skulls.Length ; i++ ) {
				if( i < count ) {
					skulls[i].SetActive( true );	
					if( GameController.currentMission == PlayerData.Coin ) {
						UISprite __sprite = skulls[i].GetComponentInChildren<UISprite>();
						if( __sprite != null ) {
							if( red ) {
								__sprite.spriteName = "v5_battle_top_coin_p1_1";
							} else {
								__sprite.spriteName = "v5_battle_top_coin_p2_1";
							}
						}
					} else {
						UISprite __sprite = skulls[i].GetComponentInChildren<UISprite>();
						if( __sprite != null ) {
							if( red ) {
								__sprite.spriteName = "v3_battle_top_skull_p1_1";
							} else {
								__sprite.spriteName = "v3_battle_top_skull_p2_1";
							}
						}
					}
				} else {
					skulls[i].SetActive( false );
				}
			}
			
			// A full counter plays the merge animation and shows the merged icon after 0.5 s.
			// Reset, or a count below full, cancels that pending call.
			if( countInternal == skulls.Length )  {
				animation.Play(mergeAnimation);
				Invoke("SetMerge", 0.5f);
			} else {
				CancelInvoke("SetMerge");
				skullMerged.SetActive(false);
			}
		}
	}
	
	/// <summary>
	/// Shows the merged icon with its own sprite for the same mission and side.
	/// </summary>
	public void SetMerge() {
		skullMerged.SetActive(true);
		if( GameController.currentMission == PlayerData.Coin ) {
			UISprite __sprite = skullMerged.GetComponentInChildren<UISprite>();
			if( __sprite != null ) {
				if( red ) {
					__sprite.spriteName = "v5_battle_top_coin_p1_2";
				} else {
					__sprite.spriteName = "v5_battle_top_coin_p2_2";
				}
			}
		} else {
			UISprite __sprite = skullMerged.GetComponentInChildren<UISprite>();
			if( __sprite != null ) {
				if( red ) {
					__sprite.spriteName = "v3_battle_top_skull_p1_2";
				} else {
					__sprite.spriteName = "v3_battle_top_skull_p2_2";
				}
			}
		}
	}
	
	/// <summary>
	/// Both counters go to 0 together, so the next Update sees no change and does not redraw.
	/// </summary>
	public void Reset() {
		CancelInvoke("SetMerge");
		countInternal = 0;
		count = 0;
		
		animation.Play(resetAnimation);
		skullMerged.SetActive(false);
		for( int i=0 ; i<skulls.Length ; i++ ) {
			skulls[i].SetActive( false );
		}
	}
}
