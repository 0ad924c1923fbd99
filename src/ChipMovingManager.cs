/*
 * Lets the player drag a chip with one finger and turn it by quarter turns, animating each turn
 * around the touch point. Touch events from the chip's TouchManagers fill lastTouchPositions,
 * keyed by finger id. The flags isMoving, isRotated and isHolded decide which handlers act. A
 * click starts a -90 degree turn, and lifting one of two fingers snaps the chip to the nearest
 * multiple of 90. Listeners follow along through MovingStarted, Moving, MovingFinished and Rotate,
 * the last carrying the angle the chip settled at.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class ChipMovingManager : MonoBehaviour 
{
    private const float Z_OFFSET = 0.01f;
    /// <summary>
    /// Base step in degrees. Multiplied by ROTATION_SPEED and the frame time, it turns the chip at
    /// 250 degrees per second.
    /// </summary>
    private const float CONST_ANGLE = 5f;
    private const float ROTATION_SPEED = 50f;
    
    public System.Action<GameObject> MovingStarted;
    public System.Action<GameObject> MovingFinished;
    public System.Action<GameObject> Moving;
    public System.Action<GameObject, float> Rotate;

	private Dictionary<int, Vector3> lastTouchPositions;
	private bool isRotated;
	private bool isHolded;
	private bool isMoving;

	/// <summary>
	/// Must run before any touch arrives, because the handlers use the lastTouchPositions created
	/// here. Applies RotationCount * 90 degrees about z and reports it through Rotate, which
	/// reaches only listeners attached before this call.
	/// </summary>
	public void Init(Chip chip) 
	{
		lastTouchPositions = new Dictionary<int, Vector3>();
        foreach(TouchManager touchManager in chip.TouchManagers)
        {
            touchManager.TouchStarted += MoveStarted;
            touchManager.TouchFinished += MoveFinished;
            touchManager.TouchMoved += Moved;
			touchManager.Click += Clicked;
        }		
		float nextAngle = chip.RotationCount * 90;
		transform.Rotate(Vector3.forward, nextAngle);
		RotateCharacters(nextAngle);
		if(Rotate != null)
		{
			Rotate(gameObject, nextAngle);
		}
	}
	
	private void MoveStarted(TouchArgs touch)
	{
		if(isHolded)
		{
			return;
		}
        // Only the first finger down raises MovingStarted. Dictionary.Add throws if the same
        // finger id is already stored.
        if(lastTouchPositions.Count == 0 && MovingStarted != null)
        {
            MovingStarted(gameObject);
        }
		lastTouchPositions.Add(touch.fingerId, touch.position);
		isMoving = true;
	}
	
	private void MoveFinished(TouchArgs touch)
	{
		if(!isMoving)
		{
			return;
		}
		lastTouchPositions.Remove(touch.fingerId);
        // While a turn animation runs, MovingFinished is left to that coroutine, which raises it
        // at the end if no fingers are down.
        if(!isRotated && lastTouchPositions.Count == 0 && MovingFinished != null)
        {
            MovingFinished(gameObject);
        }
		// Acts only when exactly one finger remains, so the snap happens when one of two fingers
		// lifts, not when the last one does.
		RotateTo90();
		if(lastTouchPositions.Count == 0)
		{
			isMoving = false;
		}
	}
	
	private void Moved(TouchArgs touch)
	{
		if(!isMoving)
		{
			return;
		}
		// Only single-finger drags move the chip. The main camera converts the screen delta since
		// the last event to world space, and z is kept.
		if(lastTouchPositions.Count == 1)
		{
			Vector3 lastTouchPosition = lastTouchPositions[touch.fingerId];
			Vector3 newPosition = transform.localPosition + (Vars.MainCamera.ScreenToWorldPoint(touch.position) - Vars.MainCamera.ScreenToWorldPoint(lastTouchPosition));				
			transform.localPosition = new Vector3(newPosition.x, newPosition.y, transform.localPosition.z);
			lastTouchPositions[touch.fingerId] = touch.position;
            if(Moving != null)
            {
                Moving(gameObject);
            }
		}
	}
	
	private void Clicked()
	{
        if(isHolded || isRotated)
        {
            return;
        }
		// Uses the first stored touch as the pivot, so one must exist: First throws on an empty
		// dictionary.
		Vector3 clickPosition = Vars.MainCamera.ScreenToWorldPoint(lastTouchPositions.First().Value);
		Vector3 newLocalClickPosition = new Vector3(clickPosition.x, clickPosition.y, 0);
        float startAngle = 0;
        Vector3 axis = Vector3.zero;
        transform.rotation.ToAngleAxis(out startAngle, out axis);
        // ToAngleAxis gives an unsigned angle with an axis that may point either way along z.
        // Multiplying by axis.z gives a signed angle about z.
        startAngle *= axis.z;
        StartCoroutine(RotateChipToAngle(newLocalClickPosition, axis, startAngle, startAngle - 90));
	}
	
	private void RotateTo90()
	{
		if(lastTouchPositions.Count != 1)
		{
			return;
		}
		Vector3 clickPosition = Vars.MainCamera.ScreenToWorldPoint(lastTouchPositions.First().Value);
		Vector3 newLocalClickPosition = new Vector3(clickPosition.x, clickPosition.y, 0);
        float startAngle = 0;
        Vector3 axis = Vector3.zero;
        transform.rotation.ToAngleAxis(out startAngle, out axis);
        startAngle *= axis.z;
		float endAngle = 0;
		// Picks the candidate nearest startAngle among 0, 90, 180, 270, 360 and their negatives.
		// They are checked in that order with strict comparisons, so an exact tie keeps the
		// earlier one. For -100 the choice moves to -180 (distance 80) and then to -90 (distance
		// 10).
		if(Mathf.Abs(startAngle - 90) < Mathf.Abs(startAngle - endAngle))
		{
			endAngle = 90;
		}
		if(Mathf.Abs(startAngle - 180) < Mathf.Abs(startAngle - endAngle))
		{
			endAngle = 180;
		}
		if(Mathf.Abs(startAngle - 270) < Mathf.Abs(startAngle - endAngle))
		{
			endAngle = 270;
		}
		if(Mathf.Abs(startAngle - 360) < Mathf.Abs(startAngle - endAngle))
		{
			endAngle = 360;
		}
		
		if(Mathf.Abs(startAngle + 180) < Mathf.Abs(startAngle - endAngle))
		{
			endAngle = -180;
		}
		if(Mathf.Abs(startAngle + 90) < Mathf.Abs(startAngle - endAngle))
		{
			endAngle = -90;
		}
		if(Mathf.Abs(startAngle + 270) < Mathf.Abs(startAngle - endAngle))
		{
			endAngle = -270;
		}
		if(Mathf.Abs(startAngle + 360) < Mathf.Abs(startAngle - endAngle))
		{
			endAngle = -360;
		}
		
        StartCoroutine(RotateChipToAngle(newLocalClickPosition, axis, startAngle, endAngle));				
	}
	
    /// <summary>
    /// Steps toward nextAngle each frame until within 7.5 degrees, or stops early once the
    /// remaining distance grows, such as after an overshoot. It then rotates the exact remainder. A
    /// second call made while one is running exits at once.
    /// </summary>
    private IEnumerator RotateChipToAngle(Vector3 axisPoint, Vector3 axis, float angle, float nextAngle)
    {
        if(isRotated)
        {
            yield break;
        }
        isRotated = true;
        float deltaAngle = CONST_ANGLE;
        if(angle > nextAngle)
        {
            deltaAngle = -CONST_ANGLE;
        }
        Debug.Log(string.Format("This = {0}; Goal = {1}; Delta = {2}", angle, nextAngle, deltaAngle));
        float previousDifference = Mathf.Abs(angle - nextAngle) - 7.5f;
        while(Mathf.Abs(angle - nextAngle) > 7.5f)
        {
            if(Mathf.Abs(angle - nextAngle) - 7.5f <= previousDifference)
            {
                previousDifference = Mathf.Abs(angle - nextAngle) - 7.5f;
            }
            else
            {
                break;
            }
            transform.RotateAround(axisPoint, Vector3.forward, deltaAngle * Time.deltaTime * ROTATION_SPEED);
            transform.rotation.ToAngleAxis(out angle, out axis);
            angle *= axis.z;
            
            yield return new WaitForEndOfFrame();
        }
        // Closes the leftover gap in one step. A final angle of plus or minus 360 is reset to the
        // identity rotation and reported as 0.
        transform.RotateAround(axisPoint, Vector3.forward, nextAngle - angle);
        RotateCharacters(nextAngle);
        if(Mathf.Abs(Mathf.Abs(nextAngle) - Mathf.Abs(360)) < 0.1f)
        {
			transform.rotation = Quaternion.identity;
            nextAngle = 0f;
        }
        if(Rotate != null)
        {
            Rotate(gameObject, nextAngle);
        }
        if(MovingFinished != null && lastTouchPositions.Count == 0)
        {
            MovingFinished(gameObject);
        }
        isRotated = false;
        yield return new WaitForEndOfFrame();
    }
	
	/// <summary>
	/// Passes the absolute angle, not a delta, to every Character of the Chip on this GameObject.
	/// </summary>
	public void RotateCharacters(float angle)
	{
		Chip chip = gameObject.GetComponent<Chip>();
		foreach(Character character in chip.Characters)
		{
			character.Rotate(angle);
		}
	}
	
	/// <summary>
	/// While held, new touches and clicks are ignored; touches already stored keep moving and
	/// finishing.
	/// </summary>
	public void Hold()
	{
		isHolded = true;
	}
	
	public void Unhold()
	{
		isHolded = false;
	}
}
