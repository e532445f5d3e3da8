using UnityEngine;

/// <summary>
/// Plays a sprite sheet by stepping the main texture offset one tile at a time, left to right, top
/// row first.
/// </summary>
public class AnimatedTexture : MonoBehaviour {

	//==================================== UV animation


	// UV animation properties
	
	
	// UV Tile X / Y (located within the exposed properties)
	public int uvAnimationTileX = 8;
	public int uvAnimationTileY = 1;
	
	//frames per second
	public float framesPerSecond = 10.0f;
	//size of tiles
	Vector2 size;
	
	
	// Local Awake, Start & Update functions
	
	//be called before start, called one time for each active object
	void Awake()     
	{ 
	    size = new Vector2 ((1.0f / uvAnimationTileX), (1.0f / uvAnimationTileY)); 
	    // UV origin is bottom-left, so the top row sits at 1 - size.y. E.g. 8x1 tiles gives scale
	    // (0.125, 1) and offset (0, 0).
	    Vector2 uvOffset = new Vector2 (0.0f * size.x, 1.0f - size.y - 0.0f * size.y); 
	    renderer.material.SetTextureOffset("_MainTex", uvOffset); 
	    renderer.material.SetTextureScale("_MainTex", size); 
	    renderer.enabled = false; 
		
	    frameTime = 1.0f / framesPerSecond; 
	}

	void Start (){ 
	    renderer.enabled = true; 
		
	    index = 0; 
	} 
	
	private float accumulatedTime = 0f; 
	private int index = 0; 
	
	private float frameTime; 
	void Update (){ 


	    accumulatedTime += Time.deltaTime; 
		
	    // At most one tile advance per Update, so a long frame slows the animation instead of
	    // skipping tiles.
	    if (accumulatedTime > frameTime) { 
	        accumulatedTime -= frameTime; 
	        index +=1; 
	    } 
	    index = index % (uvAnimationTileX * uvAnimationTileY); 
		
	    // E.g. 4x2 tiles, index 5: u = 1, v = 1.
	    int u = index % uvAnimationTileX; 
	    int v = index / uvAnimationTileX; 
		
	    Vector2 uvOffset = new Vector2 ((u * size.x), 1.0f - size.y - (v * size.y)); 
	    renderer.material.SetTextureOffset("_MainTex", uvOffset); 
	    renderer.material.SetTextureScale("_MainTex", size); 
	} 

	//==================================== UV animation
}
