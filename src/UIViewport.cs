/*
 * Fits this camera's viewport to the screen rectangle between two world markers as the source
 * camera sees them, and scales its orthographic size by the same height fraction on every late
 * update.
 */
using UnityEngine;

[ExecuteInEditMode]
[AddComponentMenu("NGUI/UI/Viewport Camera")]
[RequireComponent(typeof(Camera))]
public class UIViewport : MonoBehaviour
{
	public Camera			sourceCamera;
	public Transform		topLeft;
	public Transform		bottomRight;
	public float			fullSize = 1f;

	Camera mCam;

	void Start ()
	{
		mCam = GetComponent<Camera>();
		if (sourceCamera == null) sourceCamera = Camera.main;
	}

	void LateUpdate ()
	{
		if (topLeft != null && bottomRight != null)
		{
			Vector3 tl = sourceCamera.WorldToScreenPoint(topLeft.position);
			Vector3 br = sourceCamera.WorldToScreenPoint(bottomRight.position);

			// The rect is normalised: y starts at the bottom marker, so height is top minus
			// bottom.
			Rect rect = new Rect(tl.x / Screen.width,
								 br.y / Screen.height,
								(br.x - tl.x) / Screen.width,
								(tl.y - br.y) / Screen.height);

			float size = fullSize * rect.height;

			if (rect != mCam.rect) mCam.rect = rect;
			if (mCam.orthographicSize != size) mCam.orthographicSize = size;
		}
	}
}
