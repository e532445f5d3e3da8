/*
 * Wires an NPC model for use once, when assignNow is ticked in the editor outside play mode. It
 * adds any missing AvatarAnimation and Animation components and finds the head, upper spine and
 * pelvis bones. It gives the head and body trigger colliders that pass hits on, loads five
 * movement clips and sets up the Animator. Finally it links all of these into the parent's Npc and
 * AnimateMeshColor components, so the parent needs both and this object needs an Animator.
 */
using UnityEngine;

[ExecuteInEditMode]
public class AssignEnemyModel : MonoBehaviour {

	public bool assignNow;

	void Start () {
		
	}
	
	void Update () {
		if(Application.isPlaying){
			return;
		}

		if(!assignNow) {
			return;
		}
		assignNow = false;

		AvatarAnimation _aa = gameObject.GetComponent<AvatarAnimation>();
		if(_aa == null) {
			_aa = gameObject.AddComponent<AvatarAnimation>();
		}

		Animation _a = gameObject.GetComponent<Animation>();
		if(_a == null) {
			_a = gameObject.AddComponent<Animation>();
		}
		// Each bone is looked up by its full Bip001 path first, then by name as a direct child
		// when that path does not exist.
		Transform _head = transform.FindChild("Bip001/Bip001 Pelvis/Bip001 Spine/Bip001 Spine1/Bip001 Spine2/Bip001 Neck/Bip001 Head");
		if(_head == null) {
			_head = transform.FindChild("Bip001 Head");
		}
		Transform _body = transform.FindChild("Bip001/Bip001 Pelvis/Bip001 Spine/Bip001 Spine1");
		if(_body == null) {
			_body = transform.FindChild("Bip001 Spine1");
		}
		Transform _center = transform.FindChild("Bip001/Bip001 Pelvis");
		if(_center == null) {
			_center = transform.FindChild("Bip001 Pelvis");
		}

		// Collider and message settings are applied only when the component is first added, so
		// values already tuned on the model are kept when this runs again.
		BoxCollider _bcHead = _head.GetComponent<BoxCollider>();
		if(_bcHead == null) {
			_bcHead = _head.gameObject.AddComponent<BoxCollider>();
			_bcHead.isTrigger = true;
			_bcHead.center = new Vector3(-0.35f, 0, 0);
			_bcHead.size = new Vector3(0.8f, 0.8f, 0.8f);
		}
		PassMessage _pmHead = _head.GetComponent<PassMessage>();
		if(_pmHead == null) {
			_pmHead = _head.gameObject.AddComponent<PassMessage>();
			_pmHead.message = "OnHitHead";
		}
		BoxCollider _bcBody = _body.GetComponent<BoxCollider>();
		if(_bcBody == null) {
			_bcBody = _body.gameObject.AddComponent<BoxCollider>();
			_bcBody.isTrigger = true;
			_bcBody.center = new Vector3(0.22f, 0, 0);
			_bcBody.size = new Vector3(0.8f, 0.6f, 0.8f);
		}
		PassMessage _pmBody = _body.GetComponent<PassMessage>();
		if(_pmBody == null) {
			_pmBody = _body.gameObject.AddComponent<PassMessage>();
			_pmBody.message = "OnHitBody";
		}
		_aa.head = _head;
		_aa.body = _body;
		_aa.ikEnabled = false;
		_aa.speed = 0;
		_aa.controller = transform.parent.gameObject;

		AnimationClip _ac = (AnimationClip)Resources.Load("02_NPCs/Animation/Translational/Jump");
		_a.AddClip(_ac, "Jump");
		_ac = (AnimationClip)Resources.Load("02_NPCs/Animation/Translational/MoveLeft");
		_a.AddClip(_ac, "MoveLeft");
		_ac = (AnimationClip)Resources.Load("02_NPCs/Animation/Translational/MoveRight");
		_a.AddClip(_ac, "MoveRight");
		_ac = (AnimationClip)Resources.Load("02_NPCs/Animation/Translational/MoveLeftBack");
		_a.AddClip(_ac, "MoveLeftBack");
		_ac = (AnimationClip)Resources.Load("02_NPCs/Animation/Translational/MoveRightBack");
		_a.AddClip(_ac, "MoveRightBack");
		// Clips are added but not auto-played. The Animator is set to animate even when not
		// visible and not to move the object by root motion.
		_a.playAutomatically = false;

		Animator _anim = GetComponent<Animator>();
		_anim.cullingMode = AnimatorCullingMode.AlwaysAnimate;
		_anim.applyRootMotion = false;

		Npc _npc = transform.parent.GetComponent<Npc>();
		AnimateMeshColor _amc = transform.parent.GetComponent<AnimateMeshColor>();
		_npc.avatar = gameObject;
		_npc.avatarCenter = _center;
		_npc.tAnimation = _a;
		_npc.avatarAnimation = _aa;
		_npc.animator = _anim;
		_npc.avatarRenderer = GetComponentInChildren<Renderer>();
		_amc.renderers[0] = GetComponentInChildren<Renderer>();
		_aa.gun = _npc.gun;
	}
}
