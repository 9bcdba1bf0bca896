/*
 * Marks the area a skill is aimed at and gathers the adventurers and monsters inside it.
 * SkillsManager moves it under the pointer and calls Selected on a click. Selected swaps the
 * sprite for a trigger collider and waits 0.2 seconds for OnTriggerEnter to fill the hit lists,
 * then has SkillsManager run the skill. OnEnable and Cancel restore the aiming state.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using DG.Tweening;

public class SkillSelection : MonoBehaviour
{
    public SpriteRenderer spriteRenderer;
    public Collider mainCollider;
    public List<Adventurer> adventurersHit;
    public List<Monster> monstersHit;
    public bool clicked;

    /// <summary>
    /// While aiming, the collider is off so no targets are collected, and the lists are emptied so
    /// a new cast never reuses the previous cast's targets.
    /// </summary>
    private void OnEnable()
    {
        spriteRenderer.enabled = true;
        mainCollider.enabled = false;
        adventurersHit.Clear();
        monstersHit.Clear();
    }

    public void Selected()
    {
        // A click that lands on a UI element does not cast.
        if (EventSystem.current.IsPointerOverGameObject())
        {
            return;
        }

        spriteRenderer.enabled = false;
        mainCollider.enabled = true;
        clicked = true;

        // The wait lets trigger entries arrive for the newly enabled collider. The cooldown only
        // starts when ActivateSkill reports that the skill found valid targets.
        DOVirtual.DelayedCall(0.2f, () =>
        {
            if (Manager.instance.skillsManager.ActivateSkill())
            {
                Manager.instance.skillsManager.ActivateCooldown();
            }

            Manager.instance.skillsManager.ResetSkillButtonColors();
            gameObject.SetActive(false);
            Manager.instance.skillsManager.close.SetActive(false);
            clicked = false;            
        });  
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.tag == "Adventurer")
        {
            Adventurer adventurer = other.GetComponent<Adventurer>();

            if (!adventurersHit.Contains(adventurer))
            {
                adventurersHit.Add(adventurer);
            }
        }
        else if (other.tag == "Monster")
        {
            Monster monster = other.GetComponent<Monster>();

            // A monster's collider may sit on a child object, so the parent chain is searched too.
            if (monster != null)
            {
                if (!monstersHit.Contains(monster))
                {
                    monstersHit.Add(monster);
                }
            }
            else
            {
                monster = other.GetComponentInParent<Monster>();
                if (monster != null)
                {
                    if (!monstersHit.Contains(monster))
                    {
                        monstersHit.Add(monster);
                    }
                }
            } 
        }        
    }

    public void Cancel()
    {
        spriteRenderer.enabled = true;
        mainCollider.enabled = false;
        adventurersHit.Clear();
        monstersHit.Clear();
        gameObject.SetActive(false);
        Manager.instance.skillsManager.close.SetActive(false);
    }
}
