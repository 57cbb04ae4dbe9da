/*
 * Follows a tracked object vertically with a smoothed orthographic camera. Start records the
 * starting offset as the original one. LateUpdate eases the camera's anchor toward the object's
 * height on the line where x and z are zero, and eases the offset toward desiredOffsetToObject, so
 * both position and framing change gradually. Reset snaps the offsets back to the original.
 */
using UnityEngine;

public class CameraScript : MonoBehaviour
{
    public static CameraScript instance { get; private set; } //create as singleton

    public GameObject objectToTrack;
    public float cameraLerp = 1.0f;
    public Vector3 desiredOffsetToObject { get; set; }
    public Vector3 offsetToObject { get; set; }
    public Vector3 originalOffsetToObject { get; private set; }
    public Vector3 rotationSpeed;
    private Camera myCamera;

    public float minOrthSizePortrait = 9.0f;
    public Vector2 minOrthProportionsPortrait = new Vector2(1.0f, 1.0f);
    public float desiredSize { get; set; }

    /// <summary>
    /// Setting size also updates desiredSize, so the two agree afterwards.
    /// </summary>
    public float size { get { return myCamera.orthographicSize; } set { desiredSize = myCamera.orthographicSize = value; } }

	void Awake () 
    {
        //Singleton check
        if (instance != null)
        {
            Destroy(gameObject);
            return;
        }
        instance = this;

        myCamera = GetComponent<Camera>();

        desiredSize = myCamera.orthographicSize;
    }
	
	void Start ()
    {
        if (objectToTrack)
        {
            offsetToObject = transform.position - objectToTrack.transform.position;
        }

        originalOffsetToObject = offsetToObject;
        desiredOffsetToObject = offsetToObject;

    }
	
	void Update ()
    {
        
    }

    public void Reset()
    {
        offsetToObject = desiredOffsetToObject = originalOffsetToObject;

        rotationSpeed = Vector3.zero;
    }

    void LateUpdate()
    {
        if (objectToTrack)
        {
            Vector3 newPosition = objectToTrack.transform.position;
            newPosition.x = 0;
            newPosition.z = 0;

            Vector3 offset = transform.position - offsetToObject;
            // The step fraction is cameraLerp times the unscaled frame time, so the camera keeps
            // following while the game is paused. With cameraLerp 1 at 60 fps, about 1.7% of the
            // gap closes each frame, and Lerp clamps the fraction at 1.
            offset = Vector3.Lerp(offset, newPosition, cameraLerp * Time.unscaledDeltaTime);
            transform.position = offset + offsetToObject;

            offsetToObject = Vector3.Lerp(offsetToObject, desiredOffsetToObject, cameraLerp * Time.unscaledDeltaTime);
        }
    }

}
