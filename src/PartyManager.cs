/*
 * Builds, spawns and tears down the adventurer parties for each day. PrepareNextParty adds Party
 * components and rolls their size, prefab range, entrance, magic and thief flag from the day and
 * dungeon rank, and LoadParty rebuilds one from saved data. Once the path validates, CreateParty
 * starts the day and instantiates every prepared party. CreateBoss instead spawns one boss party
 * and starts a camera cutscene, which EndCutscene reverses. PartyDefeated removes a party, and
 * when none is left alive it kills the undead and, after one second, clears the per-day lists and
 * ends the day.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PartyManager : MonoBehaviour
{
    public List<Party> parties;
    public List<Adventurer> adventurersPrefabs;
    public List<Boss> bossesPrefabs;
    public AdventurerInfo adventurerInfo;
    public List<Adventurer> allAdventurersAlive;
    public List<GameObject> allAdventurersDead;
    public List<Sprite> adventurersIcons;
    public List<Monster> adventurersUndead;
    public Thief thiefPrefab;
    public int daysToAddNewParty = 20, daysToAddNewMember = 5;
    /// <summary>
    /// These are day thresholds: before dayToAddMage only three prefabs are used, before
    /// dayToAddHealer four, and thieves need a day past dayToAddThief.
    /// </summary>
    private int dayToAddMage = 10, dayToAddHealer = 20, dayToAddThief = 5;
    public List<Party> partiesInCombat;

    public List<Tile> directionsToGo = new List<Tile>();
    public List<Tile> pathWalked = new List<Tile>();

    public ConsoleInformation bossApproachingMessage;
    public BossDialog bossDialog;

    public bool spawnBoss, bossDefeated;
    public Entrance bossEntrance;

    public Image newHeroWhiteFlash;

    /// <summary>
    /// Index 0 is the top-level call, and it recursively adds one extra party per full
    /// daysToAddNewParty days, so day 45 with 20 adds two extras.
    /// </summary>
    public void PrepareNextParty(int partyIndex = 0)
    {
        var party = gameObject.AddComponent<Party>();
        parties.Add(party);

        if (partyIndex == 0)
        {
            var extraPartiesCount = Manager.instance.currentDay / daysToAddNewParty;

            for (int i = 0; i < extraPartiesCount; i++)
            {
                PrepareNextParty(i + 1);
            }
        }

        // This is the day modulo daysToAddNewParty: day 45 gives 45 - 2*20 = 5.
        party.memberLimit = Manager.instance.currentDay - Manager.instance.currentDay / daysToAddNewParty * daysToAddNewParty;
        // The integer Random.Range excludes its upper bound, so memberLimit 5 with
        // daysToAddNewMember 5 gives Range(3,5), which is 3 or 4 members, while memberLimit 0
        // always gives 3.
        party.membersCount = Random.Range(3, 4 + party.memberLimit / daysToAddNewMember);
        party.membersRange = Manager.instance.currentDay < dayToAddMage ? 3 : Manager.instance.currentDay < dayToAddHealer ? 4 : adventurersPrefabs.Count;

        party.entrance = Manager.instance.pathsManager.dungeonEntrancesOpened[Random.Range(0, Manager.instance.pathsManager.dungeonEntrancesOpened.Count)];

        // Values 0 to 4 give a one-in-five chance that every magic member shares a single element.
        var oneMagicElement = Random.Range(0, 5) == 0;
        var magicForAll = 0;

        if (oneMagicElement)
        {
            // Starting at 1 skips the enum's first value, which the code below stores for members
            // without magic.
            magicForAll = Random.Range(1, System.Enum.GetValues(typeof(Manager.MagicElements)).Length);
        }

        for (int i = 0; i < party.membersCount; i++)
        {
            var index = Random.Range(0, party.membersRange);
            party.membersIndexes.Add(index);

            if (Manager.instance.stats.dungeonRank >= Manager.instance.unlocksMagic)
            {
                // With d as the rank minus unlocksMagic, a roll of 0 to 4 passes when it is at
                // most d, so d = 0 gives a 1/5 chance and d of 4 or more always passes.
                if (Random.Range(0, 5) <= (int)Manager.instance.stats.dungeonRank - (int)Manager.instance.unlocksMagic)
                {
                    var magicIndex = 0;

                    if (oneMagicElement)
                    {
                        magicIndex = magicForAll;
                    }
                    else
                    {
                        magicIndex = Random.Range(1, System.Enum.GetValues(typeof(Manager.MagicElements)).Length);
                    }

                    party.membersMagic.Add(magicIndex);
                }
                else
                {
                    party.membersMagic.Add(0);
                }
            }
            else
            {
                party.membersMagic.Add(0);
            }
        }

        // The thief flag has a one-in-ten chance, and CreateParty rechecks the same chest and day
        // conditions before spawning it.
        if (Manager.instance.currentDay > dayToAddThief && Manager.instance.treasureChestManager.treasureChest != null && Manager.instance.treasureChestManager.treasureChest.gameObject.activeInHierarchy && Random.Range(0, 10) == 5)
        {
            party.spawnThief = true;
        }
    }

    public void LoadParty(PartyData data)
    {
        var party = gameObject.AddComponent<Party>();
        parties.Add(party);

        party.memberLimit = data.memberLimit;
        party.membersCount = data.membersCount;
        party.membersRange = data.membersRange;

        // The saved entrance indexes dungeonEntrances, not the opened-only list that
        // PrepareNextParty draws from.
        party.entrance = Manager.instance.pathsManager.dungeonEntrances[data.entrance];
        // Copying the lists keeps the party from sharing them with the saved data.
        party.membersIndexes = new List<int>(data.membersIndexes);
        party.membersMagic = new List<int>(data.membersMagic);
        party.spawnThief = data.spawnThief;
    }

    public void CreateBoss() 
    {
        // If the path is invalid, spawnBoss stays true, so the next CreateParty call tries the
        // boss again.
        Manager.instance.pathsManager.ValidatePath(true);
        if (Manager.instance.pathsManager.isValid != PathsManager.PathValidation.Valid) return;
        spawnBoss = false;

        if (bossApproachingMessage != null)
            Destroy(bossApproachingMessage.gameObject);

        var party = gameObject.AddComponent<Party>();
        parties.Add(party);

        if (bossEntrance != null)
        {
            party.entrance = bossEntrance;
        }
        else
        {
            party.entrance = Manager.instance.pathsManager.dungeonEntrancesOpened[Random.Range(0, Manager.instance.pathsManager.dungeonEntrancesOpened.Count)];
        }

        // The boss prefab is picked by dungeon rank as an index, and it spawns at the entrance
        // with a z jitter of ±0.2.
        var entityInstance = Instantiate(bossesPrefabs[(int)Manager.instance.stats.dungeonRank], new Vector3(party.entrance.startSpawn.position.x, 0f, party.entrance.startSpawn.position.z + Random.Range(-0.2f, 0.2f)), Quaternion.Euler(new Vector3(90f, 0f, 0f)), transform);

        entityInstance.party = party;

        // Passing true for both flags makes the boss the leader without an AStarScript.
        party.AddAdventurer(entityInstance, true, true);

        allAdventurersAlive.Add(entityInstance);

        Manager.instance.StartDay();
        Manager.instance.HideAll();

        StartCutscene(party.entrance);
    }

    private void StartCutscene(Entrance entrance) 
    {
        Manager.instance.mainCamera.blockCamera = true;
        Manager.instance.SetTimeScale(1);

        Manager.instance.inCutscene = true;
        // The camera moves to x 15.5 in line with the door and zooms to size 2 over one second,
        // then the boss music starts.
        DOTween.Sequence()
        .Append(Manager.instance.mainCamera.thisCamera.transform.DOMove(new Vector3(15.5f, Manager.instance.mainCamera.thisCamera.transform.position.y, entrance.dungeonDoor.transform.position.z), 1f).SetEase(Ease.InOutQuad))
        .Join(Manager.instance.mainCamera.thisCamera.DOOrthoSize(2, 1f).SetEase(Ease.InOutQuad))
        .AppendCallback(() => 
        {
            Manager.instance.soundManager.PlayBossMusic(true);
        });
    }

    public void EndCutscene()
    {
        Manager.instance.soundManager.PlayBossMusic(false);

        // The camera returns to (0,110,0) at maxZoom, and after a further half second
        // currentOrthoSize is synced to the real size before control is unblocked.
        DOTween.Sequence()
        .Append(Manager.instance.mainCamera.thisCamera.transform.DOMove(new Vector3(0f, 110f, 0f), 1f).SetEase(Ease.InOutQuad))
        .Join(Manager.instance.mainCamera.thisCamera.DOOrthoSize(Manager.instance.mainCamera.maxZoom, 1f).SetEase(Ease.InOutQuad))
        .AppendInterval(.5f)
        .AppendCallback(() => 
        {
            Manager.instance.mainCamera.currentOrthoSize = Manager.instance.mainCamera.thisCamera.orthographicSize;
            Manager.instance.mainCamera.blockCamera = false;
            Manager.instance.inCutscene = false;
        });
    }

    public void CreateParty()
    {
        if (spawnBoss)
        {
            CreateBoss();
            return;
        }

        Manager.instance.pathsManager.ValidatePath(true);
        if (Manager.instance.pathsManager.isValid != PathsManager.PathValidation.Valid) return;

        Manager.instance.StartDay();

        // Parties already prepared or loaded are spawned as they are, and new ones are prepared
        // only when the list is empty.
        if (parties.Count == 0)
        {
            PrepareNextParty();
        }

        for (int i = 0; i < parties.Count; i++)
        {
            var party = parties[i];

            for (int j = 0; j < party.membersCount; j++)
            {
                // Index j reads both lists, so each needs at least membersCount entries.
                var adventurerIndex = party.membersIndexes[j];

                var entityInstance = Instantiate(adventurersPrefabs[adventurerIndex], new Vector3(party.entrance.startSpawn.position.x, 0f, party.entrance.startSpawn.position.z + Random.Range(-0.2f, 0.2f)), Quaternion.Euler(new Vector3(90f, 0f, 0f)), transform);

                entityInstance.party = party;
                entityInstance.id = adventurerIndex;
                entityInstance.MagicElement = (Manager.MagicElements)party.membersMagic[j];

                // The first member becomes the leader.
                party.AddAdventurer(entityInstance, j == 0);

                allAdventurersAlive.Add(entityInstance);
            }

            if (Manager.instance.currentDay > dayToAddThief && Manager.instance.treasureChestManager.treasureChest != null && Manager.instance.treasureChestManager.treasureChest.gameObject.activeInHierarchy && party.spawnThief)
            {
                //Let the party walk a bit before spawning the thief
                DOVirtual.DelayedCall(Random.Range(10f, 20f), () => 
                {
                    // The delayed spawn is skipped if the party died during the 10 to 20 seconds.
                    if (party.state != Party.States.Dead)
                    {
                        var thief = Instantiate(thiefPrefab, new Vector3(party.entrance.startSpawn.position.x, 0f, party.entrance.startSpawn.position.z + Random.Range(-0.2f, 0.2f)), Quaternion.Euler(new Vector3(90f, 0f, 0f)), transform);

                        party.thief = thief;
                        thief.party = party;

                        allAdventurersAlive.Add(thief);
                    }
                });
            }
        }

        Manager.instance.tutorialManager.CompleteTaskObjetive(TutorialManager.Tasks.Monsters, 2);
    }

    public void PartyDefeated(Party party)
    {
        party.SetPartyState(Party.States.Dead);
        parties.Remove(party);
        // After this removal, an empty list leaves everyPartyDefeated true, so defeating the last
        // party ends the day.
        Destroy(party);

        bool everyPartyDead = true;
        for (int i = 0; i < parties.Count; i++)
        {
            if (parties[i].state != Party.States.Dead)
            {
                everyPartyDead = false;
                break;
            }
        }

        if (everyPartyDead)
        {
            KillUndeadAdventurers();

            // The cleanup destroys dead adventurer objects and undead monsters and empties every
            // per-day list, including the paths, before EndDay.
            DOVirtual.DelayedCall(1f, () =>
            {
                for (int i = 0; i < allAdventurersDead.Count; i++)
                {
                    Destroy(allAdventurersDead[i]);
                }

                allAdventurersDead.Clear();
                parties.Clear();
                allAdventurersAlive.Clear();

                for (int i = 0; i < adventurersUndead.Count; i++)
                {
                    Destroy(adventurersUndead[i].gameObject);
                }

                adventurersUndead.Clear();

                pathWalked.Clear();
                directionsToGo.Clear();

                Manager.instance.EndDay();
            });
        }
    }

    /// <summary>
    /// Puts each undead monster into the dead state without destroying it. It stops the agent and
    /// collider, plays Death, hides the magic icon and health bar, refreshes the info panel and
    /// drops the monster from every party's monstersInCombat. The delayed cleanup in PartyDefeated
    /// destroys them.
    /// </summary>
    private void KillUndeadAdventurers()
    {
        for (int i = 0; i < adventurersUndead.Count; i++)
        {
            var monster = adventurersUndead[i];

            monster.state = Entity.States.Dead;

            if (monster.agent != null)
                monster.agent.enabled = false;

            if (monster.animator != null)
                monster.animator.SetTrigger("Death");

            if (monster.mainCollider != null)
                monster.mainCollider.enabled = false;

            if (monster.magicElementSpriteRenderer != null)
                monster.magicElementSpriteRenderer.gameObject.SetActive(false);

            if (monster.spriteRenderer != null)
                monster.spriteRenderer.color = Color.white;

            if (monster.healthBar != null)
                Destroy(monster.healthBar.gameObject);

            Manager.instance.monstersManager.monsterInfo.UpdateHp(monster);

            for (int j = 0; j < parties.Count; j++)
            {
                parties[j].monstersInCombat.Remove(monster);
            }
        }
    }

    /// <summary>
    /// This destroys the Party components without changing their state or partiesInCombat.
    /// </summary>
    public void RemoveParties()
    {
        for (int i = 0; i < parties.Count; i++)
        {
            Destroy(parties[i]);
        }

        parties.Clear();
    }
}
