/*
 * Holds the player's currencies, per-kill rewards and dungeon threat, and keeps labels and fill
 * bars in step with the values. Essence, souls and gold share one pattern: Check tests the balance
 * and posts a console message on shortage, Spend calls Check before deducting, Gain adds up to the
 * maximum, and an Update method refreshes label and bar. While the save manager reports loading,
 * checks and spends succeed without deducting and bars snap instead of tweening.
 * CalculateThreatValue totals threat and hands off to GetThreatValueNeeded, which raises the rank,
 * queues a boss or animates the threat bar.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class Stats : MonoBehaviour
{
    public int currentEssence;
    public int maxEssence;
    public Text essenceText;
    public Image essenceFill;

    public int currentSouls;
    public int maxSouls;
    public Text soulsText;
    public Image soulsFill;

    public int currentGold;
    public int maxGold;
    public Text goldText;
    public Image goldFill;

    public int currentMagicStones;
    public Text magicStonesText;

    public int essencePerKill;
    public int soulPerKill;
    public int goldPerKill;

    public int threatValue;
    public int threatNeeded;
    public Image threatFill;
    public Manager.Ranks dungeonRank;
    public Text rankText;

    /// <summary>
    /// Most recent threat-bar animation built by GetThreatValueNeeded; each call replaces the
    /// reference.
    /// </summary>
    Sequence mySequence;

    public bool CheckEssence(int cost)
    {
        // While a save is loading every check passes, so restoring state never fails or posts
        // shortage messages.
        if (Manager.instance.saveManager.isLoading)
        {
            return true;
        }
        if (currentEssence >= cost)
        {
            return true;
        }
        else
        {
            Manager.instance.console.NewInformation("Not enough Essence");
            return false;
        }
    }

    public bool SpendEssence(int cost)
    {
        // During loading nothing is deducted yet success is reported; otherwise the balance drops
        // only when CheckEssence passes, so a failed spend leaves it unchanged and shows exactly
        // one console message.
        if (Manager.instance.saveManager.isLoading)
        {
            return true;
        }
        if (CheckEssence(cost))
        {
            currentEssence -= cost;
            UpdateEssenceText();
            return true;
        }
        return false;
    }

    public void GainEssence(int amount)
    {
        // Caps at the maximum: 90 with a max of 100 plus 25 gives 100, and the surplus is lost.
        currentEssence = Mathf.Min(currentEssence + amount, maxEssence);
        UpdateEssenceText();
    }

    public void IncreaseMaxEssence(ResearchInfo info)
    {
        // Raises only the cap; current essence is kept, so the refreshed bar shows a smaller
        // fraction.
        maxEssence += info.quantity;
        UpdateEssenceText();
    }

    public void IncreaseEssencePerKill(ResearchInfo info)
    {
        essencePerKill += info.quantity;
    }

    public void UpdateEssenceText()
    {
        essenceText.text = currentEssence.ToString();
        // Loading sets the fraction at once; otherwise DOTween eases the bar to it over 0.3
        // seconds.
        if (Manager.instance.saveManager.isLoading)
        {
            essenceFill.fillAmount = (float)currentEssence / maxEssence;
        }
        else
        {
            essenceFill.DOFillAmount((float)currentEssence / maxEssence, 0.3f).SetEase(Ease.OutQuad);
        }
        // The core's liquid is only updated when a core is present.
        if (Manager.instance.coreManager.core != null)
        {
            Manager.instance.coreManager.core.MoveLiquid();
        }
    }

    public bool CheckSouls(int cost)
    {
        if (Manager.instance.saveManager.isLoading)
        {
            return true;
        }
        if (currentSouls >= cost)
        {
            return true;
        }
        else
        {
            Manager.instance.console.NewInformation("Not enough Souls");
            return false;
        }
    }

    public bool SpendSouls(int cost)
    {
        if (Manager.instance.saveManager.isLoading)
        {
            return true;
        }
        // Follows the same rules as SpendEssence, including the loading bypass.
        if (CheckSouls(cost))
        {
            currentSouls -= cost;
            UpdateSoulsText();
            return true;
        }
        return false;
    }

    public void GainSouls(int amount)
    {
        // Capped at maxSouls like essence.
        currentSouls = Mathf.Min(currentSouls + amount, maxSouls);
        UpdateSoulsText();
    }

    public void IncreaseMaxSouls(ResearchInfo info)
    {
        maxSouls += info.quantity;
        UpdateSoulsText();
    }

    public void IncreaseSoulPerKill(ResearchInfo info)
    {
        soulPerKill += info.quantity;
    }

    public void UpdateSoulsText()
    {
        soulsText.text = currentSouls.ToString();
        if (Manager.instance.saveManager.isLoading)
        {
            soulsFill.fillAmount = (float)currentSouls / maxSouls;
        }
        else
        {
            soulsFill.DOFillAmount((float)currentSouls / maxSouls, 0.3f).SetEase(Ease.OutQuad);
        }
    }

    public bool CheckGold(int cost)
    {
        if (Manager.instance.saveManager.isLoading)
        {
            return true;
        }
        if (currentGold >= cost)
        {
            return true;
        }
        else
        {
            Manager.instance.console.NewInformation("Not enough Gold");
            return false;
        }
    }

    public bool SpendGold(int cost)
    {
        if (Manager.instance.saveManager.isLoading)
        {
            return true;
        }
        // Follows the same rules as SpendEssence.
        if (CheckGold(cost))
        {
            currentGold -= cost;
            UpdateGoldText();
            return true;
        }
        return false;
    }

    public void GainGold(int amount)
    {
        currentGold = Mathf.Min(currentGold + amount, maxGold);
        UpdateGoldText();

        // The clamped balance is checked, so with maxGold below 500 this achievement cannot unlock
        // here.
        if(currentGold >= 500)
        {
            Manager.instance.UnlockAchievement("achivement_17");
        }
    }

    public void IncreaseMaxGold(ResearchInfo info)
    {
        maxGold += info.quantity;
        UpdateGoldText();
        // The placed chest, if any, and the prefab both get the sprite index research cost minus
        // one, so chests created later match the current one.
        if (Manager.instance.treasureChestManager.treasureChest != null)
        {
            Manager.instance.treasureChestManager.treasureChest.UpdateChestSprite(info.cost - 1);
        }
        Manager.instance.treasureChestManager.treasureChestPrefab.UpdateChestSprite(info.cost - 1);
    }

    public void IncreaseGoldPerKill(ResearchInfo info)
    {
        goldPerKill += info.quantity;
    }

    public void UpdateGoldText()
    {
        goldText.text = currentGold.ToString();
        if (Manager.instance.saveManager.isLoading)
        {
            goldFill.fillAmount = (float)currentGold / maxGold;
        }
        else
        {
            goldFill.DOFillAmount((float)currentGold / maxGold, 0.3f).SetEase(Ease.OutQuad);
        }
    }

    public bool CheckMagicStones(int cost)
    {
        if (Manager.instance.saveManager.isLoading)
        {
            return true;
        }
        if (currentMagicStones >= cost)
        {
            return true;
        }
        else
        {
            Manager.instance.console.NewInformation("Not enough Magic Stones");
            return false;
        }
    }

    public bool SpendMagicStones(int cost)
    {
        if (Manager.instance.saveManager.isLoading)
        {
            return true;
        }
        if (CheckMagicStones(cost))
        {
            currentMagicStones -= cost;
            UpdateMagicStonesText();
            return true;
        }
        return false;
    }

    public void GainMagicStones(int amount)
    {
        // Magic stones have no maximum, so gains are added without clamping.
        currentMagicStones += amount;
        UpdateMagicStonesText();
    }

    public void UpdateMagicStonesText()
    {
        magicStonesText.text = currentMagicStones.ToString();
        // An existing arcanist building is refreshed so it follows the new stone count.
        if (Manager.instance.buildingsManager.currentArcanist != null)
        {
            Manager.instance.buildingsManager.currentArcanist.UpdateMaxParticles();
        }
    }

    public void CalculateThreatValue()
    {
        // Monsters present before today add their end-of-day experience; ones added today are
        // skipped here and counted in the next loop.
        for (int i = 0; i < Manager.instance.monstersManager.monstersList.Count; i++)
        {
            Monster monster = Manager.instance.monstersManager.monstersList[i];
            if (!Manager.instance.monstersManager.newMonstersList.Contains(monster))
            {
                threatValue += monster.endOfDayExperience;
            }
        }
        // Each new monster adds soul cost plus experience. Example: two older monsters at 5 each,
        // one new monster with cost 10 and experience 3, day 4: threat grows by 5+5+13+4 = 27.
        for (int i = 0; i < Manager.instance.monstersManager.newMonstersList.Count; i++)
        {
            Monster monster = Manager.instance.monstersManager.newMonstersList[i];
            threatValue += monster.soulsCost + monster.experience;
        }
        threatValue += Manager.instance.currentDay;
        // Clearing the list makes today's new monsters count as older ones on the next call.
        Manager.instance.monstersManager.newMonstersList.Clear();

        GetThreatValueNeeded();
    }

    public void GetThreatValueNeeded()
    {
        // S is treated as the top rank: the bar shows full and the next party is still prepared,
        // with no next-rank threshold looked up.
        if (dungeonRank == Manager.Ranks.S)
        {
            threatFill.fillAmount = 1;
            if (!Manager.instance.saveManager.isLoading)
            {
                Manager.instance.partyManager.PrepareNextParty(0);
            }
            return;
        }

        Manager.Ranks nextRank = Manager.instance.GetNextRank(dungeonRank);
        threatNeeded = Manager.instance.threatLevels[nextRank];
        // Reaching the threshold alone does not rank up; a boss must have been defeated first.
        if (threatValue >= threatNeeded)
        {
            if (Manager.instance.partyManager.bossDefeated)
            {
                // Resetting the flag means every rank-up needs its own boss defeat.
                Manager.instance.partyManager.bossDefeated = false;
                // Moves to the next enum value, so rank order follows the Ranks declaration order.
                dungeonRank += 1;
                rankText.text = dungeonRank.ToString();
                DungeonRankUp();
                Manager.instance.console.NewInformation("Dungeon Rank increased");
                Manager.instance.researchTree.NewThreat();
                if (Manager.instance.coreManager.core != null)
                {
                    Manager.instance.coreManager.core.IncreaseStatsByRankUp();
                }
                else
                {
                    Manager.instance.coreManager.corePrefab.IncreaseStatsByRankUp();
                }
                // Surplus threat carries over: 120 against a threshold of 100 leaves 20 toward the
                // new threshold read on the next lines.
                threatValue -= threatNeeded;
                nextRank = Manager.instance.GetNextRank(dungeonRank);
                threatNeeded = Manager.instance.threatLevels[nextRank];
            }
            else
            {
                // No boss defeated yet: a boss is queued at a random opened entrance and the bar
                // is held full.
                Manager.instance.partyManager.spawnBoss = true;
                Manager.instance.partyManager.bossEntrance = Manager.instance.pathsManager.dungeonEntrancesOpened[Random.Range(0, Manager.instance.pathsManager.dungeonEntrancesOpened.Count)];
                threatFill.fillAmount = 1;
                // The warning is created only when none is stored, so repeated calls don't stack
                // messages.
                if(Manager.instance.partyManager.bossApproachingMessage == null)
                {
                    Manager.instance.partyManager.bossApproachingMessage = Manager.instance.console.NewInformation("A Boss is approaching!", true);
                }
                // Returning here skips both the bar animation and PrepareNextParty.
                return;
            }
        }
        // Pulses the bar: scale up, pause, fill to threatValue/threatNeeded, pause, scale back.
        // The loading flag is read when the callback runs, not when the sequence is built.
        mySequence = DOTween.Sequence();
        mySequence.Append(threatFill.transform.DOScale(1.1f, 0.1f)).AppendInterval(0.5f).AppendCallback(() =>
        {
            if (Manager.instance.saveManager.isLoading)
            {
                threatFill.fillAmount = (float)threatValue / threatNeeded;
            }
            else
            {
                threatFill.DOFillAmount((float)threatValue / threatNeeded, 0.3f).SetEase(Ease.OutQuad);
            }
        }).AppendInterval(0.5f).Append(threatFill.transform.DOScale(Vector3.one, 0.1f));

        // Party preparation is skipped while loading.
        if (!Manager.instance.saveManager.isLoading)
        {
            Manager.instance.partyManager.PrepareNextParty(0);
        }
    }

    void DungeonRankUp()
    {
        // Unlocks only what the newly reached rank brings; ranks not listed unlock nothing before
        // the panel opens.
        switch (dungeonRank)
        {
            case Manager.Ranks.E:
                Manager.instance.monstersManager.UnlockMonster("spiderling");
                break;
            case Manager.Ranks.D:
                Manager.instance.monstersManager.UnlockMonster("smalllizard");
                Manager.instance.buildingsManager.UnlockBuilding("blacksmith");
                break;
            case Manager.Ranks.C:
                Manager.instance.monstersManager.UnlockMonster("undead");
                Manager.instance.buildingsManager.UnlockBuilding("transmutator");
                break;
            case Manager.Ranks.B:
                Manager.instance.monstersManager.UnlockMonster("vampire");
                break;
        }
        Manager.instance.editor.buttons.gameObject.SetActive(false);
        Manager.instance.HideResources();
        Manager.instance.dungeonRankUp.gameObject.SetActive(true);
    }

    public void LoadDungeonRankUp()
    {
        // Nested checks replay every unlock for all ranks up to the current one, without opening
        // the rank-up panel; at rank C, spiderling, smalllizard, blacksmith, undead and
        // transmutator are all unlocked.
        if (dungeonRank >= Manager.Ranks.E)
        {
            Manager.instance.monstersManager.UnlockMonster("spiderling");
            if (dungeonRank >= Manager.Ranks.D)
            {
                Manager.instance.monstersManager.UnlockMonster("smalllizard");
                Manager.instance.buildingsManager.UnlockBuilding("blacksmith");
                if (dungeonRank >= Manager.Ranks.C)
                {
                    Manager.instance.monstersManager.UnlockMonster("undead");
                    Manager.instance.buildingsManager.UnlockBuilding("transmutator");
                    if (dungeonRank >= Manager.Ranks.B)
                    {
                        Manager.instance.monstersManager.UnlockMonster("vampire");
                    }
                }
            }
        }
    }
}
