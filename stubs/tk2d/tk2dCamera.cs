// Stand-in for the 2D Toolkit (tk2d) camera: a plain stand-in so the game's scripts run here.
using UnityEngine;

public class tk2dCameraSettings
{
	public float orthographicSize = 10f;
}

public class tk2dCamera : MonoBehaviour
{
	public tk2dCameraSettings CameraSettings = new tk2dCameraSettings();
	public float ZoomFactor = 1f;
}
