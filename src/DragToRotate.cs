using UnityEngine;

/// <summary>
/// Spins the object about its y axis while a touch or mouse drag stays inside a screen rectangle,
/// easing toward the target rotation.
/// </summary>
public class DragToRotate : MonoBehaviour
{
    public float mouseScale = 2.0f; //Just to adjust with speed of rotation, this can be changed using the editor
    public float touchScale = 0.5f;
    public float drag = 2.0f; //How fast the object turns to the target rotation
    //The area where we can use this script :D
    public Vector2 topLeft = new Vector2(0,0);
    public Vector2 bottomRight = new Vector2(600, 350);

    Quaternion toRotation = Quaternion.identity;

    // Use this for initialization
    void Start()
    {
        toRotation = transform.rotation;
        // The rectangle is authored for a 960-wide screen; at 1920 wide both corners double, e.g.
        // (600,350) becomes (1200,700).
        topLeft = topLeft * Screen.width / 960.0f;
        bottomRight = bottomRight * Screen.width / 960.0f;
    }

    // Update is called once per frame
    void Update()
    {
        CheckTouch();

        CheckMouse();
    }

    void CheckTouch()
    {
        if (Input.touchCount > 0)
        {
            var touch = Input.GetTouch(0);

            if (touch.position.x < topLeft.x || touch.position.x > bottomRight.x)
                return;

            // Touch y counts from the bottom of the screen, so the vertical band runs from
            // Screen.height - bottomRight.y up to Screen.height - topLeft.y.
            if (touch.position.y > (Screen.height - topLeft.y) || touch.position.y < (Screen.height - bottomRight.y))
                return;
            
            float h = touch.deltaPosition.x * -touchScale;
            
            // Dragging right gives a negative yaw, so the object turns against the finger's
            // direction.
            toRotation = toRotation * Quaternion.Euler(0, h, 0);
        }

        //Rotate :D
        transform.rotation = Quaternion.Lerp(transform.rotation, toRotation, Time.deltaTime * drag);
    }

    void CheckMouse()
    {
        if (Input.GetMouseButton(0))
        {
            Vector2 pos = Input.mousePosition;
            if ( pos.x < topLeft.x ||  pos.x > bottomRight.x)
                return;

            if (pos.y > (Screen.height - topLeft.y) || pos.y < (Screen.height - bottomRight.y))
                return;

            // Mouse uses the axis delta instead of pixel delta, which is why it has its own scale.
            float h = Input.GetAxis("Mouse X") * -mouseScale;
            toRotation = toRotation * Quaternion.Euler(0, h, 0);
        }

        //Rotate :D
        transform.rotation = Quaternion.Lerp(transform.rotation, toRotation, Time.deltaTime * drag);
    }

    public void Reset(Vector3 _targetRotation)
    {
        toRotation = Quaternion.Euler(_targetRotation);
    }
}
