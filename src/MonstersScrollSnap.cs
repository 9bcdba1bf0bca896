/*
 * Snaps a horizontal scroll list to steps of distanceToSnap once the user lets go. StartScroll
 * begins tracking, the index is recomputed each frame, and a mouse release arms the snap. The snap
 * then waits until horizontal speed drops below 100 before tweening the content to the step
 * position.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class MonstersScrollSnap : MonoBehaviour
{
    public MagicInfuserInfo magicInfuserInfo;
    public float distanceToSnap = 100;
    public ScrollRect scrollRect;
    Vector2 newPos;
    bool scrolling;
    bool shouldSnap;
    public float currentMonsterIndex;

    void Update()
    {
        if (shouldSnap)
        {
            if (Mathf.Abs(scrollRect.velocity.x) < 100)
            {

            GetMonsterIndex(true);

            scrollRect.content.DOAnchorPosX(newPos.x, 0.1f);

            scrolling = false;
            shouldSnap = false;
            scrollRect.velocity = Vector2.zero;
            }
        }

        if (!scrolling) return;

        GetMonsterIndex(false);

        if (Input.GetMouseButtonUp(0))
        {
            shouldSnap = true;
        }

    }

    void GetMonsterIndex(bool setPos)
    {
        newPos = scrollRect.content.anchoredPosition;
        // In C#, % keeps the dividend's sign. With distanceToSnap 100, x = -230 gives a remainder
        // of -30 and an index of -2.3, rounded up to -2 (-200). x = -270 gives -70, rounded down
        // to -3 (-300). Positive x always rounds up.
        float remainder = newPos.x % distanceToSnap;
        currentMonsterIndex = newPos.x/distanceToSnap;

        if (remainder < -50f)
        {
            currentMonsterIndex = Mathf.Floor(currentMonsterIndex);
            if (setPos) newPos.x = distanceToSnap*currentMonsterIndex;
        }
        else
        {
            currentMonsterIndex = Mathf.Ceil(currentMonsterIndex);
            if (setPos) newPos.x = distanceToSnap*currentMonsterIndex;
        }
    }

    public void StartScroll(Vector2 position)
    {
        scrolling = true;
        // Passes the index from the last computation, before this drag moves the content.
        magicInfuserInfo.UpdateName(Mathf.RoundToInt(currentMonsterIndex), false);
    }
}
