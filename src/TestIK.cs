/*
 * Drives Animator parameters for aiming and shooting, and moves the weapon between a fire parent
 * and a normal parent according to the Shooting parameter. OnAnimatorIK then points the look-at on
 * layer 0 at targetA and pulls the hands onto the handles on layer 1. Both are weighted by
 * Shooting, so the pose blends in as Shooting rises.
 */
using UnityEngine;

public class TestIK : MonoBehaviour
{
    protected Animator animator;        

    public GameObject targetA;
    public GameObject leftHandle;
    public GameObject rightHandle;

    public GameObject weapon;
    public Transform head;


    public Vector3 gunPositionNormal = new Vector3(0, 0, 0);
    public Vector3 gunEulerNormal = new Vector3(0, 0, 0);
    public Transform gunParentNormal;

    public Vector3 gunPositionFire = new Vector3(0, 0, 0);
    public Vector3 gunEulerFire = new Vector3(0, 0, 0);
    public Transform gunParentFire;
    Vector3 leftFootPosition = Vector3.zero;
    Vector3 weaponPosOri;

    Quaternion leftFootRotation;
    Quaternion rightFootRotation;
    Vector3 rightFootPosition;

    AnimatorStateInfo stateInfo;

    float elapse;
    float timeRemainToFire;
    public float timePerShot = .2f;


    void Start()
    {
        animator = GetComponent<Animator>();
        weaponPosOri = weapon.transform.localPosition;
    }

    /// <summary>
    /// Lerp clamps t, so the result falls linearly from 1 at elapse 0 to 0 at elapse 0.05 s; elapse
    /// 0.025 gives 0.5. Each call advances elapse by one frame.
    /// </summary>
    float CalRebound(){
        float result = Mathf.Lerp(1f, 0f, elapse * 20);
        if(result >= 0){
            elapse += Time.deltaTime;
            return result;
        }
        else{
            return 0f;
        }
    }    

    void Update()
    {
        if (animator)
        {            
            // The 0.1 s damping eases Aim toward 1 over several frames rather than setting it at
            // once.
            animator.SetFloat("Aim", 1, 0.1f, Time.deltaTime);  

            float aim = animator.GetFloat("Aim");
            float shooting = animator.GetFloat("Shooting");
            float rebound = animator.GetFloat("Rebound");

            stateInfo = animator.GetNextAnimatorStateInfo(0);


            // The firing branch runs while Fire1 is not held.
            if(Input.GetButton("Fire1")){
            }
            else{
                animator.SetBool("Shoot", true);
                animator.SetFloat("Shooting", 1f);

                // Every timePerShot (0.2 s) the timer rearms and elapse resets, restarting the
                // rebound curve from 1.
                if(timeRemainToFire <= 0){
                    timeRemainToFire = timePerShot;                    
                    elapse = 0;
                }
                else{
                    timeRemainToFire -= Time.deltaTime;
                }

                animator.SetFloat("Rebound", CalRebound());
            }
            

            // At full Shooting the weapon snaps to the fire pose. Otherwise it is reparented and
            // eased toward the normal pose; setting the parent keeps the world position, so the
            // ease starts from where the weapon was.
            if (shooting >= 1)
            {
                weapon.transform.parent = gunParentFire;
                weapon.transform.localPosition = gunPositionFire;
                weapon.transform.localRotation = Quaternion.Euler(gunEulerFire);
            }
            else
            {
                weapon.transform.parent = gunParentNormal;
                weapon.transform.localPosition = Vector3.Lerp(weapon.transform.localPosition, gunPositionNormal, Time.deltaTime * 20);
                weapon.transform.localRotation = Quaternion.Lerp(weapon.transform.localRotation, Quaternion.Euler(gunEulerNormal), Time.deltaTime * 20);
            }
        }
    }

    //a callback for calculating IK
    void OnAnimatorIK(int layerIndex)
    {
        float rebound = animator.GetFloat("Rebound");
        float shooting = animator.GetFloat("Shooting");

        if (layerIndex == 0 &&targetA != null)
        {
            Vector3 lookTarget = targetA.transform.position;
            // Raises the look target by 20% of its distance from the root, so a target 10 units
            // away is aimed 2 units higher.
            lookTarget.y += Vector3.Magnitude(lookTarget - animator.rootPosition) * 0.2f;
            animator.SetLookAtPosition(lookTarget);            
            animator.SetLookAtWeight(shooting, 1, 1, 0, 1);            
        }

        if (layerIndex == 1)
        {
            if(leftHandle != null)
            {
                animator.SetIKPosition(AvatarIKGoal.LeftHand, leftHandle.transform.position);
                animator.SetIKRotation(AvatarIKGoal.LeftHand, leftHandle.transform.rotation);
                // Hand IK weight follows Shooting, so the hands reach the handles only when
                // shooting.
                animator.SetIKPositionWeight(AvatarIKGoal.LeftHand, shooting);
                animator.SetIKRotationWeight(AvatarIKGoal.LeftHand, shooting);
            }
            
            if(rightHandle != null)
            {
                animator.SetIKPosition(AvatarIKGoal.RightHand, rightHandle.transform.position);
                animator.SetIKRotation(AvatarIKGoal.RightHand, rightHandle.transform.rotation);
                animator.SetIKPositionWeight(AvatarIKGoal.RightHand, shooting);
                animator.SetIKRotationWeight(AvatarIKGoal.RightHand, shooting);                        
            }
        }
    }
}
