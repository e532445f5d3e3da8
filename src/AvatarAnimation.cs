/*
 * Drives a character's Animator and the movement of a separate controller object for a player or
 * enemy. Start finds the skeleton's hand bones and parents up to three guns to them, depending on
 * handedness. Each Update reads the current state of Animator layers 0 and 1 and then runs the
 * shooting, running and loop-animation steps in that order, so all three see the same frame's
 * states. Movement is applied to controller.transform, and the controller is told about firing,
 * running and blinking through SendMessage. OnAnimatorIK aims the look target and the hands at
 * targetPosition, with a short upward pulse after each AfterFire call.
 */
using UnityEngine;

/// <summary>
/// Set all animation related status parameter.
/// Parameters include speed, shooting, reloading, hit, hurt, dead.
/// Also set the gun to left or right hand.
/// Also control gameobject (enemy or player) move left or right.
/// It also notifies the controller to fire and manages the IK of the gameobject.
/// </summary>
public class AvatarAnimation : MonoBehaviour
{
	/// <summary>
	/// Units per second; Translate multiplies it by the Animator "Speed" float, and RunTo divides
	/// by it to get a run duration, using 1 when it is not positive.
	/// </summary>
	public float speed=10.0f;
	
	public Gun gun;
	public Gun gun2;
	
	public Gun gunAngry;
    
    public bool ikEnabled = true;
    
	public Transform gunShootingPosition;
	public Transform gunShootingPosition2;
	
	public Transform head;
	public Transform body;
    
	/// <summary>
	/// Receives the Fire, OnRun and Blink messages, and its transform is the one that Translate,
	/// RunTo and MoveInOutHelper move.
	/// </summary>
	public GameObject controller;
	
	/// <summary>
	/// Units per second at which MoveInOutHelper steps the controller's z toward targetZValue.
	/// </summary>
	public float zSpeed = 1.0f;
	
	public GameObject[] objectsToActive;
	
	/// <summary>
	/// When true, Start uses gunShootingPosition (and gunShootingPosition2 if set) as the hand
	/// anchors instead of the skeleton hands.
	/// </summary>
	public bool putGunOnShootingPosition;
	
	[HideInInspector]
	private Transform leftHand; 
	
	[HideInInspector]
	private Transform rightHand;
	
	/// <summary>
	/// Scaled in OnAnimatorIK by a recoil pulse and by distance to lift the look target just after
	/// a shot.
	/// </summary>
	public Vector3 shootAnimationShift = new Vector3(0, 0.3f, 0);
	
	[HideInInspector]
	public Vector3 shootAnimationRemain = Vector3.zero;
    
	[HideInInspector]
	public Vector3 targetPosition;
    
	[HideInInspector]
	public Animator animator;
	
	[HideInInspector]
	public bool running;
    
	public AnimatorStateInfo stateInfo; //first action layer
	public AnimatorStateInfo stateInfo2; //second action layer
	
	[HideInInspector]
	public float targetZValue;
	
	[HideInInspector]
	public bool targetZChanged;
	
	[HideInInspector]
	private float shootTime;
	
	[HideInInspector]
	public bool leftHanded = false;
	
	public bool forceLookAt = false;
	
	public bool ignoreSpeed = false;
	
	private bool zHasChanged = false;
    
    /// <summary>
    /// -1 means no scripted run. RunTo sets it to the run duration and it counts down past zero, so
    /// the controller is held at runTo for about one more second before speed-based movement
    /// resumes.
    /// </summary>
    private float timeRemainToRun = -1f;
    public Vector3 runTo;
    public Vector3 runFrom;
    private float timeToRun;
    
    /// <summary>
    /// Seconds after a jump or slide starts during which further Jump and Slide requests are
    /// cleared.
    /// </summary>
    public const float timeForNextAction = 0.2f;
    public Vector3 moveDirection = -Vector3.right;
    
    private bool loopAnimate;
    
    private Vector3 positionPrev = Vector3.zero;
	private Vector3 gunPositionPrev = Vector3.zero;
	private Quaternion gunRotationPrev = Quaternion.identity;
	private Vector3 lookPosition = Vector3.zero;
	/// <summary>
	/// Smoothed target used for looking only when ikEnabled is false.
	/// </summary>
	public Vector3 immedateTargetPos = Vector3.zero;
	
    public Transform jumpHurtEffect;
    public AudioClip jumpHurtSfx;
    
    /// <summary>
    /// Set while layer 1 is in a "hurt" state, and consumed by the next rolling or running frame,
    /// which sends Blink.
    /// </summary>
    private bool toBeBlinked = false;
    
    private bool isJumpLast = false;
    private bool isJump = false;
    private float timeLastMove;
    
    private bool isSlideLast = false;
    private bool isSlide = false;
    
	/// <summary>
	/// The Animator is cached here so that OnEnable, which Unity calls after Awake, can use it.
	/// </summary>
	void Awake (){ 
		animator = GetComponent<Animator>();
	}
	
	void OnEnable(){
		animator.enabled = true;
	}
	
	void Start (){
		
		// Tries a direct child name first, then three bone paths with different spine depths; the
		// hand stays null if none of them exists.
		leftHand = transform.FindChild("Bip001 L Hand");
		if( leftHand == null )
			leftHand = transform.FindChild("Bip001/Bip001 Pelvis/Bip001 Spine/Bip001 Spine1/Bip001 Spine2/Bip001 Neck/Bip001 L Clavicle/Bip001 L UpperArm/Bip001 L Forearm/Bip001 L Hand" );
		if( leftHand == null )
			leftHand = transform.FindChild("Bip001/Bip001 Pelvis/Bip001 Spine/Bip001 Spine1/Bip001 Neck/Bip001 L Clavicle/Bip001 L UpperArm/Bip001 L Forearm/Bip001 L Hand" );
		if( leftHand == null )
			leftHand = transform.FindChild("Bip001/Bip001 Pelvis/Bip001 Spine/Bip001 Neck/Bip001 L Clavicle/Bip001 L UpperArm/Bip001 L Forearm/Bip001 L Hand" );
		
		rightHand = transform.FindChild("Bip001 R Hand");
		if( rightHand == null )
			rightHand = transform.FindChild("Bip001/Bip001 Pelvis/Bip001 Spine/Bip001 Spine1/Bip001 Spine2/Bip001 Neck/Bip001 R Clavicle/Bip001 R UpperArm/Bip001 R Forearm/Bip001 R Hand" );
		if( rightHand == null )
			rightHand = transform.FindChild("Bip001/Bip001 Pelvis/Bip001 Spine/Bip001 Spine1/Bip001 Neck/Bip001 R Clavicle/Bip001 R UpperArm/Bip001 R Forearm/Bip001 R Hand" );
		if( rightHand == null )
			rightHand = transform.FindChild("Bip001/Bip001 Pelvis/Bip001 Spine/Bip001 Neck/Bip001 R Clavicle/Bip001 R UpperArm/Bip001 R Forearm/Bip001 R Hand" );
        
		// Shooting positions replace the bones, and the dominant hand gets gunShootingPosition.
		if( putGunOnShootingPosition )
		{
			if( leftHanded )
			{
				leftHand = gunShootingPosition;
				
				if( gunShootingPosition2 != null )
				rightHand = gunShootingPosition2;
			}
			else
			{
				rightHand = gunShootingPosition;
				if( gunShootingPosition2 != null )
				leftHand = gunShootingPosition2;
			}
		}
		
		// Whichever gun ends up on the left hand gets 180 degrees added to its y Euler angle; a
		// gun on the right hand uses gunEulerNormal unchanged.
		if( leftHanded )
		{
			if( leftHand != null && gun != null )
			{
				gun.transform.parent = leftHand;
                gun.transform.localPosition = Vector3.zero;
                gun.transform.localRotation = Quaternion.Euler(gun.gunEulerNormal.x,gun.gunEulerNormal.y+180,gun.gunEulerNormal.z);
			}
			if( rightHand != null && gun2 != null )
			{
				gun2.transform.parent = rightHand;
				gun2.transform.localPosition = Vector3.zero;
				gun2.transform.localRotation = Quaternion.Euler(gun2.gunEulerNormal);
			}
			// Entry 0 is shown for right-handed characters and entry 1 for left-handed ones;
			// nothing is toggled with fewer than two entries.
			if( objectsToActive.Length >= 2 )
			{
				objectsToActive[0].SetActive(false);
				objectsToActive[1].SetActive(true);
			}
			if( leftHand != null && gunAngry != null )
			{
				gunAngry.transform.parent = leftHand;
				gunAngry.transform.localPosition = Vector3.zero;
                gunAngry.transform.localRotation = Quaternion.Euler(gunAngry.gunEulerNormal.x,gunAngry.gunEulerNormal.y+180,gunAngry.gunEulerNormal.z);
			}
		}
		else
		{
			if( rightHand != null && gun != null )
			{
				gun.transform.parent = rightHand;
				gun.transform.localPosition = Vector3.zero;
				gun.transform.localRotation = Quaternion.Euler(gun.gunEulerNormal);
			}
			if( leftHand != null && gun2 != null )
			{
				gun2.transform.parent = leftHand;
				gun2.transform.localPosition = Vector3.zero;
				gun2.transform.localRotation = Quaternion.Euler(gun2.gunEulerNormal.x,gun2.gunEulerNormal.y+180,gun2.gunEulerNormal.z);
			}
			if( objectsToActive.Length >= 2 )
			{
				objectsToActive[0].SetActive(true);
				objectsToActive[1].SetActive(false);
			}
			if( rightHand != null && gunAngry != null )
			{
				gunAngry.transform.parent = rightHand;
				gunAngry.transform.localPosition = Vector3.zero;
                gunAngry.transform.localRotation = Quaternion.Euler(gunAngry.gunEulerNormal);
			}
		}
	}
	
	void UpdateShooting(){
		
		//if shooting, notify to start firing
		if( stateInfo.IsTag("shooting") || stateInfo.IsTag("shoot_idle") || stateInfo.IsTag("climbing") || stateInfo.IsTag("shoot_start") ) {
			controller.SendMessage("Fire",SendMessageOptions.DontRequireReceiver);
            animator.SetFloat("Aim", 1f);
		} else if ( stateInfo.IsTag("idle") ) {
            // In idle, Aim drops to 0 only when IK is on, which also removes the IK weights that
            // OnAnimatorIK derives from Aim.
            if (ikEnabled) {
                animator.SetFloat("Aim", 0f);
            } else {
                animator.SetFloat("Aim", 1f);
            }
        }
		//if reloading, finish reload
		else if( stateInfo.IsTag("reload") ){
			// Clearing Reload once the reload state is reached stops the Animator from entering it
			// again.
			SetReload(false);
		}
		
		//remove hit false
		if( stateInfo.IsTag("hit") && animator.GetBool("BeingHit") ){
			SetHit(false);
		}
	}
	
	/// <summary>
	/// OnAnimatorIK uses the time since this call, clamped to 0.5 s, to drive the recoil pulse.
	/// </summary>
	public void AfterFire(){
		shootTime = Time.time;
	}
    
    void Update()
    {
        stateInfo = animator.GetCurrentAnimatorStateInfo(0);
        stateInfo2 = animator.GetCurrentAnimatorStateInfo(1);
        
        UpdateShooting();
		
		UpdateRunning();
		
		UpdateLoopAnimate();
		
		if( forceLookAt && !running )
			transform.LookAt( targetPosition );
        
    }
	
	//we control speed here
	void Translate(){
		// A scripted RunTo overrides speed-based movement until timeRemainToRun drops to -1.
		if( timeRemainToRun > -1.0f )
		{
			TranslateIfTimeToRun();
		}
		else if( !ignoreSpeed )
		{
			// For example, speed 10, Speed 1 and a deltaTime of 0.02 move the controller 0.2 units
			// along moveDirection.
			float effectiveSpeed = speed*animator.GetFloat("Speed");
			
			controller.transform.Translate(moveDirection*effectiveSpeed*Time.deltaTime, Space.World);
		}
	}
    
    void TranslateIfTimeToRun()
	{
		timeRemainToRun -= Time.deltaTime;
		var timeRemain = Mathf.Max (timeRemainToRun, 0.0f);
		// t runs from 1 at the start, which gives runFrom, to 0, which gives runTo. With timeToRun
		// 2 and 1.5 s remaining, t is 0.75, so a quarter of the way is covered. A zero duration
		// snaps straight to runTo.
		controller.transform.position = Vector3.Lerp( runTo, runFrom, timeToRun > 0.0f ? timeRemain/timeToRun : 0.0f );
	}
    
	//here we control the running/translate part of this object
	//if reached a distance, notify controller to run
	void UpdateRunning(){
		// Ends a run once the Animator has settled into idle with near-zero Speed. Any scripted
		// run finishes first; otherwise the controller gets OnRun false. The return skips all
		// other movement for this frame.
		if( running && stateInfo.IsTag("idle") && animator.GetFloat("Speed") < 0.1f )
		{
			if( timeRemainToRun > -1.0f )
			{
				TranslateIfTimeToRun();
			}
			else
			{
				controller.SendMessage("OnRun",false,SendMessageOptions.DontRequireReceiver);
				running = false;
			}
			
			return;
		}
		
        if (stateInfo2.IsTag("hurt"))
        {
            animator.SetBool("Hurt", false);
            toBeBlinked = true;
        }
		else
        {
            // The previous frame's values let the code detect the first frame of a jump or slide.
            isJumpLast = isJump;
            isJump = stateInfo.IsTag("jump");
            isSlideLast = isSlide;
            isSlide = stateInfo.IsTag("slide");
            if (stateInfo.IsTag("rolling") || stateInfo.IsTag("running"))
            {
                if (toBeBlinked)
                {
                    controller.SendMessage("Blink", true, SendMessageOptions.DontRequireReceiver);
                    toBeBlinked = false;
                }
                // The position is taken before Translate so that MoveInOutHelper can rotate toward
                // this frame's movement.
                Vector3 _lastPosition = transform.position;
                Translate();

                MoveInOutHelper(_lastPosition);
                
            }
            else if (isJump)
            {
                // A repeated Jump or Slide request that arrives within timeForNextAction of the
                // last start is dropped.
                if (Time.time - timeLastMove < timeForNextAction)
                {
                    animator.SetBool("Jump", false);
                    animator.SetBool("Slide", false);
                }
                Vector3 _lastPosition = transform.position;
                Translate();
                // On the first jump frame the start time is recorded and the Animation component's
                // default clip is restarted.
                if (isJumpLast == false)
                {
                    timeLastMove = Time.time;
                    animation.Stop();
                    animation.Play();
                }
                MoveInOutHelper(_lastPosition);

            }
            else if (isSlide)
            {
                if (Time.time - timeLastMove < timeForNextAction)
                {
                    animator.SetBool("Jump", false);
                    animator.SetBool("Slide", false);
                }
                if (isSlideLast == false)
                {
                    timeLastMove = Time.time;
                }
                Vector3 _lastPosition = transform.position;
                Translate();
                MoveInOutHelper(_lastPosition);
                
            }
        }

		
			
	}

    /// <summary>
    /// Steps z toward the target without overshooting. For example, z 3, target 2, zSpeed 1 and
    /// deltaTime 0.02 give 2.98. Max and Min return the target itself on the last step, so the
    /// exact equality test ends the change.
    /// </summary>
    void MoveInOutHelper(Vector3 _lastPosition)
    {
        if (targetZChanged)
        {
            zHasChanged = true;

            //if current z bigger than target
            if (controller.transform.position.z > targetZValue)
            {
                var newZPosition = Mathf.Max(controller.transform.position.z - zSpeed * Time.deltaTime, targetZValue);
                controller.transform.position = new Vector3(controller.transform.position.x, controller.transform.position.y, newZPosition);

                if (newZPosition == targetZValue)
                    targetZChanged = false;

            }
            else if (controller.transform.position.z < targetZValue)
            {
                var newZPosition = Mathf.Min(controller.transform.position.z + zSpeed * Time.deltaTime, targetZValue);
                controller.transform.position = new Vector3(controller.transform.position.x, controller.transform.position.y, newZPosition);

                if (newZPosition == targetZValue)
                    targetZChanged = false;
            }
        }

        //rotate
        if (zHasChanged)
        {
            // zHasChanged is never reset, so after the first z change the object keeps turning its
            // right axis toward the frame's movement direction, blended at five times deltaTime.
            transform.right = Vector3.Lerp(transform.right, (transform.position - _lastPosition).normalized, Time.deltaTime * 5);
        }
    }
    
	public void SetAim(float _aim, Vector3 _position)
    {
		animator.SetFloat("Aim",_aim);
		// OnAnimatorIK aims only while this is not Vector3.zero.
		targetPosition = _position;
	}
	
	public void SetShoot(bool _status, Vector3 _position)
    {
		animator.SetBool("Shoot",_status);
		targetPosition = _position;
	}
	
	/// <summary>
	/// Sets Speed to 1 or 0, but running is only ever set to true here; UpdateRunning clears it.
	/// Clearing Shoot with a zero target also makes OnAnimatorIK stop aiming.
	/// </summary>
	public void SetRun(bool _status)
    {
		if(animator != null)
        {
			animator.SetFloat("Speed",_status == true ? 1 : 0);
		}
		
		//avoid idle superman animation
		if( _status )
        {
			running = _status;
			SetShoot(false,Vector3.zero);
		}
		
		controller.SendMessage("OnRun",_status,SendMessageOptions.DontRequireReceiver);
	}
	
	/// <summary>
	/// Returns the side of fwd that targetDir lies on, as seen about up. For example, fwd forward,
	/// target right and up up give a cross product pointing up, so the result is +1.
	/// </summary>
	public static float AngleDir(Vector3 fwd, Vector3 targetDir, Vector3 up) 
		{
		    Vector3 perp = Vector3.Cross(fwd, targetDir);
		    
		    float dir = Vector3.Dot(perp, up);
		   
		    if (dir > 0f) {
		        return 1f;
		    } else if (dir < 0f) {
		        return -1f;
		    } else {
		        return 0f;
		    }
		}
     
	//set angle horizontal and vertical between forward and moving direction
	//works nice in moving sideways
	void UpdateAngle()
	{
		// Angle is unsigned (0 to 180), so AngleDir supplies the sign. Moving along +x gives 90
		// and +1, so "Angle" is set to -90.
		float angle = Vector3.Angle(transform.position-positionPrev, Vector3.forward);
		float angleDir = AngleDir(Vector3.forward,transform.position-positionPrev,Vector3.up);
		
		positionPrev = transform.position;
		animator.SetFloat("Angle", angle*(-angleDir));
	}
	
	//shooting/animation part
	//it sets the position of the anim we have to reply
	//limit the speed of IK model
	void OnAnimatorIK(int layerIndex) {
		
		// Aim scales both the look-at body weight and the hand IK weights.
		float aim = animator.GetFloat("Aim");
		
		if(layerIndex == 0) {
			
			if( targetPosition != Vector3.zero ) {
				
				//shoot
				float effectiveTime = Mathf.Clamp( Time.time - shootTime, 0.0f, 0.5f );
				// The sine pulse starts near 0.93 right after a shot, reaches 0 at about 0.42 s,
				// and holds at about 0.07 once the clamp stops time at 0.5 s.
				float shootAnimationPortion = ikEnabled ? (Mathf.Sin((effectiveTime+0.333f)*Mathf.PI*2.0f)+1.0f)/2.0f : 0.0f;
				
				// For example, a target 5 units away gives 0.5, and 10 or more units gives 1.
				float distanceEffect = Mathf.Clamp( Vector3.Distance(targetPosition,transform.position)/10.0f, 0.0f, 1.0f );
				
				shootAnimationRemain = shootAnimationShift*shootAnimationPortion*distanceEffect;
				
				// The offset is multiplied by the distance again, so far targets are lifted by
				// more world units.
				Vector3 animTargetPosition = targetPosition + (shootAnimationRemain* (targetPosition-transform.position).magnitude);
				
				lookPosition = Vector3.Lerp( lookPosition, animTargetPosition, Time.deltaTime );
				if( ikEnabled )
				{
					animator.SetLookAtPosition( lookPosition  );
					// The head weight is the shift's y component, at most about 0.28 with the
					// default shift, so the head follows the recoil only slightly.
					animator.SetLookAtWeight(aim, shootAnimationRemain.y, 1f, 1f, 1f);
				}
				else
				{
					immedateTargetPos = Vector3.Lerp( immedateTargetPos, targetPosition, Time.deltaTime*3.0f );
					animator.SetLookAtPosition( immedateTargetPos + Vector3.up*0.5f );
					animator.SetLookAtWeight(aim, 1f, 1f, 0, 1f);
				}
			}
			
		} else {//right hand IK
			//if enabled
			if( !ikEnabled)
				return;
			
			Vector3 handPosCrosshair = Vector3.zero;
			Quaternion handRot = gunShootingPosition.rotation;
			
			animator.SetIKPosition(AvatarIKGoal.RightHand, gunShootingPosition.position + handPosCrosshair);
			animator.SetIKRotation(AvatarIKGoal.RightHand, handRot);
			
			// Hands blend toward the shooting positions as Aim rises from 0 to 1.
			animator.SetIKPositionWeight( AvatarIKGoal.RightHand, aim );
			animator.SetIKRotationWeight( AvatarIKGoal.RightHand, aim );
			
			
			// The left hand is positioned only for characters with a second shooting position.
			if( gunShootingPosition2 != null ) {
				
				handRot = gunShootingPosition2.rotation;
				
				animator.SetIKPosition(AvatarIKGoal.LeftHand, gunShootingPosition2.position + handPosCrosshair);
				animator.SetIKRotation(AvatarIKGoal.LeftHand, handRot);
				
				animator.SetIKPositionWeight( AvatarIKGoal.LeftHand, aim );
				animator.SetIKRotationWeight( AvatarIKGoal.LeftHand, aim );
			}
		}
	}
	
	//hit as we see in the 3rd person view
	public void SetHit( bool _status ){
		// UpdateShooting resets this to false once a "hit" tagged state is reached.
		animator.SetBool("BeingHit",_status);
	}
	
	
	public void Dead( bool _isDead ){
		animator.SetBool("Dead",_isDead);
	}
    
    //reload
    public void SetReload( bool _status ){
        animator.SetBool("Reload",_status);
    }
    
    /// <summary>
    /// Keeps y, takes x from the argument and z from targetZValue. Duration is x distance over
    /// speed: moving from x 0 to 20 at speed 10 takes 2 s. The Animator is not changed here.
    /// </summary>
    public void RunTo( Vector3 _runTo )
    {
        runFrom = controller.transform.position;
        runTo = runFrom;
        runTo.x = _runTo.x;
        runTo.z = targetZValue;
        timeToRun = Mathf.Abs( runFrom.x - runTo.x )/(speed>0?speed:1);
        timeRemainToRun = timeToRun;
    }
    
    public void LoopAnimate()
    {
        loopAnimate = true;
        // With the timer at zero, the next UpdateLoopAnimate advances the action at once.
        timeRemainToChangeAction = 0f;
    }
    
    void UpdateLoopAnimate()
    {
        if (!loopAnimate)
            return;
        
        timeRemainToChangeAction -= Time.deltaTime;
        if (timeRemainToChangeAction <= 0)
        {
            timeRemainToChangeAction = timeForAnAction;
            // currentAction starts at -1, so the cycle runs idle, run, jump, run, slide, each for
            // timeForAnAction seconds; this method never sets Jump or Slide back to false.
            currentAction = (currentAction + 1) % 5;

            switch (currentAction)
            {
                case 0:
                    animator.SetFloat("Speed", 0f);
                    break;
                case 1:
                    animator.SetFloat("Speed", 1f);
                    break;
                case 2:
                    animator.SetBool("Jump", true);
                    break;
                case 3:
                    animator.SetFloat("Speed", 1f);
                    break;
                case 4:
                    animator.SetBool("Slide", true);
                    break;
                default:
                    break;
            }
        }
    }
    
    private float timeForAnAction = 2f;
    private float timeRemainToChangeAction;
    private int currentAction = -1;
}
