/*
 * At Start, sets the camera's depth texture mode to Depth only if it is currently None.
 */
using UnityEngine;

[RequireComponent (typeof (Camera))]
public class EnableCameraDepthInForward : MonoBehaviour
{
	void Start ()
	{
		Set();
	}

	void Set ()
	{
		if (GetComponent<Camera>().depthTextureMode == DepthTextureMode.None)
			GetComponent<Camera>().depthTextureMode = DepthTextureMode.Depth;
	}
}
