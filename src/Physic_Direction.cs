using UnityEngine;

public class Physic_Direction : MonoBehaviour {

	bool _running;

	public Transform _myTrans;
	public Vector3 _myBaseRotation;
	public Vector3 _myEulers;
	public Vector3 _mousePos;

	float _height;
	float _width;
	public float _xOff;
	public float _yOff;

	/// <summary>
	/// Captured when the object is created, before FixedUpdate starts replacing Physics.gravity;
	/// OnDestroy puts it back, so the next board captures the same base.
	/// </summary>
	Vector3 _base_Gravitiy = Physics.gravity;

	public Vector2 _startMousePos;

	// Use this for initialization
	void Start () {
	
		_height = Screen.height;
		_width = Screen.width;
		_myTrans = transform;
		_myBaseRotation = _myTrans.eulerAngles;
	}
	
	// Update is called once per frame
	void Update () {
	
		if (_running) {

			_mousePos = Input.mousePosition;

			// At the start point the offset is -0.5. Dragging one full screen width or height
			// changes it by 1.
			_xOff = -0.5f + (_mousePos.x - _startMousePos.x) / _width;
			_yOff = -0.5f + (_mousePos.y - _startMousePos.y) / _height;

		}

	}

	void FixedUpdate () {

		Vector3 r = _myTrans.eulerAngles;
		// Each unit of offset tilts 30 degrees, so at the start point (-0.5) the tilt is 15
		// degrees off the base.
		r.x = _myBaseRotation.x + 30f * -_xOff;
		r.z = _myBaseRotation.z + 30f * -_yOff;
		
		_myTrans.eulerAngles = r;


		// Gravity follows the tilted up axis at twice the base vertical strength: -9.81 becomes
		// 19.62 along -up.
		Physics.gravity = _myTrans.up * _base_Gravitiy.y * 2;
	}



	void OnDestroy () {

		Physics.gravity = _base_Gravitiy;
	}

	void OnGUI () {


		//test button to create the start mouse point

		if (!_running) {
			if (GUI.Button(new Rect(290,295,40,30),"Click")) {
				_running = true;
				_lockMouse();
			}
		}
	}

	void _lockMouse() {
		
		
		Screen.lockCursor = true;
		_mousePos = Input.mousePosition;

		_startMousePos.x = _mousePos.x;
		_startMousePos.y= _mousePos.y;
		
	}
}
