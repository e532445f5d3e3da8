// Stand-in for the Unity engine: renderers, animation, audio, particles and the assets they use.
namespace UnityEngine {
	public partial class Renderer : Component {
		public bool enabled = true;
		public Material sharedMaterial;
		public Material material {
			get { return sharedMaterial; }
			set { sharedMaterial = value; }
		}
	}
	public partial class MeshRenderer : Renderer { }
	public partial class Material : Object { }
	public partial class Animation : Behaviour { }
	public partial class AudioSource : Behaviour { }
	public partial class AudioClip : Object { }
	public partial class Camera : Behaviour { }
	public partial class ParticleSystem : Component { }
}
