/*
 * Builds a horizontally scrolling strip of level buttons for the current package and lets the
 * player page through it with two buttons or by swiping. OnEnable rebuilds the strip each time the
 * object is enabled, choosing a starting page from the current level or the package progress, and
 * RenderLevels lays the buttons out in pages of three by three. A page is addressed by
 * currentLinePosition, a whole number that is never positive and equals the strip's local x: 0 is
 * the first page and minLinePosition the last. Button moves set isMoving and the iTween completion
 * callback StopMoving clears it. isSwipe gates swipe input and is cleared only when the settle
 * coroutine ends.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LevelsList : MonoBehaviour 
{
    /// <summary>
    /// Threshold for the summed movement of the last swipe samples, measured in fractions of the
    /// screen width, above which a release counts as a flick to the next or previous page.
    /// </summary>
    private const float SPEED_VALUE_CONST = 0.1f;
    private const float MOVING_TIME = 0.5f;

    private const int WIDTH = 3;
    private const int HEIGHT = 3;
    private const float SIZE = 0.1f;
    private const float OFFSET = 0.04f;

    public TouchManager nextPackageBtn;

    public TouchManager previousPackageBtn;
    private GameObject levelsLine;
    private float currentLinePosition;

    private float minLinePosition;
    private float maxLinePosition;

    private bool isMoving;

    public TouchManager swipeButton;
    private bool isSwipe;
    private float startSwipePosition;
    private List<float> lastPoints;

    
    /// <summary>
    /// Centre x of the left column, so the grid is centred on the page: -(3 - 1) * (0.1 + 0.04) / 2
    /// = -0.14, which puts the columns at -0.14, 0 and 0.14.
    /// </summary>
    private float MinX { get { return -(WIDTH - 1) * (SIZE + OFFSET) / 2; } }
    private float MaxY { get { return 0.1f; } }
    
    void Start ()
    {
        nextPackageBtn.transform.localPosition = new Vector3(0.3f, -0.05f, -0.02f);
        nextPackageBtn.Click += MoveToNextSet;

        previousPackageBtn.transform.localPosition = new Vector3(-0.3f, -0.05f, -0.02f);
        previousPackageBtn.Click += MoveToPreviousSet;

        swipeButton.TouchStarted += StartSwipe;
        swipeButton.TouchMoved += Swipe;
        swipeButton.TouchFinished += FinishSwipe;
        lastPoints = new List<float>();
    }
    
    //старт свайпа
    private void StartSwipe(TouchArgs touch)
    {
        // A swipe cannot begin while a button-driven page move is still tweening.
        if (isMoving)
            return;
        
        isSwipe = true; 
        // Stores the gap between the finger, as a screen fraction centred on 0, and the strip's x,
        // so Swipe moves the strip by the finger's travel without a jump. For example, a finger at
        // 60% of the width gives 0.1; with the strip at -1 the gap is 1.1, and dragging to 40%
        // (-0.1) sets x to -1.2.
        startSwipePosition = touch.position.x / Screen.width - 0.5f - levelsLine.transform.localPosition.x;
        lastPoints.Clear();
    }

    //сам свайп
    private void Swipe (TouchArgs touch)
    {
        if (!isSwipe) return;

        float x = touch.position.x / Screen.width - 0.5f - startSwipePosition;
        // Keeps the strip between the last page and the first page while dragging.
        x = Mathf.Clamp(x, minLinePosition, maxLinePosition);
        levelsLine.transform.localPosition = new Vector3(x, 0, 0);

        // Keeps a window of at most five recent positions, dropping the oldest before each add.
        while (lastPoints.Count == 5)
            lastPoints.RemoveAt(0);

        lastPoints.Add(x);
    }

    //конец свайпа
    private void FinishSwipe (TouchArgs obj)
    {
        if (!isSwipe) return;

        StartCoroutine (FinishSwipeCoroutine());
    }

    //конец свайпа - корутина. 3 сценария:
    //1) смахнуть влево или вправо и левелы сами продолжаются докатиться до предыдущей или следующей линии
    //2)остановиться по середине между двумя линиями - ближайшая линия
    //3)свайпать по одному и то же линии - рассчитывается в зависимости от скорости
    IEnumerator FinishSwipeCoroutine()
    {
        float minDistance = float.MaxValue;

        //сценарии 1 и 3
        float speedValue = 0;
        // The sum of consecutive differences telescopes to the newest sample minus the oldest.
        // Samples -1.0, -0.97, -0.93, -0.9 and -0.85 sum to 0.15, which is over 0.1 and so moves
        // one page toward x = 0.
        for (int i=0; i<lastPoints.Count-1; i++)
        {
            speedValue += lastPoints[i + 1] - lastPoints[i];
        }
        
        // A flick moves exactly one page relative to currentLinePosition, which is not updated
        // during the drag, so it counts from the page where the swipe started.
        if (speedValue > SPEED_VALUE_CONST)
            currentLinePosition += 1;
        else if (speedValue < -SPEED_VALUE_CONST)
            currentLinePosition -= 1;
        else
        //Сценарии 2 и 3
        {
            // With no flick, the nearest of the start page and its two neighbours is chosen. With
            // the strip at -1.6 and the start page at -1, the distances are 0.6 to -1 and 0.4 to
            // -2, so the page becomes -2; the following check against -1 (0.6) does not replace
            // it.
            if (Mathf.Abs(levelsLine.transform.localPosition.x - currentLinePosition) < minDistance)
                minDistance = Mathf.Abs(levelsLine.transform.localPosition.x - currentLinePosition);

            if (Mathf.Abs(levelsLine.transform.localPosition.x - (currentLinePosition - 1)) < minDistance)
            {
                minDistance = Mathf.Abs(levelsLine.transform.localPosition.x - (currentLinePosition-1));
                currentLinePosition -= 1;
            }

            if (Mathf.Abs(levelsLine.transform.localPosition.x - (currentLinePosition + 1)) < minDistance)
            {
                minDistance = Mathf.Abs(levelsLine.transform.localPosition.x - (currentLinePosition + 1));
                currentLinePosition += 1;
            }
        }

        // The clamp stops a flick from running past the first or last page.
        currentLinePosition = Mathf.Clamp(currentLinePosition, minLinePosition, maxLinePosition);
        // The tween time is proportional to the remaining distance: 0.4 of a page takes 0.2 s, and
        // a strip already on its page gets zero time.
        minDistance = Mathf.Abs(levelsLine.transform.localPosition.x - currentLinePosition);

        iTween.MoveTo(levelsLine, iTween.Hash(
            "position", new Vector3(currentLinePosition, 0, 0),
            "time", MOVING_TIME * minDistance,
            "oncomplete", "StopMoving",
            "islocal", true,
            "oncompletetarget", gameObject,
            "easetype", iTween.EaseType.easeOutQuad
            ));

        // isSwipe stays true until the settle tween should be done, so touches during it do not
        // start a new drag.
        yield return new WaitForSeconds (MOVING_TIME * minDistance);

        isSwipe = false;
    }
    

    #region button handlers
    //Переход далее
    private void MoveToNextSet()
    {
        // Next moves to the page with the lower x and does nothing on the last page.
        if (minLinePosition != currentLinePosition)
        {
            currentLinePosition = Mathf.Max(minLinePosition, currentLinePosition - 1); 

            iTween.MoveTo(levelsLine, iTween.Hash(
            "position", new Vector3(currentLinePosition, 0, 0),
            "time", MOVING_TIME,
            "oncomplete", "StopMoving",
            "islocal", true,
            "oncompletetarget", gameObject,
            "easetype", iTween.EaseType.easeOutQuad
            ));

            // The wind sound plays and isMoving is set only if no move is already running.
            // isMoving keeps level buttons from opening a level until StopMoving runs.
            if (!isMoving)
            {
                SoundEffectsController.Instance.PlayEffect(SoundEffectsTypes.WIND);
                isMoving = true;
            }
        }
    }

    //Метод перелистывает страницу на предыдущую если левелы еще есть, если левелы закончились назад ведет в главное меню
    private void MoveToPreviousSet()
    {
        // Moving back always leaves the last page, so the next button is shown at once.
        nextPackageBtn.gameObject.SetActive(true);
        // On the first page, pressing back leaves the level screen for the main menu instead of
        // moving.
        if (maxLinePosition != currentLinePosition)
        {
            currentLinePosition = Mathf.Min(maxLinePosition, currentLinePosition + 1);

            iTween.MoveTo(levelsLine, iTween.Hash(
            "position", new Vector3(currentLinePosition, 0, 0), 
            "time", MOVING_TIME,
            "oncomplete", "StopMoving",
            "islocal", true,
            "oncompletetarget", gameObject
            ));

            if (!isMoving)
            {
                SoundEffectsController.Instance.PlayEffect(SoundEffectsTypes.WIND);
                isMoving = true;
            }
        }
        else
        {
            FlurryManager.Instance.TrackEvent(FlurryManager.EventType.ExitSelectLevelScreen);
            InterfaceManager.Instance.SetState(InterfaceManager.GameState.MainMenu);
            SoundEffectsController.Instance.PlayEffect(SoundEffectsTypes.CLICK);
        }
    }
    #endregion

    /// <summary>
    /// Called by name through iTween's oncomplete on this gameObject, and hides the next button
    /// when the strip has reached the last page.
    /// </summary>
    private void StopMoving()
    {
        isMoving = false;
        nextPackageBtn.gameObject.SetActive(currentLinePosition != minLinePosition);
    }

    private void OnEnable()
    {
        // The old strip is destroyed so the pages are rebuilt with the current lock states.
        if (levelsLine != null)
        {
            Destroy(levelsLine);
        }
        if (LevelManager.CurrentLevel != null)
        {
            // Pages hold nine levels and integer division picks the page. If the current level is
            // the one just before Progress, the page of level Progress is shown instead: with
            // Progress 10 and index 9 the page is -(10 / 9) = -1. With index 4, the page is 0.
            int index = Vars.CurrentPackage.Levels.IndexOf(LevelManager.CurrentLevel);
            if (index == Vars.CurrentPackage.Progress - 1)
                currentLinePosition = -(Vars.CurrentPackage.Progress / (WIDTH * HEIGHT));
            else
                currentLinePosition = -(index / (WIDTH * HEIGHT));
        }
        else
            currentLinePosition = -(Vars.CurrentPackage.Progress / (WIDTH * HEIGHT));

        levelsLine = new GameObject("LevelsLine");
        levelsLine.transform.parent = transform;
        levelsLine.transform.localPosition = Vector3.zero;
        // Negated page count minus one. Subtracting 0.01 keeps an exact multiple from adding a
        // page: 18 levels give 1.99, truncated to 1, so -1; 19 levels give 2.10, so -2; 0 levels
        // give -0.01, truncated to 0.
        minLinePosition = -(int)((float)Vars.CurrentPackage.Levels.Count / (WIDTH * HEIGHT) - 0.01f);
        maxLinePosition = 0;
        RenderLevels();
        // The two-argument Vector3 constructor leaves z at 0.
        levelsLine.transform.localPosition = new Vector3(currentLinePosition, 0);

        if (currentLinePosition == minLinePosition)
            nextPackageBtn.gameObject.SetActive(false);
    }

    #region Рендер
    private void RenderLevels()
    {
        int curWidth = 0;
        int curHeight = 0;
        GameObject set = new GameObject("Set");
        set.transform.parent = levelsLine.transform;
        set.transform.localPosition = Vector3.zero;

        // Rows start at y 0.1 and step down by 0.14, giving 0.1, -0.04 and -0.18. After nine
        // buttons a new Set starts.
        float x = MinX;
        float y = MaxY;
        int nSet = 0;
        for (int i = 0; i < Vars.CurrentPackage.Levels.Count; i++)
        {
            GameObject levelBtnGO = RenderLevelButton(i);
            levelBtnGO.transform.parent = set.transform;
            levelBtnGO.transform.localPosition = new Vector3(x, y, -0.01f);
            x += SIZE + OFFSET;
            curWidth++;
            if (curWidth == WIDTH)
            {
                curWidth = 0;
                x = MinX;
                y -= SIZE + OFFSET;
                curHeight++;
                if (curHeight == HEIGHT)
                {
                    curHeight = 0;
                    y = MaxY;

                    set = new GameObject("Set");
                    set.transform.parent = levelsLine.transform;        
                    nSet++;
                    // Page n sits at x = n under the strip, so a strip x of -n brings that page to
                    // the centre.
                    set.transform.localPosition = new Vector3(nSet, 0, 0);   
                }
            }
        }
    }

    private GameObject RenderLevelButton(int levelNumber)
    {
        Level level = Vars.CurrentPackage.Levels[levelNumber];
        GameObject levelBtnGO = Instantiate(ResourcesStorage.LevelBtn) as GameObject;
        LevelButton levelBtn = levelBtnGO.GetComponent<LevelButton>();

        // Click is assigned rather than added. The handler clears isSwipe so the drag stops
        // following the finger, and opens the level only when no button-driven move is running.
        levelBtn.buttonManager.Click = () =>
        {
            isSwipe = false;

            if (!isMoving)
            {
                LevelManager.CurrentLevel = level;
                InterfaceManager.Instance.SetState(InterfaceManager.GameState.Game);
            }
        };

        // Touches that start on a level button feed the same swipe handlers, so the page can be
        // dragged from a button.
        levelBtn.buttonManager.TouchStarted += StartSwipe;
        levelBtn.buttonManager.TouchMoved += Swipe;
        levelBtn.buttonManager.TouchFinished += FinishSwipe;

        // Levels with an index up to and including Progress are unlocked: with Progress 3, indices
        // 0 to 3 are open.
        if (levelNumber > Vars.CurrentPackage.Progress)
            levelBtn.Lock();
        else
            levelBtn.Unlock();

         levelBtn.SetNumber(levelNumber);

        return levelBtn.gameObject;
    }
    #endregion
}
