/*
 * Adventurer that cycles in and out of invisibility and, when its path script reaches treasure,
 * teleports out with the player's gold. Start builds its hit points and invisibility time from its
 * rank and begins the invisibility loop. TeleportOutside ends that loop, takes the gold after five
 * seconds and warps the thief beside the dungeon exit. Update destroys it once it stops there, and
 * if the party then has no adventurers left the party counts as defeated.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;

public class Thief : Adventurer, IExperience, IKillable {
    public int currentGold;
    public int invisibilityTime = 3;
    public bool teleported;
    Tween invisibilityTween;
    Tween teleportTween;

    void Start() {
        base.Start();
        StartInvisibility();

        // Every rank step from 0 up to the current rank is applied in turn, so a higher-ranked
        // thief gets the sum of all the earlier gains.
        for (var i = 0; i < ((int) rank + 1); i++) {
            SetAttributes(i);
        }
    }

    /// <summary>
    /// Adds initialHp times the rank index, doubled from index 3 up, plus 1 s of invisibility per
    /// call. For example, with initialHp 10 and rank index 3, Start adds 0 + 10 + 20 + 60 = 90 hit
    /// points and 4 s of invisibility.
    /// </summary>
    void SetAttributes(int rank) {
        if (rank < 3) {
            BaseMaxHp += Mathf.CeilToInt(initialHp * rank);
        } else {
            BaseMaxHp += Mathf.CeilToInt(initialHp * rank * 2);
        }

        invisibilityTime += 1;
    }

    public void GainExperience(int amount) {
        experience += amount;

        // At rank S, experience still accumulates, but the info panel is not updated.
        if (rank == Manager.Ranks.S) {
            return;
        }

        GetExperienceNeeded();

        if (experience >= experienceNeeded) {
            RankUp();
        }

        Manager.instance.partyManager.adventurerInfo.UpdateInfo(this, false);
    }

    /// <summary>
    /// Moves up one rank per call and applies only that rank's gains.
    /// </summary>
    void RankUp() {
        rank = rank + 1;
        SetAttributes((int) rank);
        GetExperienceNeeded();
    }

    void StartInvisibility() {
        // Waits 5 to 10 s, then stays invisible for invisibilityTime s and starts over.
        // invisibilityTween always holds the step that is pending, so killing it ends the cycle.
        invisibilityTween = DOVirtual.DelayedCall(Random.Range(5f, 10f), () => {
            invisible = true;
            spriteRenderer.DOFade(0.1f, 0.3f);
            // Obstacle avoidance is off only while invisible, and StopInvisibility turns it back
            // on.
            agent.obstacleAvoidanceType = UnityEngine.AI.ObstacleAvoidanceType.NoObstacleAvoidance;

            invisibilityTween = DOVirtual.DelayedCall(invisibilityTime, () => {
                StopInvisibility();
                StartInvisibility();
            });
        });
    }

    void StopInvisibility() {
        invisible = false;
        spriteRenderer.DOFade(1f, 0.3f);
        agent.obstacleAvoidanceType = UnityEngine.AI.ObstacleAvoidanceType.GoodQualityObstacleAvoidance;
    }

    public void TeleportOutside() {
        invisibilityTween.Kill();
        StopInvisibility();
        Manager.instance.soundManager.PlayFxSound(Sound.THIEF_TELEPORT);

        teleportTween = DOVirtual.DelayedCall(5f, () => {
            // The whole current gold amount is kept in currentGold and spent from the player's
            // stats in the same step.
            currentGold = Manager.instance.stats.currentGold;
            Manager.instance.stats.SpendGold(Manager.instance.stats.currentGold);
            teleported = true;
            // Warps 3 units short of the exit on x, then walks the rest of the way.
            agent.Warp(new Vector3(Manager.instance.pathsManager.dungeonExit.position.x - 3f, Manager.instance.pathsManager.dungeonExit.position.y, Manager.instance.pathsManager.dungeonExit.position.z));
            agent.SetDestination(Manager.instance.pathsManager.dungeonExit.position);
        });
    }

	void Update() {
        base.Update();
        if (Immobilized) {
            return;
        }

        // The thief counts as arrived when no path is pending, it is within stopping distance, and
        // it has no path or has stopped moving.
        if (teleported && !agent.pathPending && agent.remainingDistance <= agent.stoppingDistance) {
            if (!agent.hasPath || agent.velocity.sqrMagnitude == 0f) {
                Destroy(gameObject);

                if (party.adventurers.Count == 0) {
                    Manager.instance.partyManager.PartyDefeated(party);
                }
            }
        }
    }

    /// <summary>
    /// Killing both tweens stops their delayed callbacks from running after the object is gone.
    /// </summary>
    void OnDestroy() {
        if (healthBar != null) {
            Destroy(healthBar.gameObject);
        }

        Manager.instance.partyManager.allAdventurersAlive.Remove(this);

        invisibilityTween.Kill();
        teleportTween.Kill();
    }

    public void Dead() {
        base.Dead();
        Manager.instance.UnlockAchievement("achievement_10");
    }
}
