/*
 * Tracks every touch, the left mouse button or a debug-emulated touch as a Finger keyed by id. It
 * turns this input into FingerBegin, FingerMove and FingerEnd messages sent to the collider under
 * each finger. Update clears each finger's isDirty flag, ApplyInput marks every finger still
 * reported, and unmarked fingers are ended and removed. A new finger is raycast once from the main
 * camera and keeps that collider until it ends or CancelFingers runs. OnTap handlers see new
 * touches first, and a ring buffer per finger gives its recent speed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public struct TouchArgs
{
	Vector3 _startPosition;
	public Vector3 startPosition { get { return _startPosition; } set { _startPosition = value; } }
	Vector3  _position;
	
	public Vector3  position { get { return _position; } set { _position = value; } }
	int _fingerId;
	
	public int fingerId { get { return _fingerId; } set { _fingerId = value; } }
	
	/// <summary>
	/// Leaves startPosition zero. ApplyTouch fills it with the first position when the finger is
	/// new and carries it forward on later frames.
	/// </summary>
	public TouchArgs(Touch touch)
	{
		_startPosition = Vector3.zero;
		_position = touch.position;
		_fingerId = touch.fingerId;
	}
}

public class FingerManager : MonoBehaviour
{
    public const int MAX_FINGERS = 15;

    public delegate void OnTapDelegate(TouchArgs touch);
    
    OnTapDelegate _onTap;
    /// <summary>
    /// Adding the first handler ends all current fingers, so touches that began before any tap
    /// listener existed stop reaching their colliders.
    /// </summary>
    public event OnTapDelegate OnTap
    {
        add
        {
            if (_onTap == null)
            {
                CancelFingers();
            }
            _onTap += value;
        }
        remove
        {
            _onTap -= value;
        }
    }

    readonly List<TouchArgs> _emulatedTouches = new List<TouchArgs>();
    
    /// <summary>
    /// Список объектов, которым может прийти сообщение FingerBegin.
    /// </summary>
    public readonly List<Collider> OnTapExceptions = new List<Collider>();
    
    readonly Dictionary<int, Finger> fingers = new Dictionary<int, Finger>();

	/// <summary>
	/// Histogram: entry n counts how often a new finger made n fingers down at once, with n capped
	/// at MAX_FINGERS.
	/// </summary>
	int[] multiTouchStats = new int[MAX_FINGERS + 1];

    public List<TouchArgs> DebugEmulatedTouches
    {
        get
        {
            return _emulatedTouches;
        }
    }
    
    void Update()
    {
        foreach (var t in fingers)
        {
            t.Value.isDirty = false;
        }
        
        ApplyInput();
        
        var deleteList = fingers.Where(kv => !kv.Value.isDirty).ToArray();
        
        foreach (var kv in deleteList)
        {
            var fingerId = kv.Key;
            var finger = kv.Value;
            Notify(finger, "FingerEnd");
            fingers.Remove(fingerId);
        }
    }
    
    void ApplyTouch(TouchArgs touchArgs)
    {
        int fingerId = touchArgs.fingerId;
        Finger finger;
        if (!fingers.TryGetValue(fingerId, out finger))
        {
            touchArgs.startPosition = touchArgs.position;
            finger = new Finger(touchArgs);
            finger.isDirty = true;
            fingers.Add(fingerId, finger);

			// Runs after the Add, so the count includes the new finger, and index 0 is never
			// incremented here.
			UpdateMultiTouchStats();

			// While any OnTap handler is attached, the touch counts as eaten. The hit collider
			// then gets FingerBegin only if it is in OnTapExceptions; otherwise the finger has no
			// collider and sends no messages.
			bool eaten = false;
			if (_onTap != null)
            {
                _onTap(touchArgs);
                eaten = true;
            }
            
            RaycastHit hit;
            Ray ray = Camera.main.ScreenPointToRay(touchArgs.position);
            if (Physics.Raycast(ray, out hit, float.PositiveInfinity))
            {
                if (eaten)
                {
                    if (OnTapExceptions.Contains(hit.collider))
                    {
                        finger.collider = hit.collider;
                        Notify(finger, "FingerBegin");
                    }
                }
                else
                {
                    
                    finger.collider = hit.collider;
                    Notify(finger, "FingerBegin");
                }
            }
        }
        else
        {
            // Keeps the start position from the first frame, since a fresh TouchArgs carries none.
            touchArgs.startPosition = finger.touch.startPosition;
            finger.touch = touchArgs;
            finger.CollectMove(touchArgs.position, Time.time);
            finger.isDirty = true;
            Notify(finger, "FingerMove");
        }
    }

	void UpdateMultiTouchStats()
	{
		var fingerCount = Math.Min(fingers.Count, MAX_FINGERS);
		multiTouchStats[fingerCount]++;
	}

	public int[] GetMultiTouchStats()
	{
		// Returns the live array. ResetMultiTouchStats swaps in a new one, so an array returned
		// earlier keeps its old counts.
		return multiTouchStats;
	}

	public void ResetMultiTouchStats()
	{
		multiTouchStats = new int[MAX_FINGERS + 1];
	}
	
	void ApplyInput()
    {
	    if (Vars.UseTouches)
            foreach (var t in Input.touches)
            {
                var touchArgs = new TouchArgs(t);
                ApplyTouch(touchArgs);                
            }
        else if (Input.GetMouseButton(0))
        {
            // Mouse input has fingerId 0, so it shares an entry with a real touch of id 0.
            var touchArgs = new TouchArgs { position = Input.mousePosition };
            ApplyTouch(touchArgs);
        }
        
        // Emulated touches are replayed every frame, so each stays down until it is removed from
        // the list.
        foreach (var t in _emulatedTouches)
            ApplyTouch(t);
    }
    
    public Vector3 GetMoveSpeed(Collider collider)
    {
        // A null collider, or one with no finger on it, gives zero; otherwise the first matching
        // finger's speed is returned.
        if (!collider)
            return Vector3.zero;
        
        int colliderID = collider.GetInstanceID();
        
        var finger = fingers.Values.FirstOrDefault(f => f.collider && f.collider.GetInstanceID() == colliderID);
        return finger != null ? finger.GetMoveSpeed() : Vector3.zero;
    }

    public IEnumerable<GameObject> GetAllObjects()
    {
        // Lazy query: it reads fingers when enumerated, not when called.
        return fingers.Select(kv => new {kv, finger = kv.Value}).Where(a => a.finger.collider).Select(a => a.finger.collider.gameObject);
    }
    
    /// <summary>
    /// Fingers stay in the dictionary with no collider. They are not raycast again as new and send
    /// nothing more until they lift and Update removes them.
    /// </summary>
    public void CancelFingers()
    {
        foreach (var kv in fingers)
        {
            Finger finger = kv.Value;
            Notify(finger, "FingerEnd");
            finger.collider = null;
        }
    }
    
    void Notify(Finger finger, string message)
    {
        Collider collider = finger.collider;
        if (collider)
        {
            collider.gameObject.SendMessage(message, finger.touch, SendMessageOptions.DontRequireReceiver);
        }
    }

    class Finger
    {
        const int MoveSize = 5;
            
        protected Finger()
        {
        }
        
        public Finger(TouchArgs touch)
        {
            this.touch = touch;
            CollectMove(touch.position, Time.time);
        }
                
        public Finger(TouchArgs touch, Collider collider)
        {
            this.touch = touch;
            this.collider = collider;
            CollectMove(touch.position, Time.time);
        }
        
        float[] moveTimes = new float[MoveSize];
        Vector3[] movePositions = new Vector3[MoveSize];
        int moveIndex;
        public TouchArgs touch;
        public Collider collider;
        public bool isDirty;
        
        public void CollectMove(Vector3 pos, float time)
        {
            movePositions[moveIndex] = pos;
            moveTimes[moveIndex] = time;
            // moveIndex wraps, so it always points at the oldest sample, which is the next one
            // overwritten.
            ++moveIndex;
            if (moveIndex >= MoveSize)
                moveIndex = 0;
        }
        
        /// <summary>
        /// Walks the samples from the oldest at moveIndex to the newest, summing displacement and
        /// elapsed time over each adjacent pair. Pairs with an unfilled slot (time 0) are skipped.
        /// Samples at x = 0, 10, 20 and times 1.0, 1.1, 1.2 give 20 over 0.2 s, or 100 screen units
        /// per second along x.
        /// </summary>
        public Vector3 GetMoveSpeed()
        {
            Vector3 move = new Vector3();
            float time = 0;
            for (int i=1; i<MoveSize; i++)
            {
                int prev = (i - 1 + moveIndex) % MoveSize;
                int next = (i + moveIndex) % MoveSize;
                float prevTime = moveTimes[prev];
                float nextTime = moveTimes[next];
                if (nextTime == 0 || prevTime == 0)
                    continue;
                var dPos = movePositions[next] - movePositions[prev];
                var dt = nextTime - prevTime;
                move += dPos;
                time += dt;
            }
            return time > 0 ? move / time : Vector3.zero;
        }
        
        public override string ToString()
        {
            string text = string.Format("#{0}", touch.fingerId);
            if (collider)
                text += string.Format("(collider {0})", collider.name);
            return text;
        }
    }
}
