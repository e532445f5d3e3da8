/*
 * Places the camera each LateUpdate relative to target, using the preset chosen by current from
 * the parallel offset and lookAtOffset arrays. ChangeCamera starts a blend from the previous
 * preset to the new one over changeCameraTime. FineTuneCamera stores new shift and angle
 * adjustments and blends into them over fineTuneCameraTime; otherwise the camera snaps to the
 * adjusted preset every frame. A preset change takes precedence, so a fine-tune requested during
 * one waits until that blend ends.
 */
using UnityEngine;

public class FollowCamera : MonoBehaviour
{
    public Vector3 offsetForIpad = new Vector3(0.0f, 0.5f, 0.5f);
    public Vector3 offsetForIphone5 = new Vector3(0.0f, -0.5f, -0.5f);
    public Vector3[] offset = { new Vector3(0, 2, -5) };
    public Vector3[] lookAtOffset = { new Vector3(3, 2, 2) };
    public Transform target;

    public float changeCameraTime = 1.0f;
    public float fineTuneCameraTime = 2.0f;
    public float lerpFactor = 4.0f;
    public float zOfPlayer = 4.0f;

    public Vector3 offsetAdditional = Vector3.zero;

    public int current = 0;
    public float angleAdjustmentHori = 0.0f;
    public float angleAdjustmentVert = 0.0f;
    public float zAdjustment = 0.0f;
    public float yAdjustment = 0.0f;
    public float xAdjustment = 0.0f;

    Vector3 lookAtPosition;
    private int cameraOnStart;
    private float changeCameraTimeRemain = 0.0f;
    private float adjustCameraTimeRemain = 0.0f;
    int last = 0;

    void OnEnable()
    {
        GameController.onRestart += OnRestart;
    }

    void OnDisable()
    {
        GameController.onRestart -= OnRestart;
    }

    void OnRestart()
    {
        // Setting last equal to current makes any blend still running go between two identical
        // points, so the camera settles on the start preset.
        current = cameraOnStart;
        last = current;
    }

    void Start()
    {
        cameraOnStart = current;

        // Row 0 of Constant.cameraAdjust supplies the starting adjustments in the order horizontal
        // angle, vertical angle, z, y, x.
        angleAdjustmentHori = Constant.cameraAdjust[0][0];
        angleAdjustmentVert = Constant.cameraAdjust[0][1];
        zAdjustment = Constant.cameraAdjust[0][2];
        yAdjustment = Constant.cameraAdjust[0][3];
        xAdjustment = Constant.cameraAdjust[0][4];

        // A width/height near 4:3 (1024×768 gives 1.333) selects offsetForIpad and one near 1.775
        // (1136×640) selects offsetForIphone5; other ratios such as 1.6 keep offsetAdditional's
        // inspector value.
        if (Mathf.Abs((float)Screen.width / (float)Screen.height - 1.333f) < 0.1f)
        {
            offsetAdditional = offsetForIpad;
        }
        else
        if (Mathf.Abs((float)Screen.width / (float)Screen.height - 1.775f) < 0.1f)
        {
            offsetAdditional = offsetForIphone5;
        }
    }

    void LateUpdate()
    {
        // Only the y part follows target.up; x and z use world right and forward, so the offset
        // tilts with the target but ignores its turning about the vertical axis.
        Vector3 relativeCameraPosition = Vector3.right * offset[current].x + target.up * offset[current].y + Vector3.forward * offset[current].z;
        Vector3 relativeLookAtPosition = Vector3.right * lookAtOffset[current].x + target.up * lookAtOffset[current].y + Vector3.forward * lookAtOffset[current].z;

        if (changeCameraTimeRemain > 0.0f)
        {
            Vector3 relativeLastCameraPosition = Vector3.right * offset[last].x + target.up * offset[last].y + Vector3.forward * offset[last].z;
            Vector3 relativeLastLookAtPosition = Vector3.right * lookAtOffset[last].x + target.up * lookAtOffset[last].y + Vector3.forward * lookAtOffset[last].z;
            changeCameraTimeRemain = Mathf.Max(changeCameraTimeRemain - Time.deltaTime, 0.0f);
            // t = changeCameraTime × rate is the seconds elapsed, which Lerp clamps to 1; with
            // changeCameraTime 2, t is 0.5 after 0.5 s and the camera reaches the new preset after
            // 1 s. This branch leaves out the shift and angle adjustments.
            float rate = 1 - changeCameraTimeRemain / changeCameraTime;
            float t = changeCameraTime * rate;
            Debug.Log(string.Format("from:{0}, to:{1}, additional: {2}, t:{3}", relativeLastCameraPosition, relativeCameraPosition, offsetAdditional, t));
            transform.position = Vector3.Lerp(target.position + relativeLastCameraPosition + offsetAdditional, target.position + relativeCameraPosition + offsetAdditional, t);
            lookAtPosition = Vector3.Lerp(target.position + relativeLastLookAtPosition, target.position + relativeLookAtPosition, t);
            transform.LookAt(lookAtPosition);

        }
        else if (adjustCameraTimeRemain > 0.0f)
        {
            adjustCameraTimeRemain = Mathf.Max(adjustCameraTimeRemain - Time.deltaTime, 0.0f);
            // Lerps from the camera's present position with a rate rising from 0 to 1, so the
            // motion eases in and lands exactly on the goal when the timer reaches zero.
            float rate = 1 - adjustCameraTimeRemain / fineTuneCameraTime;

            Vector3 tmp = target.position + relativeCameraPosition + offsetAdditional;

            tmp = new Vector3(tmp.x + xAdjustment, tmp.y + yAdjustment, tmp.z + zAdjustment);
            // The pivot keeps the camera's x and y but sits at depth zOfPlayer; the horizontal
            // angle turns about the up axis first, then the vertical angle about the right axis.
            Vector3 rotationPoint = new Vector3(tmp.x, tmp.y, zOfPlayer);
            tmp = Quaternion.AngleAxis(angleAdjustmentHori, Vector3.up) * (tmp - rotationPoint) + rotationPoint;
            tmp = Quaternion.AngleAxis(angleAdjustmentVert, Vector3.right) * (tmp - rotationPoint) + rotationPoint;
            transform.position = Vector3.Lerp(transform.position, tmp, rate);


            float oldY = lookAtPosition.y;
            tmp = target.position + relativeLookAtPosition;
            rotationPoint = new Vector3(tmp.x, tmp.y, zOfPlayer);
            tmp = Quaternion.AngleAxis(angleAdjustmentHori, Vector3.up) * (tmp - rotationPoint) + rotationPoint;
            tmp = Quaternion.AngleAxis(angleAdjustmentVert, Vector3.right) * (tmp - rotationPoint) + rotationPoint;
            // Only the look-at height is smoothed, closing lerpFactor × deltaTime of the gap per
            // frame, for example 4 × 1/60 ≈ 6.7%.
            tmp.y = Mathf.Lerp(oldY, tmp.y, lerpFactor * Time.deltaTime);
            this.lookAtPosition = Vector3.Lerp(this.lookAtPosition, tmp, rate);
            transform.LookAt(this.lookAtPosition);
        }
        else
        {
            transform.position = target.position + relativeCameraPosition + offsetAdditional;

            transform.position = new Vector3(transform.position.x + xAdjustment, transform.position.y + yAdjustment, transform.position.z + zAdjustment);
            Vector3 rotationPoint = new Vector3(transform.position.x, transform.position.y, zOfPlayer);
            transform.position = Quaternion.AngleAxis(angleAdjustmentHori, Vector3.up) * (transform.position - rotationPoint) + rotationPoint;
            transform.position = Quaternion.AngleAxis(angleAdjustmentVert, Vector3.right) * (transform.position - rotationPoint) + rotationPoint;


            float oldY = lookAtPosition.y;
            this.lookAtPosition = target.position + relativeLookAtPosition;
            rotationPoint = new Vector3(this.lookAtPosition.x, this.lookAtPosition.y, zOfPlayer);
            this.lookAtPosition = Quaternion.AngleAxis(angleAdjustmentHori, Vector3.up) * (this.lookAtPosition - rotationPoint) + rotationPoint;
            this.lookAtPosition = Quaternion.AngleAxis(angleAdjustmentVert, Vector3.right) * (this.lookAtPosition - rotationPoint) + rotationPoint;
            this.lookAtPosition.y = Mathf.Lerp(oldY, this.lookAtPosition.y, lerpFactor * Time.deltaTime);
            transform.LookAt(this.lookAtPosition);
        }
    }

    /// <summary>
    /// i must index both offset and lookAtOffset. Calling this during a blend restarts from the
    /// previous preset's position, not from where the camera is now.
    /// </summary>
    public void ChangeCamera(int i)
    {
        Debug.Log(Time.time + " ChangeCamera " + i);
        last = current;
        current = i;
        changeCameraTimeRemain = changeCameraTime;
    }

    public void FineTuneCamera(float hori, float vert, float x, float y, float z)
    {
        Debug.Log(string.Format("FineTuneCamera: {0} {1} {2} {3} {4}", hori, vert, x, y, z));
        adjustCameraTimeRemain = fineTuneCameraTime;
        angleAdjustmentHori = hori;
        angleAdjustmentVert = vert;
        xAdjustment = x;
        yAdjustment = y;
        zAdjustment = z;
    }
}
