/*
 * An archer that each frame picks a target and sphere-casts toward it. It starts an attack when
 * the first collider hit on the masked layers is tagged "Monster" and its randomized cooldown has
 * passed. The arrow is spawned half a second after the attack animation starts, through a tween
 * that OnDestroy kills. Start builds up its stats by adding a bonus for each rank up to the
 * current one.
 */
using UnityEngine;
using DG.Tweening;

public class ArcherLastBattle : Adventurer, IExperience
{
    public ArcherArrowLastBattle arrowPrefab;
    private Tween attackTween;
    public Transform target;
    private float randomCooldown;

    private void Start()
    {
        // The loop runs rank+1 times from i = 0, and the i = 0 pass adds nothing; at rank 2,
        // passes 1 and 2 add 3 × initialHp to BaseMaxHp.
        for (int i = 0; i < (int)rank + 1; i++)
            SetAttributes(i);
        // The integer Random.Range excludes its maximum, so the range is 15 to 19.
        distanceToAttack = Random.Range(15, 20);
        // Each archer gets its own cooldown within 0.5 s of attackCooldown, and a new one is drawn
        // after every shot.
        randomCooldown = Random.Range(attackCooldown - 0.5f, attackCooldown + 0.5f);
    }

    private void SetAttributes(int rank)
    {
        BaseMaxHp += Mathf.CeilToInt(initialHp * rank);
        BaseDamage += Mathf.CeilToInt(initialDamage * rank * 0.5f);
    }

    public void GainExperience(int amount) { }

    private void RankUp() { }

    private void Update()
    {
        CheckDistanceToTarget();
    }

    private void CheckDistanceToTarget()
    {
        ChooseTarget();        
        if (currentTarget == null) return;
        int layerMask = 1 << 8 | 1 << 9 | 1 << 10 | 1 << 17;
        // The cast stops at the first collider on layers 8, 9, 10 or 17 within distanceToAttack;
        // if that collider is not a monster, no shot is fired.
        if (Physics.SphereCast(transform.position, 0.12f, currentTarget.transform.position - transform.position, out RaycastHit hit, distanceToAttack, layerMask))
        {
            if (hit.collider.tag == "Monster")
            {
                Attack();
            }
        }
    }

    private void Attack()
    {
        if (Time.time - lastAttack >= randomCooldown)
        {
            randomCooldown = Random.Range(attackCooldown - 0.5f, attackCooldown + 0.5f);
            lastAttack = Time.time;
            if (animator)
            {
                animator.SetTrigger("Attack");
            }
            attackTween = DOVirtual.DelayedCall(0.5f, () =>
            {
                var side = spriteRenderer.flipX ? -1 : 1;
                // The spawn point is shifted 0.3 units on X against the facing side (+0.3 when
                // flipX is set, −0.3 otherwise) and 0.05 units forward on Z.
                var arrow = Instantiate(arrowPrefab, new Vector3(transform.position.x - side * 0.3f, transform.position.y, transform.position.z + 0.05f), transform.rotation);
                arrow.Fire(this, currentTarget);
            });
        }
    }

    private void OnDestroy()
    {
        attackTween.Kill();
    }
}
