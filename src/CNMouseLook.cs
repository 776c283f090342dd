/*
 * Turns joystick axes into accumulated yaw and pitch angles, clamps them, and applies them as the
 * local rotation of targetTrans, which defaults to the tagged main camera. The turn rate scales
 * with the camera's field of view. offsetX and offsetY add one-frame nudges that Update clears
 * after use.
 */
using UnityEngine;

public class CNMouseLook : MonoBehaviour
{
	public enum RotationAxes
	{
		MouseXAndY = 0,
		MouseX = 1,
		MouseY = 2
	}
	
	public
	CNAbstractController
		RotateJoystick;
	public RotationAxes axes = RotationAxes.MouseXAndY;
	public float offsetY = 0.0f;
	public float offsetX = 0.0f;
	public float rotationX = 0f;
	GameObject mainCam;
	public float sensitivityX = 15f;
	public float rotationY = 0f;
	public float sensitivityY = 15f;
	public float minimumX = -60f;
	public float maximumX = 60f;
	public float minimumY = -60f;
	public float maximumY = 60f;
	private Quaternion originalRotation;
	public GameObject targetTrans;
	
	void Start ()
	{
		// Find camera.
		mainCam = GameObject.FindWithTag ("MainCamera");
		// Make the rigid body not change rotation.   
		if (GetComponent<Rigidbody> ()) {
			GetComponent<Rigidbody> ().freezeRotation = true;
		}
		originalRotation = transform.localRotation;
		if (targetTrans == null) {
			targetTrans = mainCam;
		}
	}
	
	void Update ()
	{
		if (axes == RotationAxes.MouseXAndY) {
			float zoom = mainCam.GetComponent<Camera> ().fieldOfView;
			// Each frame adds axis × sensitivity / 30 × FOV: full stick, sensitivity 15 and FOV 60
			// give 30 degrees, and a narrower zoomed FOV turns proportionally slower. The
			// single-axis modes divide by 60 instead.
			rotationX += RotateJoystick.GetAxis ("Horizontal") * sensitivityX / 30 * zoom + offsetX;
			rotationY += RotateJoystick.GetAxis ("Vertical") * sensitivityY / 30 * zoom + offsetY;
			
			rotationX = ClampAngle (rotationX, minimumX, maximumX);
			rotationY = ClampAngle (rotationY, minimumY, maximumY);
			Quaternion xQuaternion = Quaternion.AngleAxis (rotationX, Vector3.up);
			Quaternion yQuaternion = Quaternion.AngleAxis (rotationY, Vector3.left);
			// Yaw is applied before pitch, so pitch turns about the already-yawed side axis;
			// originalRotation comes from this object's start rotation, not from targetTrans.
			targetTrans.transform.localRotation = originalRotation * xQuaternion * yQuaternion;
			} else if (axes == RotationAxes.MouseX) {
			float zoom = mainCam.GetComponent<Camera> ().fieldOfView;
			rotationX += RotateJoystick.GetAxis ("Horizontal") * sensitivityX / 60 * zoom + offsetX;
			rotationX = ClampAngle (rotationX, minimumX, maximumX);
			Quaternion xQuaternion = Quaternion.AngleAxis (rotationX, Vector3.up);
			targetTrans.transform.localRotation = originalRotation * xQuaternion;
			} else {
			float zoom = mainCam.GetComponent<Camera> ().fieldOfView;
			rotationY += RotateJoystick.GetAxis ("Vertical") * sensitivityY / 60 * zoom + offsetY;
			rotationY = ClampAngle (rotationY, minimumY, maximumY);
			Quaternion yQuaternion = Quaternion.AngleAxis (rotationY, Vector3.left);
			targetTrans.transform.localRotation = originalRotation * yQuaternion;
		}
		offsetY = 0;
		offsetX = 0;
	}
	
	/// <summary>
	/// Wraps by 360 only once before clamping: 370 becomes 10 and -400 becomes -40, then both are
	/// clamped into [min, max].
	/// </summary>
	public static float ClampAngle (float angle, float min, float max)
	{
		if (angle < -360F)
			angle += 360F;
		if (angle > 360F)
			angle -= 360F;
		return Mathf.Clamp (angle, min, max);
	}
}
