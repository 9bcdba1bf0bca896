/*
 * Drives a top-down orthographic camera with wheel zoom through a short eased tween and with
 * middle-mouse drag and arrow-key panning on the world X/Z plane. A per-frame clamp keeps the view
 * inside a 40 by 36 map centred on the origin, at height 110. Update stops early on game over,
 * while the raids panel is open and while blockCamera is set. With the research tree open, the
 * wheel scales that tree's canvas instead. Pan and zoom input report to the tutorial's Camera
 * task.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.Rendering.PostProcessing;

public class CameraScript : MonoBehaviour
{
    public Camera thisCamera;
    public float currentOrthoSize;
    public float minZoom;
    public float maxZoom;

    private Vector3 initMousePos;
    private int speed = 10;
    private float mapX = 40f;
    private float mapY = 36f;
    public bool blockCamera;

    private Tween orthoTween;

    private float minX, maxX, minY, maxY, vertExtent, horzExtent;

    Vector3 clampedPos;

    private void Start()
    {
        // maxZoom scales the authored size by the screen aspect. A size of 10 on 1920x1080 gives
        // 10 * 1080 / 1920 * 2 = 11.25, and the camera opens at 90% of that, 10.125.
        maxZoom = (thisCamera.orthographicSize * Screen.height) / Screen.width * 2f;
        currentOrthoSize = thisCamera.orthographicSize = maxZoom * 0.9f;

        horzExtent = vertExtent * Screen.width / Screen.height;

        maxX = mapX / 2 - horzExtent;

        clampedPos = transform.position;
        clampedPos.x = maxX;
        transform.position = clampedPos;
    }

    void Update()
    {
        if(Manager.instance.gameOver == true)
        {
            return;
        }

        if(Manager.instance.raids.gameObject.activeInHierarchy)
        {
            return;
        }

        // Each wheel notch changes the tree's scale by 0.02, kept between half and full size.
        if (Manager.instance.researchTree.gameObject.activeInHierarchy)
        {
            Manager.instance.researchTree.canvas.scaleFactor += (Input.mouseScrollDelta.y * 0.02f);
            Manager.instance.researchTree.canvas.scaleFactor = Mathf.Clamp(Manager.instance.researchTree.canvas.scaleFactor, 0.5f, 1f);
            return;
        }

        if (blockCamera)
        {
            return;
        }

        // Wheel up lowers the target size by 0.25 per notch, zooming in. Killing the running tween
        // first lets rapid scrolling retarget instead of stacking tweens.
        if (Input.mouseScrollDelta.y != 0)
        {
            currentOrthoSize -= Input.mouseScrollDelta.y * 0.25f;

            orthoTween.Kill();
            currentOrthoSize = Mathf.Clamp(currentOrthoSize, minZoom, maxZoom);
            orthoTween = thisCamera.DOOrthoSize(currentOrthoSize, 0.2f).SetEase(Ease.OutQuad);

            thisCamera.orthographicSize = Mathf.Clamp(thisCamera.orthographicSize, minZoom, maxZoom);

            Manager.instance.tutorialManager.CompleteTaskObjetive(TutorialManager.Tasks.Camera, 1);
        }

        // Dragging keeps the world point grabbed at button press under the cursor. Each held frame
        // moves the camera by the offset between that point and the one now under the cursor, then
        // samples again.
        if (Input.GetMouseButtonDown(2))
        {
            initMousePos = thisCamera.ScreenToWorldPoint(Input.mousePosition);

            Manager.instance.tutorialManager.CompleteTaskObjetive(TutorialManager.Tasks.Camera, 0);
        }
        else if (Input.GetMouseButton(2))
        {
            transform.position += initMousePos - thisCamera.ScreenToWorldPoint(Input.mousePosition);
            initMousePos = thisCamera.ScreenToWorldPoint(Input.mousePosition);
        }

        // Up is checked before Down and Left before Right. With both keys of a pair held, only the
        // first one moves the camera.
        if (Input.GetKey(KeyCode.UpArrow))
        {
            // The unscaled frame time keeps the pan speed constant when the game is sped up or
            // paused.
            transform.position += new Vector3(0, 0, Time.unscaledDeltaTime * speed);
            Manager.instance.tutorialManager.CompleteTaskObjetive(TutorialManager.Tasks.Camera, 0);
        }
        else if (Input.GetKey(KeyCode.DownArrow))
        {
            transform.position += new Vector3(0, 0, Time.unscaledDeltaTime * -speed);
            Manager.instance.tutorialManager.CompleteTaskObjetive(TutorialManager.Tasks.Camera, 0);
        }

        if(Input.GetKey(KeyCode.LeftArrow))
        {
            transform.position += new Vector3(Time.unscaledDeltaTime * -speed, 0, 0);
            Manager.instance.tutorialManager.CompleteTaskObjetive(TutorialManager.Tasks.Camera, 0);
        }
        else if(Input.GetKey(KeyCode.RightArrow))
        {
            transform.position += new Vector3(Time.unscaledDeltaTime * speed, 0, 0);
            Manager.instance.tutorialManager.CompleteTaskObjetive(TutorialManager.Tasks.Camera, 0);
        }     

        vertExtent = thisCamera.orthographicSize;
        horzExtent = vertExtent * Screen.width / Screen.height;

        // Calculations assume map is position at the origin
        minX = horzExtent - mapX / 2;
        maxX = mapX / 2 - horzExtent;

        // The map's Y span bounds world Z. For X, with mapX 40 and a horizontal extent of 10, the
        // camera stays within -10 to 10, so the view edge never passes ±20.
        minY = vertExtent - mapY / 2;
        maxY = mapY / 2 - vertExtent;


        clampedPos = transform.position;
        clampedPos.x = Mathf.Clamp(clampedPos.x, minX, maxX);
        clampedPos.y = 110f;
        clampedPos.z = Mathf.Clamp(clampedPos.z, minY, maxY);

        transform.position = clampedPos;
    }

    public PostProcessVolume postProcessVolume;
    Tween chromaticAberrationTween;

    /// <summary>
    /// Does nothing if the profile has no ChromaticAberration setting. Enabling turns the volume on
    /// and ramps intensity 0 to 1 over 0.1 s. Disabling ramps it back to 0 and switches the volume
    /// off only when that fade completes.
    /// </summary>
    public void ChromaticAberration(bool enable)
    {
        if (postProcessVolume.profile.TryGetSettings(out ChromaticAberration chromaticAberration))
        {
            if (enable == true)
            {
                postProcessVolume.enabled = true;
                chromaticAberrationTween.Kill();
                chromaticAberrationTween = DOVirtual.Float(0f, 1f, 0.1f, value =>
                {
                    chromaticAberration.intensity.value = value;
                });
            }
            else
            {
                chromaticAberrationTween.Kill();
                chromaticAberrationTween = DOVirtual.Float(1f, 0f, 0.1f, value =>
                {
                    chromaticAberration.intensity.value = value;
                }).OnComplete(delegate
                {
                    postProcessVolume.enabled = false;
                });
            }
        }
    }
}
