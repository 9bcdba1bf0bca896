/*
 * Rescales the camera's orthographic size by the screen's height-to-width ratio at start, with a
 * larger multiplier in the dungeon view.
 */
using UnityEngine;
using DG.Tweening;

public class CameraScriptIntro : MonoBehaviour
{
    public Camera thisCamera;

    void Start()
    {
        CastleCamera();
    }

    void CastleCamera()
    {
        thisCamera.orthographicSize = ((thisCamera.orthographicSize) * Screen.height / Screen.width) * 1.78f;
    }

    public void DungeonCamera()
    {
        thisCamera.orthographicSize = ((thisCamera.orthographicSize) * Screen.height / Screen.width) * 4.0f;
    }
}
