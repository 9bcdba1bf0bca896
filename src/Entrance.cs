/*
 * Opens an extra dungeon entrance and checks whether tiles can be reached from it. OpenEntrance
 * registers the entrance once with the shared paths manager and reduces the party manager's day
 * counters. In normal play it runs a camera cutscene; while a save is loading it applies the same
 * result at once. Either way it swaps the door and floor sprites by dungeon rank, enables the
 * navmesh objects, clears monsters off the entrance tile and places its path. ValidadeEntrance
 * reports Invalid until the agent is enabled, EntranceError while monsters stand on the entrance
 * tile, and otherwise whether a complete navmesh path reaches the given tile.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

public class Entrance : MonoBehaviour
{
    public Tile entranceTile;
    public NavMeshAgent agent;
    public Transform startSpawn;
    public SpriteRenderer dungeonDoor;
    public SpriteRenderer dungeonDoorFloor;
    public GameObject entrancePath;
    public List<GameObject> navs;

    Sequence mySequence;

    public bool OpenEntrance()
    {
        // A repeat call returns false, so the counters are not reduced twice and the entrance is
        // not listed twice.
        if (Manager.instance.pathsManager.dungeonEntrancesOpened.Contains(this) == true)
        {
            return false;
        }

        // Each newly opened entrance lowers the party counter by 4 and the member counter by 1.
        Manager.instance.partyManager.daysToAddNewParty -= 4;
        Manager.instance.partyManager.daysToAddNewMember -= 1;
        Manager.instance.pathsManager.dungeonEntrancesOpened.Add(this);

        if(Manager.instance.saveManager.isLoading == false)
        {
            Cutscene();
        }
        else
        {
            dungeonDoor.sprite = Manager.instance.mapManager.openedEntranceSprites[(int)Manager.instance.stats.dungeonRank];
            dungeonDoorFloor.sprite = Manager.instance.mapManager.floorSprites[(int)Manager.instance.stats.dungeonRank];
            // The glow is set straight to 1, the value that the cutscene's glow tween ends on.
            dungeonDoor.material.SetFloat("_Glow", 1);
            dungeonDoorFloor.material.SetFloat("_Glow", 1);
            dungeonDoorFloor.gameObject.SetActive(true);
            entrancePath.SetActive(true);
            for (int index = 0; index < navs.Count; index++)
            {
                navs[index].SetActive(true);
            }
            // The agent is enabled 0.5 seconds later, and until then ValidadeEntrance returns
            // Invalid for this entrance.
            DOVirtual.DelayedCall(0.5f, () => { agent.enabled = true; });
            for (int index = 0; index < entranceTile.monsters.Count; index++)
            {
                // The destroyed monsters stay in the list; ValidadeEntrance later prunes them,
                // because destroyed Unity objects compare equal to null.
                Destroy(entranceTile.monsters[index].gameObject);
            }
            entranceTile.entranceTile = true;
            if (entranceTile.path != null)
            {
                entranceTile.CheckProperPath();
                Manager.instance.pathsManager.PlacePath(entranceTile);
            }
        }

        return true;
    }

    /// <summary>
    /// One DOTween sequence pans and zooms to the door, then shakes the camera with a sound, then
    /// opens the entrance. It then returns the camera to (0,110,0) at maxZoom and finishes the
    /// bookkeeping. Camera input is blocked and inCutscene stays true until the final callback.
    /// </summary>
    void Cutscene()
    {
        Manager.instance.mainCamera.blockCamera = true;
        Manager.instance.SetTimeScale(1);
        Manager.instance.inCutscene = true;

        mySequence = DOTween.Sequence();

        // Only x and z move to the door; the camera keeps its current height.
        mySequence.Append(Manager.instance.mainCamera.thisCamera.transform.DOMove(new Vector3(dungeonDoor.transform.position.x, Manager.instance.mainCamera.thisCamera.transform.position.y, dungeonDoor.transform.position.z), 1).SetEase(Ease.InOutQuad))
        .Join(Manager.instance.mainCamera.thisCamera.DOOrthoSize(5f, 1f).SetEase(Ease.InOutQuad))
        .AppendInterval(0.5f).AppendCallback(()=> 
        {
            Manager.instance.soundManager.PlayFxSound(47);
        })
        .Join(Manager.instance.mainCamera.thisCamera.DOShakePosition(2f, 0.2f, 30, 90f, false))
        .AppendCallback(() =>
        {
            dungeonDoor.sprite = Manager.instance.mapManager.openedEntranceSprites[(int)Manager.instance.stats.dungeonRank];
            dungeonDoorFloor.sprite = Manager.instance.mapManager.floorSprites[(int)Manager.instance.stats.dungeonRank];
            dungeonDoor.material.SetFloat("_Glow", 10);
            DOVirtual.Float(10f, 1f, 0.8f, value => dungeonDoor.material.SetFloat("_Glow", value)).SetEase(Ease.OutExpo);
            dungeonDoorFloor.material.SetFloat("_Glow", 10);
            DOVirtual.Float(10f, 1f, 0.8f, value => dungeonDoorFloor.material.SetFloat("_Glow", value)).SetEase(Ease.OutExpo);
            dungeonDoorFloor.gameObject.SetActive(true);
            entrancePath.SetActive(true);
            entranceTile.entranceTile = true;
            if (entranceTile.path != null)
            {
                entranceTile.CheckProperPath();
                Manager.instance.pathsManager.PlacePath(entranceTile);
            }
            foreach(GameObject navmesh in navs)
            {
                navmesh.SetActive(true);
            }

            // The loop runs backwards because RemoveAt shrinks the list on each pass.
            for (int index = entranceTile.monsters.Count-1; index > -1; index--)
            {
                Monster monster = entranceTile.monsters[index];
                monster.state = Entity.States.Dead;
                if(monster.agent != null)
                {
                    monster.agent.enabled = false;
                }

                if(monster.animator!=null)
                {
                    monster.animator.SetTrigger("Death");
                }

                // The monster leaves every list at once, but its GameObject is destroyed one
                // second later, giving the Death trigger time to play.
                Manager.instance.monstersManager.monstersList.Remove(monster);
                Manager.instance.monstersManager.newMonstersList.Remove(monster);
                entranceTile.monsters.RemoveAt(index);
                DOVirtual.DelayedCall(1.0f, () =>
                {
                    Destroy(monster.gameObject);
                });
            }

            Manager.instance.soundManager.PlayFxSound(34);
            Manager.instance.console.NewInformation("Adventurers dug another entrance to you Dungeon");
            // The navmesh is rebuilt only after the nav objects are enabled and the monsters are
            // removed.
            Manager.instance.surface.BuildNavMesh();
        })
        .AppendInterval(0.5f)
        .Append(Manager.instance.mainCamera.thisCamera.transform.DOMove(new Vector3(0,110, 0), 1).SetEase(Ease.InOutQuad)).
        Join(Manager.instance.mainCamera.thisCamera.DOOrthoSize(Manager.instance.mainCamera.maxZoom, 1f).SetEase(Ease.InOutQuad))
        .AppendInterval(0.5f)
        .AppendCallback(() =>
        {
            // The controller's stored zoom is synced to the size the tween ended on.
            Manager.instance.mainCamera.currentOrthoSize = Manager.instance.mainCamera.thisCamera.orthographicSize;
            Manager.instance.mainCamera.blockCamera = false;
            Manager.instance.inCutscene = false;
            // The agent is enabled only here, so paths through this entrance validate as Invalid
            // for the whole cutscene.
            agent.enabled = true;
            Manager.instance.pathsManager.ValidatePath(false);
            Manager.instance.stats.CalculateThreatValue();
            // The game is saved last, after paths and threat value have been recalculated.
            Manager.instance.saveManager.SaveGame();
        });
    }

    public PathsManager.PathValidation ValidadeEntrance(Tile tile)
    {
        if (agent.enabled == false)
        {
            return PathsManager.PathValidation.Invalid;
        }

        // Entries are removed backwards to drop monsters destroyed elsewhere, such as by
        // OpenEntrance during loading.
        for (int index = entranceTile.monsters.Count - 1; index > -1; index--)
        {
            if (entranceTile.monsters[index] == null)
            {
                entranceTile.monsters.RemoveAt(index);
            }
        }
        if (entranceTile.monsters.Count > 0)
        {
            return PathsManager.PathValidation.EntranceError;
        }
        NavMeshPath path = new NavMeshPath();
        // The path runs from the agent's current position to the tile.
        agent.CalculatePath(tile.transform.position, path);
        if(path.status == NavMeshPathStatus.PathComplete)
        {
            return PathsManager.PathValidation.Valid;
        }
        return PathsManager.PathValidation.Invalid;
    }
}
