/*
 * Sizes this camera from the main camera's pixels per world unit over screen width, and stores
 * twice the world y of the screen's bottom edge.
 */
using UnityEngine;

public class CameraManager : MonoBehaviour {
    public void Resize() {
        float border = (Vars.MainCamera.WorldToScreenPoint(Vector3.zero).x - Vars.MainCamera.WorldToScreenPoint(new Vector3(-0.5f, 0, 0)).x) * 2;
        float power = border / Screen.width;
        GetComponent<Camera>().orthographicSize = power;
        float yOfBorders = Vars.MainCamera.ScreenToWorldPoint(Vector3.zero).y;
        Vars.ScreenHeight = Mathf.Abs(yOfBorders * 2);
    }
}
