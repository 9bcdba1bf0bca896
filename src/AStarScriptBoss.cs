/*
 * Drives a boss party's opening. Start walks the agent to x 16 at the entrance tile's z, and three
 * seconds later asks the boss, if it is an IBoss, to show its dialog. The boss's Powerup calls
 * EnterDungeon, which brings back the game UI and ends the cutscene, and then the inherited tile
 * exploration starts from the entrance.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.AI;

public class AStarScriptBoss: AStarScript {
    public Boss boss;
    public IBoss bossInterface;

    void Start() {
        agent = GetComponent<NavMeshAgent>();
        MoveToStart();
    }

    void MoveToStart() {
        agent.SetDestination(new Vector3(16f, transform.position.y, partyLeader.party.entrance.entranceTile.transform.position.z));

        DOVirtual.DelayedCall(3f, () => {
            bossInterface = boss as IBoss;
            if (bossInterface != null) {
                bossInterface.ShowDialog();
            }
        });
    }

    public void EnterDungeon() {
        Manager.instance.skillsManager.ShowSkills();
        Manager.instance.ShowResources(true);
        Manager.instance.tutorialManager.ShowTutorial();
        Manager.instance.partyManager.EndCutscene();

        partyLeader.party.destination = partyLeader.party.entrance.entranceTile;
        SetDestination(partyLeader.party.destination);
    }
}
