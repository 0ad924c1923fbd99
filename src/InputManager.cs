/*
 * Turns the first touch, or the held left mouse button, into raycast hits on scene colliders and
 * tells those objects through SendMessage. A press sends FingerBegin to the first collider hit,
 * and FingerEnter whenever the ray moves onto a different collider. When input stops, FingerEnd
 * goes to that first collider. Every frame, OnTouch and focusedCollider follow the collider under
 * the pointer, or null over empty space. Typed text goes to focusedCollider as TextInput.
 */
using System;
using UnityEngine;

public class InputManager : MonoBehaviour
{
	public static Action<Collider> OnTouch;

	public static Collider focusedCollider;

	private Collider _firstTouchedCollider;

	private Collider _lastTouchedCollider;

	private bool _isTouch;

	private void Update()
	{
		if (Vars.UseTouches)
		{
			if (Input.touches.Length > 0)
			{
				ApplyTouch(Input.touches[0].position);
			}
			else
			{
				CancelFingers();
			}
		}
		else if (Input.GetMouseButton(0))
		{
			ApplyTouch(Input.mousePosition);
		}
		else
		{
			CancelFingers();
		}
		string inputString = Input.inputString;
		if (inputString.Length > 0)
		{
			Notify(focusedCollider, "TextInput", inputString);
		}
	}

	private void ApplyTouch(Vector3 touchPosition)
	{
		Ray ray = Vars.MainCamera.ScreenPointToRay(touchPosition);
		RaycastHit hitInfo;
		// A miss clears the focus but leaves _isTouch set, so the gesture goes on and FingerEnd
		// still reaches the first collider.
		if (Physics.Raycast(ray, out hitInfo, float.PositiveInfinity))
		{
			if (hitInfo.collider != _lastTouchedCollider)
			{
				_lastTouchedCollider = hitInfo.collider;
				// _isTouch tells a new press from a drag: only the first hit of a gesture becomes
				// _firstTouchedCollider.
				if (!_isTouch)
				{
					_firstTouchedCollider = hitInfo.collider;
					Notify(_lastTouchedCollider, "FingerBegin");
					_isTouch = true;
				}
				else
				{
					Notify(_lastTouchedCollider, "FingerEnter");
				}
			}
			Touch(_lastTouchedCollider);
		}
		else
		{
			Touch(null);
		}
	}

	private void Touch(Collider collider)
	{
		if (OnTouch != null)
		{
			OnTouch(collider);
		}
		focusedCollider = collider;
	}

	public void CancelFingers()
	{
		if (_isTouch)
		{
			_isTouch = false;
			_lastTouchedCollider = null;
			Notify(_firstTouchedCollider, "FingerEnd");
		}
	}

	private void Notify(Collider colliderToNotify, string message, object messageBody = null)
	{
		if (colliderToNotify)
		{
			if (messageBody == null)
			{
				colliderToNotify.gameObject.SendMessage(message, SendMessageOptions.DontRequireReceiver);
			}
			else
			{
				colliderToNotify.gameObject.SendMessage(message, messageBody, SendMessageOptions.DontRequireReceiver);
			}
		}
	}
}
