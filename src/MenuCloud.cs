/*
 * Makes a cloud image drift forever, with two independent loops on the X and Y axes.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class MenuCloud : MonoBehaviour
{
    public Image image;

    void Start()
    {
        MoveCloudX();
        MoveCloudY();
    }

    void MoveCloudX()
    {
        // Each cycle picks a new distance of 5–10 and a duration of 3–6 s. The yoyo with two loops
        // goes out and back, then OnComplete starts another cycle.
        var moveX = Random.Range(5f, 10f);
        var time = Random.Range(3f, 6f);
        // The blendable move lets the X and Y tweens add together on one transform instead of
        // overriding each other.
        image.rectTransform.DOBlendableLocalMoveBy(new Vector3(moveX, 0, 0), time).SetEase(Ease.InOutQuad).SetLoops(2, LoopType.Yoyo).OnComplete(() => { MoveCloudX(); });
    }

    void MoveCloudY()
    {
        var moveY = Random.Range(5f, 10f);
        var time = Random.Range(3f, 6f);
        image.rectTransform.DOBlendableLocalMoveBy(new Vector3(0, moveY, 0), time).SetEase(Ease.InOutQuad).SetLoops(2, LoopType.Yoyo).OnComplete(() => { MoveCloudY(); });
    }
}
