/*
 * Fits the orthographic camera to the screen's aspect, and slides it along local X to the next
 * battle area, hiding the area left behind once each 1.2-second move ends.
 */
using UnityEngine;
using DG.Tweening;

public class CameraScriptLastBattle : MonoBehaviour
{
    public Camera thisCamera;

    private void Start()
    {
        // On a 16:9 landscape screen the factor is about 1.0; taller or narrower screens get a
        // larger size.
        thisCamera.orthographicSize = thisCamera.orthographicSize * Screen.height / Screen.width * 1.78f;
    }

    public void CityCamera()
    {
        thisCamera.transform.DOLocalMoveX(25.1f, 1.2f).SetEase(Ease.InOutCubic).OnComplete(() =>
        {
            LastBattleManager.instance.outsideHolder.SetActive(false);
        });
    }

    public void CastleYardCamera()
    {
        thisCamera.transform.DOLocalMoveX(50.2f, 1.2f).SetEase(Ease.InOutCubic).OnComplete(() =>
        {
            LastBattleManager.instance.cityHolder.SetActive(false);
        });
    }
}
