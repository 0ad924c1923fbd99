/*
 * Shows one package icon at a time on a child "PackagesLine" object and lets the user step through
 * Vars.Packages with the next and previous buttons or by swiping, wrapping at both ends. Two
 * shared values drive it: currentPackageIndex, the shown package, and currentLinePosition, the
 * target local x of the line in whole units. Icons are placed at minus that value, so the icon
 * sits at the centre once the line arrives. Each move adds a neighbour icon, tweens the line, and
 * then StopMoving destroys every child except the one named after the current package. Tapping an
 * unlocked icon selects that package and opens the level menu.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PackagesList : MonoBehaviour {

    /// <summary>
    /// Threshold for a fling: if the summed drift of the last drag samples is larger than this, in
    /// line units, the swipe turns the page regardless of where the finger stopped.
    /// </summary>
    private const float SPEED_VALUE_CONST = 0.1f;

    /// <summary>
    /// Seconds for a full one-unit move; a swipe snap scales this by the remaining distance.
    /// </summary>
    const float MOVING_TIME = 0.5f;

	public TouchManager nextPackageBtn;
	public TouchManager previousPackageBtn;
	private GameObject packagesLine;

	/// <summary>
	/// This value is never wrapped: each next move lowers it by one while the index wraps, so after
	/// three steps through three packages it is -3.
	/// </summary>
	private float currentLinePosition;

	private int currentPackageIndex;
	private float goalLinePosition;
	private float minLinePosition;
	private float maxLinePosition;
	private float movingValue;
	private bool isMoving;

    public bool IsMoving {
        get { return isMoving; }
    }

    public TouchManager swipeButton;
    private bool isSwipe;
    private float startSwipePosition;
    /// <summary>
    /// Holds at most the five most recent line x positions from Swipe, used to judge the fling
    /// direction.
    /// </summary>
    private List<float> lastPoints;

	private GameObject currentPackIcon;

	/// <summary>
	/// The line object must exist before RenderPackagesIcons, which does nothing while packagesLine
	/// is null. Unity runs OnEnable before Start, so the first OnEnable call hits that guard.
	/// </summary>
	void Start () {
		nextPackageBtn.transform.localPosition = new Vector3(0.3f, 0f, -0.02f);
		nextPackageBtn.Click += MoveToNextPackage;

		previousPackageBtn.transform.localPosition = new Vector3(-0.3f, 0f, -0.02f);
		previousPackageBtn.Click += MoveToPreviousPackage;

		packagesLine = new GameObject("PackagesLine");
		packagesLine.transform.parent = this.transform;
		packagesLine.transform.localPosition = Vector3.zero;

		RenderPackagesIcons(0);

		currentLinePosition = 0;

		minLinePosition = 1 - Vars.Packages.Count;
		maxLinePosition = 0;

        swipeButton.TouchStarted += StartSwipe;
        swipeButton.TouchMoved += Swipe;
        swipeButton.TouchFinished += FinishSwipe;

        lastPoints = new List<float>();
	}

	/// <summary>
	/// Swaps the current icon for a freshly built one for packNumber and keeps the old icon's local
	/// position so it stays where the line shows it. The first call uses (0, 0, -0.01).
	/// </summary>
	void RenderPackagesIcons(int packNumber)
	{
		if (packagesLine == null)
			return;
		Vector3 iconStartPosition = new Vector3(0f, 0f, -0.01f);
		if (currentPackIcon != null)
		{
			iconStartPosition = currentPackIcon.transform.localPosition;
			Destroy(currentPackIcon);
		}

		currentPackIcon = GetPackIcon(Vars.Packages[packNumber]);
		currentPackIcon.transform.parent = packagesLine.transform;
		currentPackIcon.transform.localPosition = iconStartPosition;
	}

	/// <summary>
	/// Rebuilds the icon on every enable, so the lock state and textures read in GetPackIcon are
	/// current.
	/// </summary>
	void OnEnable()
	{
		RenderPackagesIcons(currentPackageIndex);
	}

	/// <summary>
	/// The root is named after the package title, and StopMoving keeps a line child only if its
	/// name matches the current title. Locked packs get no Click handler. Every icon forwards its
	/// touch events to the swipe handlers, so a drag that starts on an icon still moves the line.
	/// </summary>
	GameObject GetPackIcon(Package pack)
	{
		GameObject packIcon = new GameObject(pack.Title);
		GameObject button;
		if (pack.Locked)
		{
			button = Instantiate(ResourcesStorage.PackLocked) as GameObject;
			button.GetComponent<Renderer>().material.mainTexture = pack.LockedTexture;
			button.GetComponent<TouchManager>().selectedTexture = pack.LockedTexturePressed;
		}
		else
		{
			button = Instantiate(ResourcesStorage.PackOpened) as GameObject;
			button.GetComponent<Renderer>().material.mainTexture = pack.OpenedTexture;
			button.GetComponent<TouchManager>().selectedTexture = pack.OpenedTexturePressed;
			button.GetComponent<TouchManager>().Click = () =>
			{
                // Clearing isSwipe makes a later FinishSwipe for this touch return at once,
                // instead of snapping the line.
                isSwipe = false;
				if (IsMoving)
				{
					return;
				}
				Vars.CurrentPackage = pack;
				InterfaceManager.Instance.SetState(InterfaceManager.GameState.SelectLevelMenu);
				// StopMoving clears isMoving and destroys the neighbour icons that StartSwipe
				// created.
				StopMoving();
			};
		}
        button.GetComponent<TouchManager>().TouchStarted += StartSwipe;
        button.GetComponent<TouchManager>().TouchMoved += Swipe;
        button.GetComponent<TouchManager>().TouchFinished += FinishSwipe;
		button.transform.parent = packIcon.transform;
		button.transform.localPosition = Vector3.zero;
		GameObject packTitle = Instantiate(ResourcesStorage.PackTitle) as GameObject;
		packTitle.transform.parent = packIcon.transform;
		packTitle.transform.localPosition = new Vector3(0, -0.13f, -0.1f);
		packTitle.GetComponent<PackTitle>().Init(pack);

		return packIcon;
	}
	/// <summary>
	/// Example with three packages at index 2: the index wraps to 0, the line target goes from -2
	/// to -3, and the new icon is placed at x = 3, which lands at the centre when the line reaches
	/// -3.
	/// </summary>
	void MoveToNextPackage()
	{
		if (isMoving)
			return;

		isMoving = true;

		currentLinePosition--;

		currentPackageIndex++;
		if (currentPackageIndex == Vars.Packages.Count)
		{
			currentPackageIndex = 0;
		}
		GameObject nextPackIcon = GetPackIcon(Vars.Packages[currentPackageIndex]);
		nextPackIcon.transform.parent = packagesLine.transform;
		nextPackIcon.transform.localPosition = new Vector3(-currentLinePosition, 0f, -0.01f);

		// iTween calls StopMoving on this gameObject when the tween ends, which clears isMoving
		// and removes the icon that slid out.
		iTween.MoveTo(packagesLine, iTween.Hash("position", new Vector3(currentLinePosition, 0f), "time", MOVING_TIME,
			"oncomplete", "StopMoving", "islocal", true, "oncompletetarget", gameObject));
		SoundEffectsController.Instance.PlayEffect(SoundEffectsTypes.WIND);
	}
	/// <summary>
	/// Mirrors MoveToNextPackage: the line moves one unit right and the index wraps from 0 to the
	/// last package.
	/// </summary>
	void MoveToPreviousPackage()
	{
		if (isMoving)
			return;

		isMoving = true;

		currentLinePosition ++;

		currentPackageIndex --;
		if (currentPackageIndex < 0)
		{
			currentPackageIndex = Vars.Packages.Count - 1;
		}
		GameObject nextPackIcon = GetPackIcon(Vars.Packages[currentPackageIndex]);
		nextPackIcon.transform.parent = packagesLine.transform;
		nextPackIcon.transform.localPosition = new Vector3(-currentLinePosition, 0f, -0.01f);

		iTween.MoveTo(packagesLine, iTween.Hash("position", new Vector3(currentLinePosition, 0f), "time", MOVING_TIME,
			"oncomplete", "StopMoving", "islocal", true, "oncompletetarget", gameObject));
		SoundEffectsController.Instance.PlayEffect(SoundEffectsTypes.WIND);
	}

	/// <summary>
	/// Unity's Destroy is deferred to the end of the frame, so childCount and the child indices
	/// stay stable while this loop destroys children.
	/// </summary>
	void StopMoving()
	{
		isMoving = false;
		for (int i = 0; i < packagesLine.transform.childCount; i ++)
		{
			GameObject child = packagesLine.transform.GetChild(i).gameObject;
			if (child.name != Vars.Packages[currentPackageIndex].Title)
			{
                Destroy(child);
            }
            else
            {
                currentPackIcon = child;
            }
		}
	}

	/// <summary>
	/// Places both wrapped neighbours one unit to either side of the current slot, so a drag
	/// reveals them. startSwipePosition stores the touch x, normalised to -0.5..0.5, minus the
	/// line's x. Example: with a 1000-pixel screen, a touch at 700 and the line at -1, it stores
	/// 0.2 - (-1) = 1.2.
	/// </summary>
	void StartSwipe(TouchArgs touch)
	{
		if (isMoving)
			return;
		GameObject nextPackIcon = GetPackIcon(Vars.Packages[currentPackageIndex == Vars.Packages.Count - 1 ? 0 : currentPackageIndex + 1]);
		nextPackIcon.transform.parent = packagesLine.transform;
		nextPackIcon.transform.localPosition = new Vector3(-currentLinePosition + 1, 0f, -0.01f);
        GameObject prevPackIcon = GetPackIcon(Vars.Packages[currentPackageIndex == 0 ? Vars.Packages.Count - 1 : currentPackageIndex - 1]);
        prevPackIcon.transform.parent = packagesLine.transform;
        prevPackIcon.transform.localPosition = new Vector3(-currentLinePosition - 1, 0f, -0.01f);
        isSwipe = true;
        startSwipePosition = touch.position.x / Screen.width -0.5f - packagesLine.transform.localPosition.x;
        lastPoints.Clear();
	}

    /// <summary>
    /// Moves the line by the finger's offset, so dragging across the full screen width moves it by
    /// exactly one package. Continuing the example, a touch at 600 gives 0.1 - 1.2 = -1.1.
    /// </summary>
    void Swipe(TouchArgs touch)
    {
        if (!isSwipe)
        {
            return;
        }
        float newPostionX = touch.position.x / Screen.width - 0.5f - startSwipePosition;
        packagesLine.transform.localPosition = new Vector3(newPostionX,  0f, 0f);
        // This loop trims the list to four entries before the add, so it never holds more than
        // five.
        while (lastPoints.Count == 5)
        {
            lastPoints.RemoveAt(0);
        }
        lastPoints.Add(newPostionX);
    }

    void FinishSwipe(TouchArgs obj)
    {
        if (!isSwipe)
        {
            return;
        }
        StartCoroutine(FinishSwipeCoroutine());
    }

    /// <summary>
    /// The sum of the consecutive differences equals the last sample minus the first. A value above
    /// 0.1 means the finger moved right, which goes to the previous package; a value below -0.1
    /// goes to the next. Any other value snaps to whichever of the current slot and its two
    /// neighbours is nearest.
    /// </summary>
    IEnumerator FinishSwipeCoroutine()
    {
        float minDistance = float.MaxValue;
        int newIndex = -1;
        float speedValue = 0;
        for (int i = 0; i < lastPoints.Count - 1; i ++)
        {
            speedValue += lastPoints[i + 1] - lastPoints[i];
        }
        if (speedValue > SPEED_VALUE_CONST)
        {
            newIndex = currentPackageIndex - 1;
            currentLinePosition += 1;
        }
        else if (speedValue < -SPEED_VALUE_CONST)
        {
            newIndex = currentPackageIndex + 1;
            currentLinePosition -= 1;
        }
        else
        {
            if (Mathf.Abs(packagesLine.transform.localPosition.x - (currentLinePosition)) < minDistance)
            {
                minDistance = Mathf.Abs(packagesLine.transform.localPosition.x - (currentLinePosition));
                newIndex = currentPackageIndex;
            }
            if (Mathf.Abs(packagesLine.transform.localPosition.x - (currentLinePosition - 1)) < minDistance)
            {
                minDistance = Mathf.Abs(packagesLine.transform.localPosition.x - (currentLinePosition - 1));
                newIndex = currentPackageIndex + 1;
                currentLinePosition -= 1;
            }
            if (Mathf.Abs(packagesLine.transform.localPosition.x - (currentLinePosition + 1)) < minDistance)
            {
                minDistance = Mathf.Abs(packagesLine.transform.localPosition.x - (currentLinePosition + 1));
                newIndex = currentPackageIndex - 1;
                currentLinePosition += 1;
            }
        }

        // The tween time scales with the remaining distance: 0.4 units away gives 0.2 s, and a
        // line already in place gets a zero-length tween.
        minDistance = Mathf.Abs(packagesLine.transform.localPosition.x - currentLinePosition);
        iTween.MoveTo(packagesLine, iTween.Hash("position", new Vector3(currentLinePosition, 0f, 0f),
            "islocal", true, "easetype", iTween.EaseType.linear, "time", MOVING_TIME * minDistance));

        // The coroutine waits out the same duration instead of using an iTween completion
        // callback, so the index and cleanup apply only after the line has arrived.
        yield return new WaitForSeconds(MOVING_TIME * minDistance);
        
        // Brings the index back into range; for example, -1 with four packages becomes 3.
        while (newIndex > Vars.Packages.Count - 1)
        {
            newIndex -= Vars.Packages.Count;
        }
        while (newIndex < 0)
        {
            newIndex += Vars.Packages.Count;
        }
       
        currentPackageIndex = newIndex;

        // Clearing isSwipe before StopMoving ends the drag, and StopMoving then keeps only the
        // icon titled as the new current package.
        isSwipe = false;
        StopMoving();
    }
}
