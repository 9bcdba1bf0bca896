/*
 * A console message entry that pulses its icon and plays a sound when it appears. Unless it is
 * marked essential, it slides off and destroys itself after ten seconds. When destroyed, it
 * removes itself from the console's list and asks the layout to rebuild.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;
using DG.Tweening;

public class ConsoleInformation : MonoBehaviour
{
    public RectTransform rectTransform;
    public Image icon;
    public Text iconText;
    public Text informationText;
    public bool essencial;

    public float height;
    Tween tween;
    Tween scaleTween;

    void Start()
    {
        // Essential entries get no timer and stay until something else destroys them. Their icon
        // turns red instead.
        if (!essencial)
        tween = DOVirtual.DelayedCall(10, ()=> {GoAway();});

        else if (essencial)
        {
            icon.color = Color.red;
        }

        StartCoroutine("GetHeight");

        Manager.instance.soundManager.PlayFxSound(40, 1);
        ScaleIcon();
        
    }

    /// <summary>
    /// Waits one frame so the layout has sized the first child before its height is read.
    /// </summary>
    IEnumerator GetHeight(){ yield return null; height = transform.GetChild(0).GetComponent<RectTransform>().rect.height;    }

    public void ScaleIcon()
    {
        // Completing the old pulse first snaps the icon to its end scale, so repeated calls never
        // stack. A yoyo with two loops grows to 1.3 and returns, taking about 0.6 s with the
        // delay.
        scaleTween.Complete();
        scaleTween = icon.transform.DOScale(Vector3.one*1.3f, 0.2f).SetEase(Ease.OutQuad).SetDelay(0.2f).SetLoops(2, LoopType.Yoyo);
    }

    public void UpdateText(string text)
    {
        informationText.text = text;
    }

    void GoAway()
    {
        transform.DOMoveX(-200, 0.5f).SetEase(Ease.InBack).OnComplete( ()=> 
        {
            Destroy(gameObject);
        });
    }

    void OnDestroy()
    {
        // Killing the pending ten-second call keeps it from running GoAway on a destroyed object.
        tween.Kill();
        Manager.instance.console.informations.Remove(this);
        Manager.instance.console.layout.UpdateLayout(false);
    }
}
