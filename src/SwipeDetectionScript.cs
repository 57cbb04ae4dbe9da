using UnityEngine;

/// <summary>
/// Tracks a drag from the press point, in viewport units. The values stay after release until the
/// next press, because the grid launches on the frame the button is up.
/// </summary>
public class SwipeDetectionScript : MonoBehaviour {

	public enum ECursor {
		Off,
		StartPos,
	}

	public enum ESwipe {
		None,
		Vector,
	}

	public float deadZone = 0.02f;								//Drag length before it counts as a swipe

	public ECursor cursorMode = ECursor.Off;
	public Vector2 lastSwipeVector { get; private set; }
	public ESwipe lastSwipeDirection { get; private set; }

	private Vector2 startPos;
	private bool tracking = false;

	private void Update() {
		if (cursorMode == ECursor.Off) {
			tracking = false;
			lastSwipeVector = Vector2.zero;
			lastSwipeDirection = ESwipe.None;
			return;
		}
		if (Input.GetMouseButtonDown(0)) {
			tracking = true;
			startPos = GetViewportMouse();
			lastSwipeVector = Vector2.zero;
			lastSwipeDirection = ESwipe.None;
		} else if (tracking && Input.GetMouseButton(0)) {
			lastSwipeVector = GetViewportMouse() - startPos;
			lastSwipeDirection = lastSwipeVector.magnitude > deadZone ? ESwipe.Vector : ESwipe.None;
		} else {
			tracking = false;
		}
	}

	private Vector2 GetViewportMouse() {
		return new Vector2(Input.mousePosition.x / Screen.width, Input.mousePosition.y / Screen.height);
	}
}
