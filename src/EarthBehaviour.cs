/*
 * Turns the globe smoothly toward target angles and drives the camera animator by state. Start
 * seeds the targets from the current pose, so nothing turns until MoveEarth sets new ones, and
 * Update eases both axes every frame.
 */
using UnityEngine;

public class EarthBehaviour : MonoBehaviour
{
	public Animator camera;
	public Transform rotate_x;
	public Transform rotate_y;
	public float smooth_time = 0.5f;
	
	private float _want_x;
	private float _want_y;
	private float _speed_x;
	private float _speed_y;
	
	void Start()
	{
		_want_x = rotate_x.localEulerAngles.x;
		_want_y = rotate_y.localEulerAngles.y;
	}
	
	void Update()
	{
		UpdateRotate(rotate_x, 0, _want_x, ref _speed_x);
		UpdateRotate(rotate_y, 1, _want_y, ref _speed_y);
	}
	
	private void UpdateRotate(Transform t, int axis, float want, ref float speed)
	{
		var euler = t.localEulerAngles;
		// Angle-aware damping crosses the 0/360 wrap by the shorter way, and the per-axis speed
		// carries between frames through the ref field.
		euler[axis] = Mathf.SmoothDampAngle(euler[axis], want, ref speed, smooth_time);
		t.localEulerAngles = euler;
	}
	
	// state从0-2依次排列
	public enum CameraState
	{
		Far,
		View,
		Go
	}
	
	public void MoveCamera(CameraState state)
	{
		camera.SetInteger("state", (int)state);
	}
	
	public void MoveEarth(float x, float y)
	{
		_want_x = x;
		_want_y = y;
	}
}
