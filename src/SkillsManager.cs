/*
 * Runs the skill bar: choosing up to three unlocked skills outside a day, and casting them during
 * a day. In manage mode SelectSkill toggles entries in chosenSkillsList. In play mode it records
 * the skill, checks the early-cast stone cost and enables the SkillSelection marker, which Update
 * keeps under the pointer. A click goes through SkillSelection.Selected, which calls back
 * ActivateSkill to check the gathered targets and apply the effect, then ActivateCooldown and
 * ResetSkillButtonColors. skillSelected is shared state read by the cooldown, stone and colour
 * helpers, so SelectSkill must set it before any of them run.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class SkillsManager : MonoBehaviour
{ 
    public RectTransform skillsHolder;
    public RectTransform bg;
    public List<Skill> skillsList;
    /// <summary>
    /// Indices into skillsList of the skills picked for the bar. SelectSkill only adds to it while
    /// it holds fewer than three entries.
    /// </summary>
    public List<int> chosenSkillsList = new List<int>();
    public GameObject descriptionHolder;
    public Text description;

    public SkillSelection skillSelection;
    /// <summary>
    /// Recounted on each manage-mode ShowSkills to size the background.
    /// </summary>
    private int skillsUnlockedCount = 3;
    /// <summary>
    /// True while the bar is open for choosing skills rather than casting them. It switches the
    /// behaviour of ShowSkills, HideSkills and SelectSkill.
    /// </summary>
    private bool isManaging;
    public GameObject close;
    public Sprite normalButtonSprite;
    public Sprite costButtonSprite;
    /// <summary>
    /// SelectSkill casts a skillsList index to this enum and the helpers cast it back, so each
    /// value's position must match its skill's place in skillsList.
    /// </summary>
    public enum Skills { ReduceDamage, Enrage, Explode, Immobilize, Bleeding, RaiseTheDead, LifeSteal }
    private Skills skillSelected;

    /// <summary>
    /// Keys follow the Skills enum order. UpdateDescription throws KeyNotFoundException for any
    /// index outside 0 to 6.
    /// </summary>
    public Dictionary<int, string> skillsDescriptionsDictionary = new Dictionary<int, string>()
    {
        {0, "Reduce adventurers damage for 10 seconds" },
        {1, "Enrage monsters for 10 seconds" },
        {2, "Make monsters explode on death" },
        {3, "Immobilize adventurers for 5 seconds" },
        {4, "Make monsters inflict bleeding on hit" },
        {5, "Revive dead monsters" },
        {6, "Transfer hit points from adventurers to monsters" }
    };

    private void Start()
    {
        ChooseSkills();
    }

    /// <summary>
    /// Clears every skill's chosen state first, then re-marks only the indices in chosenSkillsList,
    /// so the bar matches the list exactly.
    /// </summary>
    public void ChooseSkills()
    {
        for (int i = 0; i < skillsList.Count; i++)
        {
            skillsList[i].Remove();
        }
        for (int i = 0; i < chosenSkillsList.Count; i++)
        {
            skillsList[chosenSkillsList[i]].Choose();
        }
    }

    /// <summary>
    /// Re-marks the chosen skills before every unlocked one is shown, so the current picks appear
    /// as chosen while the player edits them.
    /// </summary>
    public void ManageSkills()
    {
        isManaging = true;
        for (int i = 0; i < chosenSkillsList.Count; i++)
        {
            skillsList[chosenSkillsList[i]].Choose();
        }
        close.SetActive(true);
        ShowSkills();

        Manager.instance.tutorialManager.CompleteTaskObjetive(TutorialManager.Tasks.ManagingSkills, 0);
    }

    public void ShowSkills()
    {
        Manager.instance.editor.HideButtons(true);

        // Casting mode lists only the chosen skills; with none chosen, nothing is shown.
        if (!isManaging)
        {            
            if (chosenSkillsList.Count == 0) { return; }
          
            for (int i = 0; i < skillsList.Count; i++)
            {
                skillsList[i].checkmark.SetActive(false);
            }

            for (int i = 0; i < skillsList.Count; i++)
            {
                Skill skill = skillsList[i];
                skill.gameObject.SetActive(skill.chosen);
            }

            // The background is 32 wide for a single skill and 28 per skill otherwise, so three
            // chosen skills give a width of 84.
            bg.sizeDelta = new Vector2(chosenSkillsList.Count == 1 ? 32 : 28 * chosenSkillsList.Count, bg.sizeDelta.y);
        }
        else
        {
            // Manage mode shows every unlocked skill and sizes the background at 28 per skill, so
            // five unlocked skills give 140.
            skillsUnlockedCount = 0;

            for (int i = 0; i < skillsList.Count; i++)
            {
                Skill skill = skillsList[i];

                if (skill.unlocked)
                {
                    skillsUnlockedCount++;
                    skill.gameObject.SetActive(true);
                }
                else
                {
                    skill.gameObject.SetActive(false);
                }
            }

            bg.sizeDelta = new Vector2(28 * skillsUnlockedCount, bg.sizeDelta.y);
        }        

        skillsHolder.gameObject.SetActive(true);
        // Slides the bar up to y 0 after a 0.2 second delay with an overshooting ease; HideSkills
        // slides it back down to -220.
        skillsHolder.DOAnchorPosY(0, 0.3f, false).SetDelay(0.2f).SetEase(Ease.OutBack);
    }

    /// <summary>
    /// endOfDay forces a cancelled cast and a full close even outside manage mode. Outside manage
    /// mode during a day, hiding only cancels an aimed cast and leaves the bar in place.
    /// </summary>
    public void HideSkills(bool endOfDay = false)
    {
        if (endOfDay)
        {
            skillSelection.Cancel();
        }

        if (isManaging || endOfDay)
        {
            Manager.instance.editor.ShowButtons(true);

            isManaging = false;
            close.SetActive(false);

            // The holder is deactivated only after the slide-out finishes, so the animation stays
            // visible.
            skillsHolder.DOAnchorPosY(-220f, 0.3f, false).SetEase(Ease.InBack).OnComplete(() =>
            {
                skillsHolder.gameObject.SetActive(false);
            });
        }
        else if (Manager.instance.dayStarted)
        {
            skillSelection.Cancel();
        }

        ResetSkillButtonColors();
    }

    public void UpdateDescription(int index)
    {
        description.text = skillsDescriptionsDictionary[index];
        descriptionHolder.SetActive(true);
    }

    /// <summary>
    /// passive is a skillsList index. The skill is marked unlocked and its button is shown at once.
    /// </summary>
    public void UnlockSkill(int passive)
    {
        skillsList[passive].unlocked = true;
        skillsList[passive].gameObject.SetActive(true);
    }

    /// <summary>
    /// The index is a skillsList position. While managing, this toggles the skill in or out of the
    /// chosen set; during a day it starts aiming that skill; otherwise it does nothing.
    /// </summary>
    public void SelectSkill(int index)
    {
        if (isManaging)
        {
            if (chosenSkillsList.Contains(index))
            {
                skillsList[index].Remove();
                chosenSkillsList.Remove(index);
            }
            else
            {
                // Picks are capped at three, and a fourth attempt only prints a console message.
                if (chosenSkillsList.Count < 3)
                {
                    skillsList[index].Choose();
                    chosenSkillsList.Add(index);
                }
                else
                {
                    Manager.instance.console.NewInformation("Only 3 Skills at a time can be chosen");
                }
            }
        }
        else if (Manager.instance.dayStarted)
        {
            // Restores the colours of the previously selected skill before skillSelected changes
            // to the new one.
            ResetSkillButtonColors();

            skillSelected = (Skills)index;

            // A skill still in cooldown can be cast early by paying magic stones; here the balance
            // is only checked, and it is spent in ActivateCooldown once the cast lands.
            if (CheckInCooldown())
            {
                if (!CheckMagicStones(false)) { return; }

                // Cyan on the cooldown overlay marks a cast that will cost stones.
                skillsList[index].cooldownAlpha.color = Color.cyan;
            }
            
            // Highlights the button of the skill being aimed; ResetSkillButtonColors restores
            // white and the red overlay.
            skillsList[index].cooldown.color = Color.cyan;

            skillSelection.gameObject.SetActive(true);
            close.SetActive(true);
        }
    }

    /// <summary>
    /// Only touches the button of skillSelected, so it must run before skillSelected is reassigned
    /// if the old highlight is to be cleared.
    /// </summary>
    public void ResetSkillButtonColors()
    {
        skillsList[(int)skillSelected].cooldown.color = Color.white;
        skillsList[(int)skillSelected].cooldownAlpha.color = new Color32(185, 62, 62, 255);
    }

    private void AreaSelected()
    {
        skillSelection.Selected();
    }

    /// <summary>
    /// Called from SkillSelection after its hit lists are filled. Returns true only when the
    /// selected skill has at least one target of the kind it needs and its effect ran. Otherwise it
    /// prints why and returns false, and SkillSelection then skips ActivateCooldown.
    /// </summary>
    public bool ActivateSkill()
    {
        // An early cast needs its stones; they are spent in ActivateCooldown, once the cast has
        // found its targets.
        if (!CheckMagicStones(false)) { return false; }

        // Each case needs its own kind of target: adventurers for ReduceDamage and Immobilize, and
        // monsters for Enrage, Explode and Bleeding. RaiseTheDead needs at least one dead monster,
        // and LifeSteal needs both adventurers and monsters.
        switch (skillSelected)
        {
            case Skills.ReduceDamage:
                if (skillSelection.adventurersHit.Count > 0)
                {
                    ActivateReduceDamage();
                    return true;
                }
                else
                {
                    Manager.instance.console.NewInformation("There are no adventurers in the selected area");
                }
                break;
            case Skills.Enrage:
                if (skillSelection.monstersHit.Count > 0)
                {
                    ActivateEnrage();
                    return true;
                }
                else
                {
                    Manager.instance.console.NewInformation("There are no monsters in the selected area");
                }
                break;
            case Skills.Explode:
                if (skillSelection.monstersHit.Count > 0)
                {
                    ActivateExplode();
                    return true;
                }
                else
                {
                    Manager.instance.console.NewInformation("There are no monsters in the selected area");
                }
                break;
            case Skills.Immobilize:
                if (skillSelection.adventurersHit.Count > 0)
                {
                    ActivateImmobilize();
                    return true;
                }
                else
                {
                    Manager.instance.console.NewInformation("There are no adventurers in the selected area");
                }
                break;
            case Skills.Bleeding:
                if (skillSelection.monstersHit.Count > 0)
                {
                    ActivateBleeding();
                    return true;
                }
                else
                {
                    Manager.instance.console.NewInformation("There are no monsters in the selected area");
                }
                break;
            case Skills.RaiseTheDead:
                if (skillSelection.monstersHit.Count > 0)
                {
                    // Monsters in the area allow the cast only if one of them is already dead;
                    // living ones alone are rejected.
                    bool containsDead = false;
                    for (int i = 0; i < skillSelection.monstersHit.Count; i++)
                    {
                        if (skillSelection.monstersHit[i].state == Entity.States.Dead)
                        {
                            containsDead = true;
                            break;
                        }
                    }
                    if (containsDead)
                    {
                        ActivateRaiseTheDead();
                        return true;
                    }
                    else
                    {
                        Manager.instance.console.NewInformation("There are no dead monsters in the selected area");
                    }
                }
                else
                {
                    Manager.instance.console.NewInformation("There are no dead monsters in the selected area");
                }
                break;
            case Skills.LifeSteal:
                if (skillSelection.adventurersHit.Count > 0)
                {
                    if (skillSelection.monstersHit.Count > 0)
                    {
                        ActivateLifeSteal();
                        return true;
                    }
                    else
                    {
                        Manager.instance.console.NewInformation("There are no monsters in the selected area");
                    }
                }
                else
                {
                    Manager.instance.console.NewInformation("There are no adventurers in the selected area");
                }
                break;
        }

        return false;
    }

    private void Update()
    {
        // While aiming, the marker keeps the pointer's world x and z with y fixed at 0, and a left
        // click confirms the area.
        if (skillSelection.gameObject.activeInHierarchy)
        {
            Vector3 mousePos = Manager.instance.mainCamera.thisCamera.ScreenToWorldPoint(Input.mousePosition);
            skillSelection.transform.position = new Vector3(mousePos.x, 0, mousePos.z);

            if (Input.GetMouseButtonDown(0))
            {
                AreaSelected();
            }            
        }   
    }

    private bool CheckInCooldown()
    {
        return skillsList[(int)skillSelected].inCooldown;
    }

    /// <summary>
    /// The early-cast price is 5 stones per dungeon rank step plus 5, so rank 0 costs 5 and rank 2
    /// costs 15. When the skill is not in cooldown nothing is charged and the result is true. spend
    /// chooses between only checking the balance and deducting it.
    /// </summary>
    private bool CheckMagicStones(bool spend)
    {
        if (skillsList[(int)skillSelected].inCooldown)
        {
            int amount = 5 * ((int)Manager.instance.stats.dungeonRank + 1);
            if (spend)
            {
                return Manager.instance.stats.SpendMagicStones(amount);
            }
            else
            {
                return Manager.instance.stats.CheckMagicStones(amount);
            }
        }

        return true;
    }

    /// <summary>
    /// Called only after ActivateSkill returned true. It charges the stones when the skill was cast
    /// early, then restarts the skill's cooldown.
    /// </summary>
    public void ActivateCooldown()
    {
        CheckMagicStones(true);
        skillsList[(int)skillSelected].Activate();
    }

    /// <summary>
    /// Advances every skill's cooldown, chosen or not.
    /// </summary>
    public void UpdateAllCooldowns()
    {
        for (int i = 0; i < skillsList.Count; i++)
        {
            skillsList[i].UpdateCooldown();
        }
    }

    /// <summary>
    /// Only living adventurers get the reduction, for 10 seconds, and the sound plays once for the
    /// whole cast.
    /// </summary>
    private void ActivateReduceDamage()
    {
        for (int i = 0; i < skillSelection.adventurersHit.Count; i++)
        {
            if (skillSelection.adventurersHit[i].state != Entity.States.Dead)
            {
                skillSelection.adventurersHit[i].ReduceDamage(10);
            }
        }

        Manager.instance.soundManager.PlayFxSound(50);
    }

    private void ActivateEnrage()
    {
        for (int i = 0; i < skillSelection.monstersHit.Count; i++)
        {
            if (skillSelection.monstersHit[i].state != Entity.States.Dead)
            {
                skillSelection.monstersHit[i].StartBerserk(10);
            }
        }

        Manager.instance.soundManager.PlayFxSound(51);
    }

    /// <summary>
    /// Marks each living monster to explode when it dies; nothing happens to it now.
    /// </summary>
    private void ActivateExplode()
    {
        for (int i = 0; i < skillSelection.monstersHit.Count; i++)
        {
            Monster monster = skillSelection.monstersHit[i];
            if (monster.state != Entity.States.Dead)
            {
                if (!monster.ExplodeOnDeath)
                {
                    monster.ExplodeOnDeath = true;
                }
            }
        }

        Manager.instance.soundManager.PlayFxSound(52);
    }

    private void ActivateImmobilize()
    {
        for (int i = 0; i < skillSelection.adventurersHit.Count; i++)
        {
            if (skillSelection.adventurersHit[i].state != Entity.States.Dead)
            {
                skillSelection.adventurersHit[i].BecomeImmobilized(5);
            }
        }

        Manager.instance.soundManager.PlayFxSound(53);
    }

    /// <summary>
    /// Turns on overtimeOnHit for each living monster, with no timer set here.
    /// </summary>
    private void ActivateBleeding()
    {
        for (int i = 0; i < skillSelection.monstersHit.Count; i++)
        {
            if (skillSelection.monstersHit[i].state != Entity.States.Dead)
            {
                skillSelection.monstersHit[i].overtimeOnHit = true;
            }
        }

        Manager.instance.soundManager.PlayFxSound(54);
    }

    /// <summary>
    /// Each dead monster is moved from the dead list back into the active list before it is
    /// revived, and BattleEnded is then called on it.
    /// </summary>
    private void ActivateRaiseTheDead()
    {
        for (int i = 0; i < skillSelection.monstersHit.Count; i++)
        {
            Monster monster = skillSelection.monstersHit[i];
            if (monster.state == Entity.States.Dead)
            {
                Manager.instance.monstersManager.monstersDead.Remove(monster);
                Manager.instance.monstersManager.monstersList.Add(monster);
                monster.Revive();
                monster.BattleEnded();
            }
        }

        Manager.instance.soundManager.PlayFxSound(55);
    }

    /// <summary>
    /// Each living adventurer loses a share of its current hp, rounded up, with the 10 percent rate
    /// divided by the number of living adventurers. The total drained is split evenly across living
    /// monsters, each share rounded up.
    /// </summary>
    private void ActivateLifeSteal()
    {
        int adventurersAlive = 0;
        for (int i = 0; i < skillSelection.adventurersHit.Count; i++)
        {
            if (skillSelection.adventurersHit[i].state != Entity.States.Dead)
            {
                adventurersAlive++;
            }
        }

        int totalHp = 0;
        for (int i = 0; i < skillSelection.adventurersHit.Count; i++)
        {
            Adventurer adventurer = skillSelection.adventurersHit[i];
            if (adventurer.state != Entity.States.Dead)
            {
                // A single adventurer at 45 hp loses ceil(4.5) = 5. Two living monsters then heal
                // ceil(5 / 2) = 3 each.
                int hp = Mathf.CeilToInt(adventurer.currentHp * (0.1f / adventurersAlive));
                adventurer.TakeDamage(null, hp, true);
                totalHp += hp;
            }
        }

        int monstersAlive = 0;
        for (int i = 0; i < skillSelection.monstersHit.Count; i++)
        {
            if (skillSelection.monstersHit[i].state != Entity.States.Dead)
            {
                monstersAlive++;
            }
        }

        // The sound plays only when at least one living monster was healed.
        bool played = false;
        for (int i = 0; i < skillSelection.monstersHit.Count; i++)
        {
            Monster monster = skillSelection.monstersHit[i];
            if (monster.state != Entity.States.Dead)
            {
                played = true;

                monster.Heal(Mathf.CeilToInt((float)totalHp / monstersAlive));
                Manager.instance.statusEffectManager.AddStatusToEntity(monster, StatusEffectManager.StatusEffectValues.LifeSteal);

                // The LifeSteal icon stays on each healed monster for one second.
                DOVirtual.DelayedCall(1f, () =>
                {
                    Manager.instance.statusEffectManager.RemoveStatusFromEntity(monster, StatusEffectManager.StatusEffectValues.LifeSteal);
                });
            }
        }

        if (played)
        {
            Manager.instance.soundManager.PlayFxSound(56);
        }
    }
}
