/*
 * Scales a bar to the target's health fraction and keeps it over the target each frame.
 */
using UnityEngine;

public class HealthBar : MonoBehaviour
{
    public Entity target;
    public Transform healthBar;

    public void UpdateHealthBar()
    {
        if (healthBar != null)
        {
            // The float cast keeps the division fractional. For example, 30 of 40 hp gives an x
            // scale of 0.75; at full health the ratio is 1 and the bar hides.
            float hpRatio = ((float)target.currentHp/target.currentMaxHp);
            healthBar.localScale = new Vector3(hpRatio, 1, 1);  

            gameObject.SetActive(hpRatio < 1);
        }
    }

    void Update()
    {
        if (target != null && target.clickArea != null)
        transform.position = new Vector3(target.transform.position.x, target.transform.position.y, target.spriteRenderer.transform.position.z + ((target.clickArea.size.z*0.5f)+0.1f));
    }
}
