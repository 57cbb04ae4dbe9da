using UnityEngine;

public class LaunchArrowScript : MonoBehaviour {
	
	public GameObject arrow;
	public GameObject trajectory;
	
	private Vector3 destScale;
	private Vector3 destDirection;
	
	// Use this for initialization
	void Start () {
		destScale = arrow.transform.localScale;
	}
	
	// Update is called once per frame
	void Update () {
		
		// Scale
		arrow.transform.localScale =
			Vector3.Lerp(arrow.transform.localScale, 
			new Vector3(destScale.x, destScale.y, Mathf.Min(maxArrowLength, destScale.z)), // We want the trajectory line to take on whatever size is left.
			Time.deltaTime * lengthSpeed);
		
		// The arrow takes up to maxArrowLength and the trajectory takes the rest. With length 8
		// and max 5, the arrow is 5 and the trajectory is 4. With length 3, the arrow is 3 and the
		// trajectory is 1.
		trajectory.transform.localScale =
			Vector3.Lerp(trajectory.transform.localScale, 
			new Vector3(destScale.x, destScale.y, Mathf.Min(Mathf.Max(destScale.z - maxArrowLength, 0.0f)+1.0f, destScale.z)),  // Add 1 to give an overlap.
			Time.deltaTime * lengthSpeed);
		
		// Rotate
		arrow.transform.forward = Vector3.Lerp(arrow.transform.forward, destDirection, Time.deltaTime * rotSpeed);
	}
	
	public void SetPosition(Vector3 position) {
		transform.localPosition = position;
	}
	
	public Vector3 GetPosition() {
		return transform.localPosition;
	}
	
	/// <summary>
	/// Only the length changes; the arrow keeps its current x and y scale. With a zero direction
	/// the previous aim is kept.
	/// </summary>
	public void SetArrow(Vector3 direction, float length, bool instant = false) {
		destScale = new Vector3(arrow.transform.localScale.x, arrow.transform.localScale.y, length);
		if(instant)
		{
			arrow.transform.localScale = new Vector3(destScale.x, destScale.y, Mathf.Min(maxArrowLength, destScale.z));
			trajectory.transform.localScale = new Vector3(destScale.x, destScale.y, Mathf.Min(Mathf.Max(destScale.z - maxArrowLength, 0.0f)+1.0f, destScale.z));
		}
		
		
		// Don't let the direction vector be perpendicular to the forward direction, because
		// RotateTowards is undefined in that case.
		if(direction.magnitude > 0.0f)
		{
			float angle = Vector3.Angle(Vector3.forward, direction);
			// This caps the aim at maxLaunchAngle from straight ahead; 70 degrees by default.
			if(angle > maxLaunchAngle) {
				direction = Vector3.RotateTowards(Vector3.forward, direction, maxLaunchAngle * Mathf.Deg2Rad, 1.0f);
			}
			
			destDirection = direction;
			if(instant)
			{
				arrow.transform.forward = destDirection;
			}
		}
	}
	
	public Vector3 GetArrowDirection() {
		return arrow.transform.forward;
	}
	
	
	
	public float maxLaunchAngle = 70.0f;
	public float lengthSpeed = 15.0f;
	public float rotSpeed = 10.0f;
	public float maxArrowLength = 5.0f;
}
