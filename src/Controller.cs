using UnityEngine;

/// <summary>
/// Race-mode camera and input controller; CameraState is true once the camera is in place.
/// </summary>
public class Controller : MonoBehaviour
{
	public static Controller instance;

	public bool CameraState = true;

	void Awake()
	{
		instance = this;
	}
}
