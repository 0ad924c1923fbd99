/*
 * Drives one puzzle piece. It swaps the picture texture for the selected, error and basic states,
 * rotates the piece, and plays a random idle animation while it sits on the grid. OnBoard and Hint
 * mark the piece as placed and zero the timer, so Update starts an animation on the next frame.
 * Select and Error clear that flag, which also stops a running animation at its next frame.
 */
using System.Collections;

using UnityEngine;

public class Character : MonoBehaviour
{
	public Texture					BasicTexture;
	public Texture					SelectedTexture;
	public Texture					ErrorTexture;
	public GameObject				PictureObject;

	public Texture[]				idleAnimation;
	
	public bool						IsDouble = false;

	public const	float		Y_OFFSET = 0;

	public const	float		DOUBLE_VERTICAL_ANGLE = 0.1f;
    public const	float		DOUBLE_HORIZONTAL_ANGLE = 0.1f;

	private const	float		MAX_ANIM_TIMEOUT = 10.0f;
	private const	float		MIN_ANIM_TIMEOUT = 2.0f;

	private const	float		FRAMES_TIMEOUT = 0.15f;

	private bool					isOnTheGrid = false;

	private float					animTime;

	public void Rotate(float angle)
	{
		// Double pieces ignore the requested angle and only flip 180 degrees when their current z
		// angle is within a tenth of a degree of 180, -90 or 270.
		if (IsDouble)
		{
			float rotationAngle = 0.0f;
			Vector3 rotationAxis = new Vector3();
			transform.rotation.ToAngleAxis(out rotationAngle, out rotationAxis);
			float multiAngle = rotationAngle * rotationAxis.z;
			if (Mathf.Abs(Mathf.Abs(multiAngle) - 180.0f) < DOUBLE_VERTICAL_ANGLE || Mathf.Abs(multiAngle + 90.0f) < DOUBLE_HORIZONTAL_ANGLE ||
				Mathf.Abs(multiAngle - 270.0f) < DOUBLE_HORIZONTAL_ANGLE)
			{
				transform.Rotate(Vector3.back, 180.0f);
			}
		}
		else
		{
			// Turns by the difference from the last requested angle, so the angle is absolute:
			// going from 90 to 180 turns 90 degrees.
			transform.Rotate(Vector3.back, angle - currentAngle);
			currentAngle = angle;
		}
	}

	public void Select()
	{
		RenderHelper.ChangeTexture(PictureObject, SelectedTexture);
		isOnTheGrid = false;
	}

	public void Unselect()
	{
		RenderHelper.ChangeTexture(PictureObject, BasicTexture);
	}

	public void OnBoard()
	{
		isOnTheGrid = true;
		animTime = 0.0f;
	}

	public void Hint()
	{
		RenderHelper.ChangeTexture(PictureObject, BasicTexture);
		isOnTheGrid = true;
		animTime = 0.0f;
	}

	public void Error()
	{
		isOnTheGrid = false;
		RenderHelper.ChangeTexture(PictureObject, ErrorTexture);
	}

	private float currentAngle = 0.0f;

	private void Update()
	{
		if (isOnTheGrid)
		{
			animTime -= Time.deltaTime;
			if (animTime <= 0)
			{
				StartCoroutine(IdleAnimation());
				// The next idle animation starts 2 to 10 seconds later.
				animTime = Random.Range(MIN_ANIM_TIMEOUT, MAX_ANIM_TIMEOUT);
			}
		}
	}

	private IEnumerator IdleAnimation()
	{
		if (idleAnimation == null || idleAnimation.Length < 1)
		{
			yield break;
		}
		foreach (Texture frame in idleAnimation)
		{
			if (!isOnTheGrid)
			{
				yield break;
			}
			RenderHelper.ChangeTexture(PictureObject, frame);
			yield return new WaitForSeconds(FRAMES_TIMEOUT);
		}
		if (isOnTheGrid)
		{
			RenderHelper.ChangeTexture(PictureObject, BasicTexture);
		}
	}

	private void OnEnable()
	{
		RenderHelper.ChangeTexture(PictureObject,BasicTexture);
	}
}
