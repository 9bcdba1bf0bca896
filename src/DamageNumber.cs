/*
 * Floats a damage label 0.2 units along z from this object's position while fading it out over one
 * second, then destroys the object when the fade ends.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class DamageNumber : MonoBehaviour
{
    public Text damageText;
    
    void Start()
    {
        damageText.transform.DOMove(new Vector3(transform.position.x, transform.position.y, transform.position.z+0.2f), 1f);
        damageText.DOFade(0, 1).OnComplete( ()=> Destroy(gameObject));
    }
}
