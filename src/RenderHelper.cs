/*
 * Static helpers that instantiate plane prefabs held by InterfaceManager.Instance and set the
 * texture on the prefab's first child, which carries the renderer. The picture helpers name that
 * child name + "Picture" so that ChangeTexture can find it later through the root's name, and
 * RenderPictureWithBackgound names it "BackgroundPicture" for ChangeBackground. The picture
 * helpers return an empty GameObject when the texture is null.
 */
using UnityEngine;

public static class RenderHelper {

	const float LINES_THICKNESS = 0.02f;

	/// <summary>
	/// Rotates about the z axis by 0, 90, 180 or 270 degrees and returns the angle, so the caller
	/// knows the rotation applied.
	/// </summary>
	public static float RandomRotate(GameObject go)
	{
		float dA = Random.Range(0, 4) * 90;
		go.transform.Rotate(Vector3.forward, dA);
		return dA;
	}

	/// <summary>
	/// Scales the root rather than the child, so the length runs along y when isVertical is true
	/// and along x otherwise, and the thickness defaults to 0.02.
	/// </summary>
	public static GameObject RenderLine(bool isVertical, Texture texture, float length = 1f, float width = LINES_THICKNESS)
	{
		GameObject line = Object.Instantiate(InterfaceManager.Instance.BasicPlaneSD) as GameObject;
		line.transform.GetChild(0).GetComponent<Renderer>().material.mainTexture = texture;
		line.transform.localScale = isVertical ? new Vector3(width, length, 1f) : new Vector3(length, width, 1f);

		return line;
	}

	public static GameObject RenderBackgroundPicture(string name, Texture texture, float pictureScale = 1)
	{
		if (texture == null)
		{
			return new GameObject();
		}
		
		GameObject background = Object.Instantiate(InterfaceManager.Instance.BasicPlaneTD) as GameObject;
		
		background.name = name;
		background.transform.GetChild(0).GetComponent<Renderer>().material.mainTexture = texture;
		// Only the child is scaled, so the root keeps unit scale for positioning and parenting.
		background.transform.GetChild(0).localScale = new Vector3(pictureScale, pictureScale, pictureScale);
		background.transform.GetChild(0).gameObject.name = name + "Picture";

		return background;
	}

	public static GameObject RenderPicture(string name, Texture texture, float pictureScale = 1)
	{
		if (texture == null)
		{
			return new GameObject();
		}
		
		GameObject background = Object.Instantiate(InterfaceManager.Instance.BasicPlaneUnlit) as GameObject;
		
		background.name = name;
		background.transform.GetChild(0).GetComponent<Renderer>().material.mainTexture = texture;
		background.transform.GetChild(0).localScale = new Vector3(pictureScale, pictureScale, pictureScale);
		background.transform.GetChild(0).gameObject.name = name + "Picture";
		
		return background;
	}

	public static GameObject RenderPicture(string name, Texture texture, Vector3 scale)
	{
		if (texture == null)
		{
			return new GameObject();
		}
		
		GameObject background = Object.Instantiate(InterfaceManager.Instance.BasicPlaneUnlit) as GameObject;
		
		background.name = name;
		background.transform.GetChild(0).GetComponent<Renderer>().material.mainTexture = texture;
		background.transform.GetChild(0).localScale = scale;
		background.transform.GetChild(0).gameObject.name = name + "Picture";
		
		return background;
	}

	/// <summary>
	/// Keeps the texture's aspect ratio on the child's x and z axes. Example: a 512x256 texture
	/// with horizontalScale 2 gives verticalScale 2 * 256 / 512 = 1. The float multiply happens
	/// first, so the division is not integer division. verticalScale stays 0 when the texture is
	/// null.
	/// </summary>
	public static GameObject RenderPicturePerfect(string name, Texture texture, out float verticalScale, float horizontalScale = 1)
	{
		verticalScale = 0;
		if (texture == null)
			return new GameObject();

		GameObject background = Object.Instantiate(InterfaceManager.Instance.BasicPlaneUnlit) as GameObject;

		background.name = name;
		background.transform.GetChild(0).GetComponent<Renderer>().material.mainTexture = texture;
		verticalScale = horizontalScale * texture.height / texture.width;
		background.transform.GetChild(0).localScale = new Vector3(horizontalScale, 1f, verticalScale);
		background.transform.GetChild(0).gameObject.name = name + "Picture";

		return background;
	}

	/// <summary>
	/// The optional picture is parented to the background, so pictureOffset and pictureScale are
	/// relative to the background root.
	/// </summary>
	public static GameObject RenderPictureWithBackgound(Texture backgroundTexture, Texture pictureTexture, Vector3 pictureOffset, float pictureScale)
	{
		GameObject background = Object.Instantiate(InterfaceManager.Instance.BasicPlaneTD) as GameObject;
		
		background.name = "Background";
		background.transform.GetChild(0).GetComponent<Renderer>().material.mainTexture = backgroundTexture;
		background.transform.GetChild(0).gameObject.name = "BackgroundPicture";
		
		if (pictureTexture != null)
		{
			GameObject picture = Object.Instantiate(InterfaceManager.Instance.BasicPlaneUnlit) as GameObject;
			picture.transform.GetChild(0).GetComponent<Renderer>().material.mainTexture = pictureTexture;
			picture.transform.parent = background.transform;
			picture.transform.localPosition = pictureOffset;
			picture.transform.localScale = new Vector3(pictureScale, pictureScale, pictureScale);
		}
		
		return background;
	}

	public static void ChangeBackground(GameObject go, Texture newTexture)
	{
		// FindChild looks only at direct children with that exact name, so the call does nothing
		// on objects not built by RenderPictureWithBackgound.
		Transform backgroundPicture = go.transform.FindChild("BackgroundPicture");
		if (backgroundPicture != null)
		{
			backgroundPicture.GetComponent<Renderer>().material.mainTexture = newTexture;
		}
	}

	public static void ChangeTexture(GameObject go, Texture newTexture)
	{
		// This relies on the root keeping the name given at creation; if the root is renamed, the
		// lookup fails and the texture is left unchanged.
		Transform child = go.transform.FindChild(go.name + "Picture");
		if (child != null)
		{
			child.GetComponent<Renderer>().material.mainTexture = newTexture;
		}
	}

}
