/*
 * Data for one element button in the infuser panel.
 */
using UnityEngine;
using UnityEngine.UI;

public class MagicInfuserElement : MonoBehaviour
{
    public RectTransform rectTransform;
    public Manager.MagicElements elementName;
    public Image elementIcon;
}
