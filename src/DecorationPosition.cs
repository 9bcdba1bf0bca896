/*
 * Positions a wall decoration once at Start. It either copies one coordinate from another
 * transform, or randomises its local x and y within set ranges. Optional flags then mirror it
 * vertically or rotate it 90°. At dungeon rank S the random placement picks only the two ends of
 * each range.
 */
using UnityEngine;

public class DecorationPosition : MonoBehaviour
{
    public SpriteRenderer spriteRenderer;
    [Header("Individual and multiple walls")]
    public float rangeX;
    public float rangeY;
    public float offsetRangeX;
    public float offsetRangeY;
    public bool flipY;
    public bool flip90;

    [Header("Move together")]
    public Transform moveTogetherWith;
    public bool moveTogetherX;
    public bool moveTogetherY;
    public bool moveXFollowingY;
    public bool moveYFollowingX;

    /// <summary>
    /// Only the first true flag applies, checked in the order X, Y, X-from-Y, Y-from-X. Without a
    /// target transform, nothing is copied.
    /// </summary>
    void Start()
    {
        if(moveTogetherWith != null)
        {
            if (moveTogetherX)
                transform.localPosition = new Vector3(moveTogetherWith.localPosition.x, transform.localPosition.y, transform.localPosition.z);
            else if (moveTogetherY)
                transform.localPosition = new Vector3(transform.localPosition.x, moveTogetherWith.localPosition.y, transform.localPosition.z);
            else if(moveXFollowingY)
                transform.localPosition = new Vector3(moveTogetherWith.localPosition.y, transform.localPosition.y, transform.localPosition.z);
            else if(moveYFollowingX)
                transform.localPosition = new Vector3(transform.localPosition.x, moveTogetherWith.localPosition.x, transform.localPosition.z);
        }
        else
        {
            // A range of 0 keeps that coordinate. With rangeX 0.5 and offsetRangeX 0.1, rank S
            // picks -0.4 or 0.6, and other ranks pick any value between them. The two-argument
            // Vector3 sets z to 0.
            if (Manager.instance.stats.dungeonRank == Manager.Ranks.S)
                transform.localPosition = new Vector3(rangeX == 0? transform.localPosition.x : Random.Range(0, 2) == 0 ? -rangeX + offsetRangeX : rangeX + offsetRangeX, rangeY == 0 ? transform.localPosition.y : Random.Range(0, 2) == 0 ? -rangeY + offsetRangeY : rangeY + offsetRangeY);
            else
                transform.localPosition = new Vector3(rangeX == 0 ? transform.localPosition.x : Random.Range(-rangeX + offsetRangeX, rangeX + offsetRangeX), rangeY == 0 ? transform.localPosition.y : Random.Range(-rangeY + offsetRangeY, rangeY + offsetRangeY));
        }

        // Mirrors y and returns, so flip90 is ignored when flipY is also set.
        if (flipY)
        {
            spriteRenderer.flipY = true;
            transform.localPosition = new Vector3(transform.localPosition.x, -transform.localPosition.y, transform.localPosition.z);
            return;
        }

        if (flip90)
        {
            // After rotating -90° about z, the old y becomes x, and y is drawn from rangeX in the
            // same way as above.
            transform.localRotation = Quaternion.Euler(0, 0, -90);

            if (Manager.instance.stats.dungeonRank == Manager.Ranks.S)
                transform.localPosition = new Vector3(transform.localPosition.y, rangeX == 0 ? transform.localPosition.x : Random.Range(0, 2) == 0? -rangeX + offsetRangeX : rangeX + offsetRangeX, transform.localPosition.z);
            else
                transform.localPosition = new Vector3(transform.localPosition.y, rangeX == 0 ? transform.localPosition.x : Random.Range(-rangeX + offsetRangeX, rangeX + offsetRangeX), transform.localPosition.z);
        }
    }
}
