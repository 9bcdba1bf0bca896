/*
 * Runs the final battle across three areas: outside, city and castle yard. Start fades in from
 * black, takes the saved monsters, gives the walls' archers and both areas' adventurers one shared
 * Party, and places the monsters against the outside wall. When a wall dies, GoToCity or
 * GoToCastleYard turns on the next area and moves the camera. It also replaces the party manager's
 * alive list with that area's adventurers, retargets the living monsters and rebuilds the nav
 * mesh. GoToEnding fades to black and then calls Manager's matching ending.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.SceneManagement;
using UnityEngine.AI;

public class LastBattleManager : MonoBehaviour
{
    public static LastBattleManager instance;
    public CameraScriptLastBattle mainCamera;
    public SoundManager soundManager;
    public NavMeshSurface surface;
    public Image bg;
    public Party party;
    public List<Monster> monstersList;
    public DungeonMaster dungeonMaster;
    public Wall outsideWall;
    public Wall cityWall;
    public Sprite wallDestroyedSprite;
    public HealthBar wallHealthBar;
    public GameObject outsideHolder;
    public GameObject cityHolder;
    public GameObject cityAdventurersHolder;
    public List<Adventurer> cityAdventurers;
    public GameObject castleYardHolder;
    public GameObject castleYardAdventurersHolder;
    public List<Adventurer> castleYardAdventurers;
    public int index;

    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else
        {
            Destroy(gameObject);
        }
        // The screen starts black so that the fade in Start can reveal the scene.
        bg.color = Color.black;
    }

    private void Start()
    {
        // Sets DOTween's initial room to 200 tweeners and 125 sequences.
        DOTween.SetTweensCapacity(200, 125);
        bg.DOFade(0, 2f).SetDelay(1f).OnComplete(() =>
        {
            soundManager.PlayBattleMusic(1f);
        });
        // PlaceMonsters adds the dungeon master to this copy, which leaves the saved list
        // unchanged.
        monstersList = new List<Monster>(EndingSaveMonsters.instance.monstersList);
        // This must run before PlaceMonsters, which writes to party.monstersInCombat.
        SetPartyToAdventurers();
        PlaceMonsters();
    }

    private void SetPartyToAdventurers()
    {
        party = Manager.instance.partyManager.gameObject.AddComponent<Party>();
        // Wall.SetParty reads instance.party, so the party must be assigned first.
        outsideWall.SetParty();
        cityWall.SetParty();
        for (int i=0; i< cityAdventurers.Count; i++)
        {
            cityAdventurers[i].party = party;
        }
        for (int i = 0; i < castleYardAdventurers.Count; i++)
        {
            castleYardAdventurers[i].party = party;
        }
    }

    private void PlaceMonsters()
    {
        for (int i=0; i< monstersList.Count; i++)
        {
            var m = monstersList[i];
            // X steps back from −15 to −24 and repeats every 10 monsters, so index 12 goes to x =
            // −17; Z is random between −5 and 5.
            m.transform.position = new Vector3(-15 - (i % 10), 0, Random.Range(-5f, 5f));
            m.gameObject.SetActive(true);
            m.currentTarget = outsideWall;
            party.monstersInCombat.Add(m);
        }
        // The dungeon master joins both lists but keeps the position and target it had in the
        // scene.
        party.monstersInCombat.Add(dungeonMaster);
        monstersList.Add(dungeonMaster);
    }

    public void GoToCity()
    {
        // index marks the current area: 1 for the city, 2 for the castle yard.
        index = 1;
        wallHealthBar.target = cityWall;
        cityHolder.SetActive(true);
        mainCamera.CityCamera();
        cityAdventurersHolder.SetActive(true);
        // GetClosestAdventurer reads this list, so it has to be replaced before the call.
        Manager.instance.partyManager.allAdventurersAlive = new List<Adventurer>(cityAdventurers);
        // One adventurer, the closest to this manager's position, becomes the target of every
        // living monster. If no adventurer is visible, each monster gets a random pick from the
        // area list.
        var target = GetClosestAdventurer();
        for (int i = 0; i < monstersList.Count; i++)
        {
            var m = monstersList[i];
            if (m.state != Entity.States.Dead)
            {
                if (target != null)
                {
                    m.currentTarget = target;
                }
                else
                {
                    m.currentTarget = cityAdventurers[Random.Range(0, cityAdventurers.Count)];
                }
            }
        }
        // The nav mesh is rebuilt after the new area is active so that its geometry is included.
        surface.BuildNavMesh();
    }

    public void AttackCityWall()
    {
        // Monsters already dead keep their old target.
        for (int i = 0; i < monstersList.Count; i++)
        {
            var m = monstersList[i];
            if (m.state != Entity.States.Dead)
            {
                m.currentTarget = cityWall;
            }
        }
    }

    public void GoToCastleYard()
    {
        index = 2;
        castleYardHolder.SetActive(true);
        mainCamera.CastleYardCamera();
        castleYardAdventurersHolder.SetActive(true);
        Manager.instance.partyManager.allAdventurersAlive = new List<Adventurer>(castleYardAdventurers);
        var target = GetClosestAdventurer();
        for (int i = 0; i < monstersList.Count; i++)
        {
            var m = monstersList[i];
            if (m.state != Entity.States.Dead)
            {
                if (target != null)
                {
                    m.currentTarget = target;
                }
                else
                {
                    m.currentTarget = castleYardAdventurers[Random.Range(0, castleYardAdventurers.Count)];
                }
            }
        }
        surface.BuildNavMesh();
    }

    private Adventurer GetClosestAdventurer()
    {
        // Starting at infinity lets the first visible adventurer become the closest; the method
        // returns null when none is visible or the list is empty.
        float minDistance = Mathf.Infinity;
        Adventurer closest = null;
        for (int i = 0; i < Manager.instance.partyManager.allAdventurersAlive.Count; i++)
        {
            var adventurer = Manager.instance.partyManager.allAdventurersAlive[i];
            if (!adventurer.invisible)
            {
                var distance = Vector3.Distance(transform.position, adventurer.transform.position);
                if (distance < minDistance)
                {
                    minDistance = distance;
                    closest = adventurer;
                }
            }
        }
        return closest;
    }

    public void GoToEnding(string type)
    {
        soundManager.musicSource.DOFade(0, 0.5f);
        bg.DOFade(1f, 1f).OnComplete(() =>
        {
            // For "neutral" or an unknown type, nothing runs after the fade, so the screen stays
            // black.
            switch (type)
            {
                case "good":
                    Manager.instance.GoToGoodEnding();
                    break;
                case "neutral":
                    break;
                case "bad":
                    Manager.instance.GoToBadEnding();
                    break;
                default:
                    break;
            }
        });
    }
}
