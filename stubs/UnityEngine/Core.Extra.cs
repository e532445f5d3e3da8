// Stand-in for the Unity engine: members of the core classes that the rendering, audio and animation helper adds.
namespace UnityEngine {
	public partial class Rigidbody {
		public float mass = 1f;
		// A force over one physics step (bodies are not moved by the stand-in's physics; velocity is kept).
		public void AddForce(Vector3 _force) { velocity += _force * (Time.fixedDeltaTime / mass); }
	}
}
