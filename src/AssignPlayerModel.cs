/*
 * Sets up a rigged player model in the editor when assignNow is ticked. It adds any missing
 * AvatarAnimation, Animation and Materials components, then finds the head and spine bones under
 * either a short or a full Bip001 hierarchy. It adds a gun shooting point and trigger colliders
 * with PassMessage hit messages, then wires the bones, point and a Jump clip into the components.
 */
using UnityEngine;

//  Update Level data
[UnityEngine.ExecuteInEditMode]
public class AssignPlayerModel : MonoBehaviour
{
    public bool assignNow = false;
	
	void Start ()
    {
	
	}
	
	/// <summary>
	/// Edit mode only. The flag is cleared first, so one tick gives one setup pass.
	/// </summary>
	void Update ()
    {
        if (Application.isPlaying)
            return;

        if (!assignNow)
            return;
        
        assignNow = false;

        AvatarAnimation avatarAnimation = gameObject.GetComponent<AvatarAnimation>();
        if (avatarAnimation == null)
        {
            avatarAnimation = gameObject.AddComponent<AvatarAnimation>();
        }

        Animation animationReference = gameObject.GetComponent<Animation>();
        if (animationReference == null)
        {
            animationReference = gameObject.AddComponent<Animation>();
        }

        Materials materials = gameObject.GetComponent<Materials>();
        if (materials == null)
        {
            materials = gameObject.AddComponent<Materials>();
        }

        // Each bone is tried first as a direct child, then by its full Bip001 path.
        Transform head = transform.FindChild("Bip001 Head");
        if (head == null)
            head = transform.FindChild("Bip001/Bip001 Pelvis/Bip001 Spine/Bip001 Spine1/Bip001 Spine2/Bip001 Neck/Bip001 Head");
        Transform body = transform.FindChild("Bip001 Spine1");
        if (body == null)
            body = transform.FindChild("Bip001/Bip001 Pelvis/Bip001 Spine/Bip001 Spine1");
        Transform gunShootingPosition = transform.FindChild("Bip001 Head/Gun Shooting Position");
        if (gunShootingPosition == null)
            gunShootingPosition = transform.FindChild("Bip001/Bip001 Pelvis/Bip001 Spine/Bip001 Spine1/Bip001 Spine2/Bip001 Neck/Bip001 Head/Gun Shooting Position");

        // The point is created only under a found head that lacks one. Its offset and rotation are
        // relative to the head.
        if (head != null && gunShootingPosition == null)
        {
            Debug.Log("Adding Gun Shooting Position");
            GameObject gunShootPointGameObject = new GameObject("Gun Shooting Position");
            gunShootingPosition = gunShootPointGameObject.transform;
            gunShootingPosition.parent = head;
            gunShootingPosition.localPosition = new Vector3(0.08864799f, 0.7303039f, -0.6645331f);
            gunShootingPosition.localRotation = Quaternion.Euler(new Vector3(270, 0, 0));
        }

        // The head and body must both be found by now, or these lookups fail. Colliders and
        // messages are added only when missing, so rerunning keeps any edited sizes.
        BoxCollider headCollider =  head.GetComponent<BoxCollider>();
        if (headCollider == null)
        {
            headCollider = head.gameObject.AddComponent<BoxCollider>();
            headCollider.isTrigger = true;
            headCollider.center = new Vector3(-0.32f, 0, 0);
            headCollider.size = new Vector3(0.8f, 0.8f, 0.9f);
        }

        PassMessage headPassMessage = head.GetComponent<PassMessage>();
        if (headPassMessage == null)
        {
            headPassMessage = head.gameObject.AddComponent<PassMessage>();
            headPassMessage.message = "OnHitHead";
        }

        BoxCollider bodyCollider = body.GetComponent<BoxCollider>();
        if (bodyCollider == null)
        {
            bodyCollider = body.gameObject.AddComponent<BoxCollider>();
            bodyCollider.isTrigger = true;
            bodyCollider.center = new Vector3(0.15f, 0, 0);
            bodyCollider.size = new Vector3(0.9f, 0.6f, 0.9f);
        }

        PassMessage bodyPassMessage = body.GetComponent<PassMessage>();
        if (bodyPassMessage == null)
        {
            bodyPassMessage = body.gameObject.AddComponent<PassMessage>();
            bodyPassMessage.message = "OnHitBody";
        }


        avatarAnimation.gunShootingPosition = gunShootingPosition;
        avatarAnimation.head = head;
        avatarAnimation.body = body;
        avatarAnimation.ikEnabled = false;
        avatarAnimation.speed = 6.47f;


        // The clip is loaded from Resources, registered as "Jump" and made the default clip,
        // without playing on start.
        AnimationClip jumpClip = (AnimationClip)Resources.Load("01_Players/Animation/Translational/Jump");
        animationReference.AddClip(jumpClip, "Jump");
        animationReference.clip = jumpClip;
        animationReference.playAutomatically = false;


        // An Animator must already be on this object. AlwaysAnimate keeps it animating when off
        // screen.
        Animator animator = GetComponent<Animator>();
        animator.cullingMode = AnimatorCullingMode.AlwaysAnimate;
    }
}
