using UnityEngine;
using DG.Tweening;

/// <summary>
/// A projectile that flies by impulse and either ends after a delay or sticks into the collider it
/// hits.
/// </summary>
public class Projectile : MonoBehaviour
{
	public Rigidbody rgbd;
	public BoxCollider mainCollider;
	public Animator animator;
	public SpriteRenderer spriteRenderer;
	public float destroyDelay = 1f;

	public int speed;

	public Entity owner;
	public Entity target;

	public bool destroyAfterHit;
	bool hit;

	public Tween tween;

	public void Fire(Entity owner, Entity target, bool rotate = true, float offset = 0)
	{
		// Fired with no target, the projectile is destroyed at once and never registered.
		if (target == null)
		{
			Destroy(gameObject);
			return;
		}

		this.owner = owner;
		this.target = target;

		var diff = target.transform.position - transform.position;
		// Aims in the XZ plane. The angle comes from atan2 of the z and x differences, plus the
		// offset in degrees.
		var quat = Quaternion.AngleAxis((Mathf.Atan2(diff.z, diff.x) * Mathf.Rad2Deg) + offset, Vector3.forward);

		transform.rotation = Quaternion.Euler(new Vector3(90, quat.eulerAngles.y, rotate ? quat.eulerAngles.z : 0));

		var directionVector = Quaternion.AngleAxis(offset, Vector3.forward) * transform.right;
		directionVector.y = 0;

		// Fire
		rgbd.AddForce(directionVector.normalized * speed, ForceMode.Impulse);

		// Add it to list to poll the entities that are nearby later
		Manager.instance.projectiles.Add(gameObject);

		// Archer arrows have no two-second timeout, so they only end through a trigger hit.
		if (!(this is ArcherArrow))
			tween = DOVirtual.DelayedCall(2, () =>
			{
				Hit(null);

			});
	}

	public void OnTriggerEnter(Collider other)
	{
		// The flag makes sure only the first trigger contact counts, even when several colliders
		// overlap.
		if (!hit)
		{
			hit = true;
			Hit(other);
		}
	}

	void Hit(Collider collider)
	{
		// Cancel destruction if any
		tween.Kill();

		// Stop projectile
		if (rgbd != null)
			this.rgbd.velocity = Vector2.zero;

		// Play a hit or explosion animation
		if (animator != null)
			this.animator.Play("Hit");

		// Turn off main collider so no other entities is attacked
		Destroy(mainCollider);
		// Once the rigidbody is destroyed, a stuck projectile follows its new parent instead of
		// being simulated.
		Destroy(rgbd);

		// Schedule destruction of spell effect
		if (destroyAfterHit)
			tween = DOVirtual.DelayedCall(destroyDelay, Destroy);

		// If not destroyed directly
		else
		{
			// Latch arrow on target
			if (collider == null)
			{
				Destroy();
				return;
			}
			else
			{
				// Remove it as a child of its owner
				transform.parent = collider.transform;

				Monster monster = collider.GetComponent<Monster>();

				if (monster != null)
				{
					// Check if monster already reached its limit of arrows
					// If it did, destroy first arrow that he had
					if (monster.stuckProjectiles.Count >= 5)
					{
						GameObject arrow = monster.stuckProjectiles[0];
						monster.stuckProjectiles.RemoveAt(0);
						Manager.instance.projectiles.Remove(arrow);
						Destroy(arrow);
					}

					// Send him the latest arrow
					monster.stuckProjectiles.Add(gameObject);
				}
			}
		}

		// Play Impact sound
		if (this is ArcherArrow || this is ArcherArrowLastBattle)
			Manager.instance.soundManager.PlayFxSound(2);
		else if (this is HealerPotion)
			Manager.instance.soundManager.PlayFxSound(4);
		else
			Manager.instance.soundManager.PlayFxSound(3);
	}

	public void Destroy()
	{
		// Guards against a delayed call that runs after the object is already destroyed.
		if (this != null)
		{
			// Remove it from the most recent projectiles list
			Manager.instance.projectiles.Remove(gameObject);

			// Destroy object
			Destroy(gameObject);
		}
	}

	void OnDestroy()
	{
		// Kills any pending timeout or delayed destroy so it cannot fire on a destroyed object.
		tween.Kill();
	}
}
