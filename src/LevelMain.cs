/*
 * Runs one ball-labyrinth level. LevelInit swaps each placeholder in kugelGOs for a spawned ball
 * with its start ring, shadow and sparkle, and loads the per-difficulty tuning. LevelRun, through
 * LevelPrepare, places the balls, restores collisions and resets level props. Update reads the
 * accelerometer and keeps rings, shadows, sparkles and glow in step, and FixedUpdate pushes each
 * ball by tilt or joystick. Other components report hole, rest, ice, bolt and checkpoint contacts
 * with a collider, which is matched to an index of _kugeln shared by all per-ball arrays, so
 * LevelInit must run before LevelRun.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class LevelMain : MonoBehaviour 
{
	#region public
	public string myName = "LevelMain";
	public int ballsForWin = 1;
	/// <summary>
	/// Index of the ball whose loss last ended a run (hole, fall or bolt); -1 until then, which
	/// makes NeedFromStart return true.
	/// </summary>
	private int _lastKugelInHole = -1;
	/// <summary>
	/// Filled in the editor with placeholders; LevelInit destroys them and stores the spawned balls
	/// in the same slots, so later code finds the real balls here.
	/// </summary>
	public GameObject[] kugelGOs = new GameObject[1];
	#endregion
	
	#region private
	private static LevelMain _instance;
	/// <summary>
	/// Count shown in the target text; WinHoleHit increments it and Resting overwrites it with
	/// _restingCount.
	/// </summary>
	private int _ballsInTarget;
	/// <summary>
	/// The index of a body here is the ball id used by every per-ball array and returned by
	/// GetRB_ID.
	/// </summary>
	private Rigidbody[] _kugeln;
	private Transform[] _kugelnTransform;
	private Dictionary<int, GameObject> _mainObjects = new Dictionary<int, GameObject>();
	/// <summary>
	/// Spawn positions, used to place balls on a fresh start and as fallback on a checkpoint
	/// restart.
	/// </summary>
	private Vector3[] _initPos;
	private bool _initialised = false;
	
	public float[] soundSpeeds;
	/// <summary>
	/// Cleared when a ball has gone through a win hole that did not finish the level; FixedUpdate
	/// skips such balls until a fresh LevelPrepare.
	/// </summary>
	public bool[] _availableBalls;
	/// <summary>
	/// True while the ball sits in a rest hole (set by Resting); such balls keep their place on a
	/// checkpoint restart and get only 20% of the joystick push.
	/// </summary>
	public bool[] _restingBalls;
	private int _restingCount;
	
	public float[] kugelVelocity;
	public GameObject _kugelPrefab;
	public GameObject _shadowPrefab;
	private GameObject[] _deactivators;
	
	public Collider[] _myGrounds;
	public Collider ResetCollider;
	
	/// <summary>
	/// The arrays below are indexed 0–2 by GameManager.Instance.Difficulty and filled in LevelInit;
	/// UpdateDifficulty copies one entry of each into the matching scalar.
	/// </summary>
	private float[] _maxVels = new float[3];
	private float _maxVel = 6f;
	private Rigidbody[] _startRings;
	private bool _startRingMoving = false;
	
	private GameObject[] _shadows;
	private Transform[] _shadowsTransforms;
	
	private GameObject[] _sparkles;
	private Transform[] _sparkleTransforms;
	private Vector3 _sparkleOffset;
	private Transform _glowTransform;
	public Material lightMat;
	#endregion
	
	[System.NonSerialized]
	public GameManager.LevelTestModes currentTestMode = GameManager.LevelTestModes.None;

	private bool _running = false;
	
	private Vector3 _base_Gravity;
	private Vector3[] _base_gravities = new Vector3[3];
	private float _proportional;
	private float[] _proportionals = new float[3];
	private float _acc;
	private float[] _accs = new float[3];
	private float _clamp;
	private float[] _clamps = new float[3];
	private float _rbFriction;
	private float[] _friction = new float[3];
	
	public Transform _myTrans;
	
	public Vector3 _myBaseRotation;
	public Vector3 _myEulers;
	
	public Transform _physicsTransform;
	
	private float _accelerometerUpdateInterval = 1.0f / 60.0f;
	private float _lowPassKernelWidthInSeconds = 0.1f;
	
	private float _lowPassFilterFactor;
	private Vector3 _lowPassValue = Vector3.zero;   
	
	private Vector3 _deviceGravity;
	
	public Vector3 _mousePos;
	
	private float _height;
	private float _width;
	
	public float _xOff;
	public float _yOff;
	
	private Vector2 _joyAxis = Vector2.zero;
	private Vector2 _joySpeed = Vector2.zero;
	private float[] _joySpeeds = new float[3];
	private float _joyAcc;
	/// <summary>
	/// Joystick speed is multiplied by this on each physics step while the stick is centred.
	/// </summary>
	private float _joyDecc = 0.965f;
	/// <summary>
	/// Step by which joystick speed moves toward the stick axis on each physics step.
	/// </summary>
	private float _accDelta = 0.05f;
	
	public Vector2 _startMousePos;
	private int _difficulty;
	
	private float _maxAngle = 45;
	
	public float backGroundScale = 1.0f;
	
	/// <summary>
	/// Checkpoint spot per ball; Vector3.zero means none yet.
	/// </summary>
	public Vector3[] _lastGoodPosition;
	/// <summary>
	/// Spot before the last one; Vector3.one is the unset marker placed by LevelInit, which
	/// LastGoodPosition and LevelPrepare test for.
	/// </summary>
	public Vector3[] _previousGoodPosition;
	
	/// <summary>
	/// Set through OnIce; a ball on ice keeps the velocity held in _storedVel instead of getting
	/// new push.
	/// </summary>
	private bool[] _onIce;
	private Vector3[] _storedVel;
	
	public bool flashLight;
	
	public bool keys;
	private GameObject _keyRoot;
	private Lock[] _locks;
	
	public bool bolts;
	private BoltRoot _boltRoot;
	
	public bool gems;
	public DiamondRoot _diamondRoot;
	
	public System.Collections.Generic.Dictionary<int, GameObject> MainObjects 
	{
		get { return _mainObjects; }
	}
	
	/// <summary>
	/// Found once by FindObjectOfType and cached; stays null, and is searched again on each access,
	/// while no LevelMain is in the scene.
	/// </summary>
	public static LevelMain Instance
	{  
		get
		{
			if(_instance == null)
			{
				_instance = FindObjectOfType(typeof(LevelMain)) as LevelMain; 
			}
			return _instance;
		}
	}	
	

	
	void Start() 
	{
		_lowPassFilterFactor = _accelerometerUpdateInterval / _lowPassKernelWidthInSeconds;
        _lowPassValue = Input.acceleration;
	}
	
	/// <summary>
	/// The camera is parented to this object so it moves with it; GameObject.Find returns null when
	/// no object is named "GameCamera", and the next line then throws.
	/// </summary>
	void Awake()
	{
		GameObject _cam = GameObject.Find("GameCamera");
		_cam.transform.parent = transform;
	}
	
	/// <summary>
	/// Allocates every per-ball array that Update, FixedUpdate and the contact callbacks index, so
	/// it must run once before LevelRun.
	/// </summary>
	public void LevelInit()
	{
		_sparkleOffset = new Vector3(-0.03f, 0.3f, -0.07f);
		_ballsInTarget = 0;
		UpdateTargetsToWin();
		
		_deactivators = GameObject.FindGameObjectsWithTag("Deactivator");
		
		_lastGoodPosition = new Vector3[kugelGOs.Length];
		_previousGoodPosition = new Vector3[kugelGOs.Length];
		_storedVel = new Vector3[kugelGOs.Length];
		
		_kugeln = new Rigidbody[kugelGOs.Length];
		_onIce = new bool[kugelGOs.Length];
		_availableBalls = new bool[kugelGOs.Length];
		_restingBalls = new bool[kugelGOs.Length];
		soundSpeeds = new float[kugelGOs.Length];
		
		for(int i = 0; i < kugelGOs.Length; i++)
		{
			_availableBalls[i] = true;
			_restingBalls[i] = false;
			soundSpeeds[i] = 0;
		}
			

		
		// Zero for last and one for previous are the no-checkpoint markers.
		for(int i = 0; i < _lastGoodPosition.Length; i++)
		{
			_lastGoodPosition[i] = Vector3.zero;
			_previousGoodPosition[i] = Vector3.one;
		}
		
		ResetOnIce();
		
		_height = Screen.height;
		_width = Screen.width;
		
		_myTrans = _physicsTransform;
		_myBaseRotation = _myTrans.eulerAngles;
		
		_base_gravities[0] = new Vector3(0, -18, 0);
		_base_gravities[1] = new Vector3(0, -18, 0);
		_base_gravities[2] = new Vector3(0, -18, 0);
		
		
		_proportionals = new float[3];
		_proportionals[0] = 4;
		_proportionals[1] = 2.5f;
		_proportionals[2] = 1.5f;
		
		_maxVels[0] = 2.8f;
		_maxVels[1] = 3.6f;
		_maxVels[2] = 4.5f;
		
		_accs[0] = 200;
		_accs[1] = 260;
		_accs[2] = 320;
		
		_clamps[0] = 0.6f;
		_clamps[1] = 0.4f;
		_clamps[2] = 0.4f;
		
		
		_friction[0] = 0.5f;
		_friction[1] = 0.3f;
		_friction[2] = 0.1f;
		
		_joySpeeds[0] = 2.5f;
		_joySpeeds[1] = 3.0f;
		_joySpeeds[2] = 3.5f;
		
		
		Object _startRingPrefab = Resources.Load("StartRing",typeof(GameObject));
		
		_kugelnTransform = new Transform[kugelGOs.Length];
		_startRings = new Rigidbody[kugelGOs.Length];
		
		_initPos = new Vector3[kugelGOs.Length];
		
		_shadows = new GameObject[kugelGOs.Length];
		_shadowsTransforms = new Transform[kugelGOs.Length];
		
		_sparkles = new GameObject[kugelGOs.Length];
		_sparkleTransforms = new Transform[kugelGOs.Length];
		
		int _kugelCount = 0;
		// Each placeholder must have a parent; the spawned ball, start ring, shadow and sparkle
		// are all put under it.
		foreach(GameObject _kugelGO in kugelGOs)
		{
			GameObject _kugelInstance = Instantiate(_kugelPrefab) as GameObject;
			
			GameObject _levelHolder = _kugelGO.transform.parent.gameObject;
			
			_kugelInstance.transform.parent = _levelHolder.transform;
			_kugelInstance.transform.position = _kugelGO.transform.position;
			
			_kugelnTransform[_kugelCount] = _kugelInstance.transform;
			_kugeln[_kugelCount] = _kugelInstance.GetComponentInChildren<Rigidbody>();
			// On first init _rbFriction still holds its default 0; the UpdateDifficulty call after
			// the loop sets the chosen difficulty's friction. Reading Collider.material gives that
			// collider its own material copy, so each ball is set apart.
			_kugeln[_kugelCount].GetComponentInParent<Collider>().material.dynamicFriction = _rbFriction;
			
			GameObject _startRingInstance = Instantiate(_startRingPrefab) as GameObject;
			_startRingInstance.transform.parent = _levelHolder.transform;
			_startRingInstance.transform.position = _kugelInstance.transform.position;
			_startRings[_kugelCount] = _startRingInstance.GetComponent<Rigidbody>();
			
			
			// Needs an object named "Bottom" with a BoxCollider, and a MeshCollider under the ring
			// prefab.
			Physics.IgnoreCollision(GameObject.Find("Bottom").GetComponent<BoxCollider>().collider, _startRingInstance.GetComponentInChildren<MeshCollider>().collider);
			
			
			_initPos[_kugelCount] = _kugeln[_kugelCount].position;
			
			kugelGOs[_kugelCount] = _kugelInstance;
			
			// Destroy takes effect at the end of the frame; the slot already holds the new ball.
			Destroy(_kugelGO);
			
			_shadows[_kugelCount] = Instantiate(_shadowPrefab) as GameObject;
			_shadows[_kugelCount].transform.parent = _levelHolder.transform;
			_shadowsTransforms[_kugelCount] = _shadows[_kugelCount].transform;
			
			_sparkles[_kugelCount] = Instantiate(Resources.Load ("sparkle")) as GameObject;
			_sparkleTransforms[_kugelCount] = _sparkles[_kugelCount].transform;
			_sparkleTransforms[_kugelCount].parent = _levelHolder.transform;
			
			// The glow circle exists only for single-ball levels. _glowTransform stays null
			// otherwise, so Update and Win use it only on those.
			if(kugelGOs.Length == 1)
			{
				if(GameManager.Instance.flashLight || flashLight)
				{
					GameObject _circle = Instantiate(Resources.Load ("circle")) as GameObject;
					_circle.transform.parent = _levelHolder.transform;
					_glowTransform = _circle.transform;
					_glowTransform.position = _initPos[_kugelCount];
					Vector3 _pos = _initPos[_kugelCount];
					_pos.y = 1.4f;
					_glowTransform.position = _pos;
					_circle.GetComponent<TweenScale>().enabled = false;
				}
			}
			
			_kugelCount++;
		}
		
		UpdateDifficulty();
		
		_startRingMoving = false;
		
		if(GameManager.Instance.keys || keys)
		{
			// Needs an object named "keyRoot"; with keys off _locks stays null, which LevelPrepare
			// checks.
			_keyRoot = GameObject.Find("keyRoot");
			_locks = _keyRoot.GetComponentsInChildren<Lock>();
		}
		
		GUIRoot.Instance.ChangeBackGroundScale(backGroundScale);
		
		if(bolts)
		{
			_boltRoot = GetComponentInChildren<BoltRoot>();
		}
		
		if(gems)
		{
			_diamondRoot = GetComponentInChildren<DiamondRoot>();
		}
		
		// Every child with an Init method gets the call; children without one are skipped.
		BroadcastMessage("Init", SendMessageOptions.DontRequireReceiver);
		
		_initialised = true;
	}
	
	/// <summary>
	/// Example with Difficulty 1: gravity (0, -18, 0), top speed 3.6, tilt force 260, tilt clamp
	/// 0.4, friction 0.3 and joystick factor 3.0. A Difficulty outside 0–2 throws, and _kugeln must
	/// already be filled.
	/// </summary>
	public void UpdateDifficulty()
	{
		_difficulty = GameManager.Instance.Difficulty;
		_base_Gravity = _base_gravities[_difficulty];
		_proportional = _proportionals[_difficulty];
		
		_maxVel = _maxVels[_difficulty];
		
		_acc = _accs[_difficulty];
		
		_clamp = _clamps[_difficulty];
		
		_rbFriction = _friction[_difficulty];
		
		_joyAcc = _joySpeeds[_difficulty];
		
		if(_kugeln.Length > 0)
		{
			foreach(Rigidbody _kugel in _kugeln)
			{
				_kugel.GetComponentInParent<Collider>().material.dynamicFriction = _rbFriction;
			}
		}
	}
	
	/// <summary>
	/// One-ball levels hide the counter with "none"; otherwise one of three balls in target shows
	/// "1/3".
	/// </summary>
	private void UpdateTargetsToWin()
	{
		if(ballsForWin == 1)
		{
			GUIRoot.Instance.UpdateTargetsToWin("none");
		}
		else
		{
			string _ballsString = _ballsInTarget.ToString() + "/" + ballsForWin.ToString();
		
			GUIRoot.Instance.UpdateTargetsToWin(_ballsString);
		}
	}
	
	/// <summary>
	/// A fresh start (fromCheckpoint false) makes every ball available, zeroes the target count and
	/// resets diamonds and locks; a checkpoint restart keeps those.
	/// </summary>
	public void LevelPrepare(bool fromCheckpoint)
	{
		Physics.gravity = _base_Gravity;
		
		_joySpeed.x = 0;
		_joySpeed.y = 0;
		
		_myTrans.eulerAngles = _myBaseRotation;
		
		int _kugelCount = 0;
		
		if(!fromCheckpoint)
			_ballsInTarget = 0;
		
		UpdateTargetsToWin();
		foreach(Rigidbody _kugel in _kugeln)
		{
			if(!fromCheckpoint)
			{
				_availableBalls[_kugelCount] = true;
			}
			
			if(_availableBalls[_kugelCount])
			{
				_kugel.rigidbody.constraints = RigidbodyConstraints.None;
				
				if(_restingBalls[_kugelCount] && fromCheckpoint)
				{
					
				}
				else
				{
					// Every non-resting available ball first goes to its spawn point and, on a
					// checkpoint restart, to its last good position if it has one.
					_kugel.position = _initPos[_kugelCount];
					
					if(_lastGoodPosition[_kugelCount] != Vector3.zero && fromCheckpoint)
					{
						_kugeln[_kugelCount].position = _lastGoodPosition[_kugelCount];
					}
				}
				
				// Turns ball-to-ball collisions back on, undoing LetBallPass.
				foreach(Rigidbody _coll in _kugeln)
				{
					Collider _col = _coll.collider;
					if(_col != _kugel.collider)
					{
						Physics.IgnoreCollision(_col, _kugel.collider, false);
					}
				}
			}
			
			// Every ball, available or not, is stopped.
			_kugeln[_kugelCount].velocity = Vector3.zero;
			
			_kugelCount++;
		}
		
		_kugelCount = 0;
		foreach(Rigidbody _kugel in _kugeln)
		{
			
			// Only on a checkpoint restart: a ball other than the one lost, not resting and within
			// 0.3 of the lost ball's last good position goes back to its own previous good
			// position, or its spawn point if that is still a marker, so the two do not overlap.
			// _lastKugelInHole must be 0 or more here.
			if(fromCheckpoint)
			if(_kugelCount != _lastKugelInHole && _restingBalls[_kugelCount] == false)
			{
				Vector3 _ballPos = _kugeln[_kugelCount].position;
				
				foreach(Vector3 _lastGood in _lastGoodPosition)
				{
					if(_ballPos == _lastGoodPosition[_lastKugelInHole] || Vector3.Distance(_ballPos, _lastGoodPosition[_lastKugelInHole]) < 0.3f)
					{
									
						if(_previousGoodPosition[_kugelCount] == Vector3.zero || _previousGoodPosition[_kugelCount] == Vector3.one)
							_previousGoodPosition[_kugelCount] = _initPos[_kugelCount];
						
						_kugeln[_kugelCount].position = _previousGoodPosition[_kugelCount];
					}
				}
			}
			
			// Start ring placed at each ball's final position.
			ResetStartRing(_kugelCount, _kugeln[_kugelCount].position);
			
			_kugelCount++;
		}
		
		ResetOnIce();
		
		BroadcastMessage("Run", SendMessageOptions.DontRequireReceiver);	
		
		TimeManager.TimePaused(false);
		
		// Ground collisions are turned back on for each ball, undoing DeactivateGround,
		// LetBallPass and the rest-hole handling.
		if(_myGrounds.Length > 0)
		{
			foreach(Collider _groundCollider in _myGrounds)
			{
				foreach(GameObject kugelGO in kugelGOs)
				{
					Collider levelCol = kugelGO.GetComponent<Collider>();
					Physics.IgnoreCollision(_groundCollider, levelCol, false);
				}
			}
		}
		
		// Only the first LevelPrepare disables it; the field is then cleared, so later calls skip
		// this.
		if(ResetCollider)
		{
			ResetCollider.enabled = false;
			ResetCollider = null;
		}
		
		if(_boltRoot)
		{
			_boltRoot.Reset();
		}
		
		if(_diamondRoot && !fromCheckpoint)
		{
			_diamondRoot.Reset();
		}
		
		if(_locks != null)
		if(!fromCheckpoint)
		{
			ResetLocks();
		}
	}
	
	/// <summary>
	/// -1 when rb is not one of the balls.
	/// </summary>
	public int GetRB_ID(Rigidbody rb)
	{
		return System.Array.IndexOf(_kugeln, rb);
	}
	
	/// <summary>
	/// Flags are set before LevelPrepare so that the direct Update call places shadows and sparkles
	/// and starts lowering rings in the same frame.
	/// </summary>
	public void LevelRun(bool fromCheckPoint)
	{
		_running = true;
		_startRingMoving = true;
		LevelPrepare(fromCheckPoint);
		Update();
		UpdateTargetsToWin();
	}
	
	void Update() 
	{
		if(_initialised)
		{
			if(_running)
			{
				// Normalised only when longer than 1, so each component lies in -1..1 before the
				// clamps in FixedUpdate.
				_deviceGravity = Input.acceleration;
				if (_deviceGravity.sqrMagnitude > 1.0)
		        	_deviceGravity.Normalize();
			}
		
			// Recounted each frame: each ring already at or below -0.1 lowers it, so it reaches 0
			// only when every ring is down.
			int _ringsSinking = _kugeln.Length;
			
			for(int i = 0; i < _kugeln.Length; i++ )
			{
				Vector3 _ballPos = _kugelnTransform[i].position;
				// Shadow and sparkle follow 0.1 below the ball centre.
				_ballPos.y -= 0.1f;
				
				_shadowsTransforms[i].position = _ballPos;
				_sparkleTransforms[i].position = _ballPos + _sparkleOffset;
				
				if(GameManager.Instance.flashLight || flashLight)
				{
					if(_running)
					if(_kugeln.Length == 1)
					{
						_ballPos.y = 1.4f;
						_glowTransform.position = _ballPos;
					}
				}
				
				if(_startRingMoving)
				{
					Vector3 _ringPos = _startRings[i].position;
					// Rings sink 0.5 units per second; one starting at y 0.4 takes 1 s to reach
					// -0.1, then jumps to -2.
					_ringPos.y -= 0.5f * Time.deltaTime;
					
					if(_ringPos.y <= -0.1f)
					{
						_ringsSinking--;
						_ringPos.y = -2;
					}
					
					if(_ringsSinking == 0)
					{
						_startRingMoving = false;
					}
					
					_startRings[i].position = _ringPos;
					
					// Called once per ring each frame while rings sink.
					GameManager.Instance.DelayStartTime();
				}
				
			}
		}
	}
	
	/// <summary>
	/// Called with a checkpoint object and the entering collider. Example: last (0,0,0) and
	/// previous (1,1,1) from LevelInit, checkpoint at P: previous becomes (0,0,0) and last becomes
	/// P; touching P again changes nothing.
	/// </summary>
	public void LastGoodPosition(GameObject posObject, Collider collider)
	{
		Rigidbody _kugel = collider.rigidbody;
		for(int i = 0; i < _kugeln.Length; i++)
		{
			if(_kugel == _kugeln[i])
			{
				if(posObject.transform.position != _lastGoodPosition[i] && _lastGoodPosition[i] != _previousGoodPosition[i])
				{
					_previousGoodPosition[i] = _lastGoodPosition[i];
					_lastGoodPosition[i] = posObject.transform.position;
				}
			}
		}
	}
	
	/// <summary>
	/// False only when the ball lost last has a last good position; true when no ball has been lost
	/// yet.
	/// </summary>
	public bool NeedFromStart()
	{
		bool _ret = true;
		
		for(int i = 0; i < (_lastGoodPosition.Length); i++)
		{
			Vector3 _lastGood = _lastGoodPosition[i];
			if(i == _lastKugelInHole && _lastGood != Vector3.zero)
			{
				_ret = false;
				break;
			}
		}
		
		return _ret;
	}
	
	public void ResetOnIce()
	{
		for(int i = 0; i < (_onIce.Length); i++)
		{
			_onIce[i] = false;
		}
	}
	
	public void OnIce(Collider col, bool onIce)
	{
		for(int i = 0; i < (_kugeln.Length); i++)
		{
			if(col.rigidbody == _kugeln[i])
			{
				_onIce[i] = onIce;
			}
		}
	}
	
	/// <summary>
	/// For each available ball, tilt mode adds a force and joystick mode sets the velocity
	/// directly; a ball on ice keeps the velocity stored before it got there.
	/// </summary>
	void FixedUpdate()
	{
		if(_initialised && _running)
		{
			Vector3 _acceleration;
			float _highest = 0;
			
			for(int i = 0; i < _kugeln.Length; i++)
			{
				if(!_availableBalls[i])
					continue;
				
				// _highest is the running maximum over balls checked so far, so the PlayerMove
				// call for the last available ball gets the top speed.
				float _speed = soundSpeeds[i];
				if(_speed > _highest)
					_highest = _speed;
				
				if(GUIRoot.Instance.joyEnabled == false)
				{
					if(_onIce[i] == false)
					{
						_acceleration = new Vector3();
						// Axes cross: device y drives world x with flipped sign and device x
						// drives world z. Example at difficulty 0 (clamp 0.6, force 200): device y
						// 0.8 clamps to 0.6, giving x force -120.
						_acceleration.x = Mathf.Clamp(_deviceGravity.y, -_clamp, _clamp) * -_acc;
						_acceleration.z = Mathf.Clamp(_deviceGravity.x, -_clamp, _clamp) * _acc;
						
						float _velX = _kugeln[i].velocity.x;
						float _velZ = _kugeln[i].velocity.z;
						
						// At top speed the force on that axis is dropped only when it would push
						// further the same way; braking force still applies.
						if((_velX >= _maxVel && _deviceGravity.y < 0) || (_velX <= -_maxVel && _deviceGravity.y > 0))
						{
							_acceleration.x = 0;
						}
						if((_velZ >= _maxVel && _deviceGravity.x > 0) || (_velZ <= -_maxVel && _deviceGravity.x < 0))
						{
							_acceleration.z = 0;
						}
						
						
						_storedVel[i] = _kugeln[i].velocity;
						_kugeln[i].AddForce(_acceleration);
					}
					else
					{
						_kugeln[i].velocity = _storedVel[i];
					}
				}
				else
				{	
					if(_onIce[i] == false)
					{
						_acceleration = new Vector3();
						
						// Keeps the ball's own vertical speed, so gravity still acts while x and z
						// are set.
						_acceleration.y = _kugeln[i].velocity.y;
						
						if(_joyAxis.y != 0)
						{
							// Speed moves 0.05 per step toward the stick value and stops there.
							// Example: stick y at 1 from rest reaches 1 after 20 steps, giving x
							// velocity -3 at factor 3.0; released, it decays by 0.965 per step,
							// about half after 20 steps.
							_joySpeed.x = _joyAxis.y > 0? Mathf.Min(_joySpeed.x + _accDelta, _joyAxis.y) : Mathf.Max(_joySpeed.x - _accDelta, _joyAxis.y);
						}
						else
						{
							_joySpeed.x *= _joyDecc;
						}
						
						if(_joyAxis.x != 0)
						{
							_joySpeed.y = _joyAxis.x > 0? Mathf.Min(_joySpeed.y + _accDelta, _joyAxis.x) : Mathf.Max(_joySpeed.y - _accDelta, _joyAxis.x);
						}
						else
						{
							_joySpeed.y *= _joyDecc;
						}
						
						_acceleration.x = -_joySpeed.x * _joyAcc;
						_acceleration.z = _joySpeed.y * _joyAcc;
						
						if(_restingBalls[i])
						{
							_acceleration.x *= 0.2f;
							_acceleration.z *= 0.2f;
						}
						
						_storedVel[i] = _acceleration;
					}
					else
					{
						_acceleration = _storedVel[i];
					}
					
					_kugeln[i].velocity = _acceleration;
				}
				
				SoundManager.Instance.PlayerMove(_highest);
			}
		}
	}
	
	public void UpdateSoundSpeed(int id, float speed)
	{
		soundSpeeds[id] = speed;
	}
	
	public void AllSoundSpeedsZero()
	{
		
		for(int i = 0; i < soundSpeeds.Length; i++)
		{
			soundSpeeds[i] = 0;
		}
		
		SoundManager.Instance.PlayerMove(0);
	}
	
	/// <summary>
	/// True only on exact equality.
	/// </summary>
	public bool WinCondition()
	{
		if(_ballsInTarget == ballsForWin)
		{
			return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// The ball that brings the count to ballsForWin ends the run through DeactivateGround and gets
	/// the ground aura; earlier balls fall through the ground, leave play and go silent. A non-ball
	/// collider gives index -1 and throws; hits after the target only refresh the text.
	/// </summary>
	public void WinHoleHit(Collider coll, Transform root)
	{
		if(_ballsInTarget < ballsForWin)
		{
			_ballsInTarget++;
			
			if(_ballsInTarget == ballsForWin)
			{
				DeactivateGround(coll);
				
				GameObject _circle = CFX_SpawnSystem.GetNextObject(SettingsManager.Instance.groundAura, true);
				_circle.transform.position = root.position;
			}
			else
			{
				LetBallPass(coll);
				
				int _id = System.Array.IndexOf(_kugeln, coll.rigidbody);
				_availableBalls[_id] = false;
				soundSpeeds[_id] = 0;
			}
		}
		
		UpdateTargetsToWin();
	}
	
	public void ScaleUpFlash()
	{
		_glowTransform.GetComponent<TweenScale>().enabled = true;
	}
	
	/// <summary>
	/// _ballsInTarget follows the resting count; when it equals ballsForWin, IngameWin is raised
	/// and every ball's horizontal speed drops to 10%.
	/// </summary>
	public void Resting(Collider coll, bool state)
	{
		Rigidbody _rb = coll.rigidbody;
		for(int i = 0; i < (_kugeln.Length); i++)
		{
			if(_rb == _kugeln[i])
			{
				_restingBalls[i] = state;
				
				_restingCount = state ? _restingCount + 1 : _restingCount - 1;
				
				_ballsInTarget = _restingCount;
				
				UpdateTargetsToWin();
			
				if(_restingCount == ballsForWin)
				{
					GameManager.Instance.OnEvent(GameManager.Events.IngameWin);
					
					for(int j = 0; j < _kugeln.Length; j++)
					{
						_kugeln[j].velocity = new Vector3(_kugeln[j].velocity.x * 0.1f, _kugeln[j].velocity.y, _kugeln[j].velocity.z * 0.1f);
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Moved out of view and frozen; LevelPrepare clears the constraints only for available balls.
	/// </summary>
	public void DisableBall(Collider collider)
	{
		collider.rigidbody.position = new Vector3(0, -10, 0);
		collider.rigidbody.constraints = RigidbodyConstraints.FreezeAll;
	}
	
	/// <summary>
	/// Acts once per run, since later calls find _running false. The lost ball keeps 10% of its
	/// horizontal speed and drops through the ground; the others freeze and, unless on ice or
	/// within 0.5 of a Deactivator-tagged object, store their place as last good position.
	/// </summary>
	public void DeactivateGround(Collider collider)
	{
		Debug.Log(" #### hole ");
		if(!_running)
		{
			return;
		}
		
		Rigidbody _kugel = collider.rigidbody;
		
		_running = false;
		
		for(int i = 0; i < _kugeln.Length; i++)
		{
			
			if(_kugel == _kugeln[i])
			{
				_lastKugelInHole = i; 
				
				Vector3 _vel = _kugeln[i].velocity;
				_vel.x *= 0.1f;
				_vel.z *= 0.1f;
				_kugeln[i].velocity = _vel;
				
				if(_myGrounds.Length > 0)
				{
					foreach(Collider groundCollider in _myGrounds)
					{
						Physics.IgnoreCollision(groundCollider, collider);
					}
				}
			}
			else
			{
				_kugeln[i].velocity = Vector3.zero;
				_kugeln[i].Sleep();
				_kugeln[i].constraints = RigidbodyConstraints.FreezeAll;
				
				Vector3 _ballPos = _kugeln[i].position;
				bool enable = true;
				
				if(_onIce[i])
					enable = false;
				
				foreach(GameObject _deactivator in _deactivators)
				{
					if(Vector3.Distance(_ballPos, _deactivator.transform.position) < 0.5f)
					{
						enable = false;
						break;
					}
				}
				
				if(enable)
				{
					_lastGoodPosition[i] = _kugeln[i].position;
				}
			}
		}
		
		ResetOnIce();
		
		// Gravity restored to the difficulty value.
		Physics.gravity = _base_Gravity;
	}
	
	/// <summary>
	/// Like DeactivateGround, but ground collisions stay, the other balls stop and sleep without
	/// freezing, and no positions are saved.
	/// </summary>
	public void FellDown(Collider collider)
	{
		if(!_running)
		{
			return;
		}
		
		Rigidbody _kugel = collider.rigidbody;
		
		_running = false;
		
		for(int i = 0; i < _kugeln.Length; i++)
		{
			if(_kugel == _kugeln[i])
			{
				_lastKugelInHole = i;
				
				Vector3 _vel = _kugeln[i].velocity;
				_vel.x *= 0.1f;
				_vel.z *= 0.1f;
				_kugeln[i].velocity = _vel;
			}
			else
			{
				_kugeln[i].velocity = Vector3.zero;
				_kugeln[i].Sleep();
			}
		}
	}
	
	/// <summary>
	/// The entering ball collides with the rest-hole collider and passes through the ground; every
	/// other ball ignores that rest-hole collider.
	/// </summary>
	public void DeactivateGroundSmallRestHole(Collider collider, Collider restholeCol)
	{
		Rigidbody _kugel = collider.rigidbody;
		
		
		for(int i = 0; i < _kugeln.Length; i++)
		{
			if(_kugel == _kugeln[i])
			{
				Physics.IgnoreCollision(_kugeln[i].collider, restholeCol, false);
				
				
				if(_myGrounds.Length > 0)
				{
					foreach(Collider groundCollider in _myGrounds)
					{
						Physics.IgnoreCollision(groundCollider, collider);
					}
				}
			}
			else
			{
				Physics.IgnoreCollision(_kugeln[i].collider, restholeCol);
			}
		}
	}
	
	/// <summary>
	/// Undoes the ground part of DeactivateGroundSmallRestHole for that ball.
	/// </summary>
	public void ActivateGroundFromRestHole(Collider collider)
	{
		Rigidbody _kugel = collider.rigidbody;
		for(int i = 0; i < _kugeln.Length; i++)
		{
			if(_kugel == _kugeln[i])
				if(_myGrounds.Length > 0)
				{
					foreach(Collider groundCollider in _myGrounds)
					{
						Physics.IgnoreCollision(groundCollider, collider, false);
					}
				}
		}
	}
	
	/// <summary>
	/// Damps the ball to 10% horizontal speed; when the level has ground colliders it also stops it
	/// colliding with them and with the other balls, which LevelPrepare undoes.
	/// </summary>
	public void LetBallPass(Collider collider)
	{
		Rigidbody _kugel = collider.rigidbody;
		for(int i = 0; i < _kugeln.Length; i++)
		{
			
			if(_kugel == _kugeln[i])
			{
				Vector3 _vel = _kugeln[i].velocity;
				_vel.x *= 0.1f;
				_vel.z *= 0.1f;
				_kugeln[i].velocity = _vel;
				
				if(_myGrounds.Length > 0)
				{
					foreach(Collider groundCollider in _myGrounds)
					{
						Physics.IgnoreCollision(groundCollider, collider);
					}
					
					foreach(Rigidbody _coll in _kugeln)
					{
						Collider _col = _coll.collider;
						if(_col != collider)
						{
							Physics.IgnoreCollision(_col, collider);
						}
					}
				}
			}
		
		}
	}
	
	/// <summary>
	/// Stops the run at once, silences the balls and plays the bolt effect at pos; IngameFail
	/// follows 1.8 s later.
	/// </summary>
	public void BoltHit(Vector3 pos, Collider collider)
	{
		_running = false;
		
		Rigidbody _kugel = collider.rigidbody;
		
		for(int i = 0; i < _kugeln.Length; i++)
		{
			
			if(_kugel == _kugeln[i])
			{
				_lastKugelInHole = i; 
			}
				
			_kugeln[i].velocity = Vector3.zero;
			_kugeln[i].Sleep();
		}
		
		AllSoundSpeedsZero();
		
		SoundManager.Instance.EventCall("boltBrizzle", 1.5f);
		
		GameObject _circle = CFX_SpawnSystem.GetNextObject(SettingsManager.Instance.electricBall, true);
		_circle.transform.position = pos;
		
		// Started by name, so StopCoroutine with the same name can cancel it.
		StartCoroutine("IngameFailRoutine");
	}
	
	/// <summary>
	/// A non-ball collider gives index -1 and throws.
	/// </summary>
	public void Teleport(Collider coll, Transform trans)
	{
		int _id = System.Array.IndexOf(_kugeln, coll.rigidbody);
		
		_kugeln[_id].position = trans.position;
	}
	
	private void ResetLocks()
	{
		foreach(Lock _lock in _locks)
		{
			_lock.Reset();
		}
	}
	
	private IEnumerator IngameFailRoutine()
	{
		yield return new WaitForSeconds(1.8f);
		
		GameManager.Instance.OnEvent(GameManager.Events.IngameFail);
	}
	
	/// <summary>
	/// The stored axis is read on each FixedUpdate; JoystickMoveEnd zeroes it so the speed decays.
	/// </summary>
	public void JoystickMove(MovingJoystick move)
	{
		_joyAxis = move.joystickAxis;
	}
	
	public void JoystickMoveEnd()
	{
		_joyAxis = Vector2.zero;
	}
	
	public void Fail()
	{
		_running = false;	
	}
	
	private void ResetStartRing(int id, Vector3 pos)
	{
		_startRings[id].position = pos;
	}
	
	public void Continue()
	{
		
	}
	

	
	public void Win()
	{
		_running = false;	
		
		// The glow exists only on single-ball levels.
		if(flashLight && _kugeln.Length == 1)
		{
			ScaleUpFlash();
		}
		
		AllSoundSpeedsZero();
	}
	
	void _lockMouse()
	{
		Screen.lockCursor = true;
		
		_mousePos = Input.mousePosition;
		_startMousePos.x = _mousePos.x;
		_startMousePos.y = _mousePos.y;
	}
	
	public void Kill()
	{
		
	}
}
