/*
 * Draws a drag-selection rectangle on the ground while the left mouse button is held, and collects
 * the Monster objects its trigger collider touches. SetInitPos fixes the start corner. Update
 * stretches the sprite and collider toward the cursor and clears the old selection once the box is
 * big enough. On release the object deactivates and resets its size. It then passes a single
 * target to that monster's own selection, or several targets to the multi-monster panel.
 */
using UnityEngine;

public class MultipleSelection : MonoBehaviour
{
    public SpriteRenderer spriteRenderer;
    public BoxCollider mainCollider;

    public System.Collections.Generic.List<Monster> targets;
    /// <summary>
    /// mouseInitPos is the raw world point under the cursor at drag start, and initPos is that
    /// point at height 0.15, which is the rectangle's fixed corner.
    /// </summary>
    private Vector3 mouseInitPos, initPos;

    private bool deselectedAll;

    public void SetInitPos(Vector3 mousePos)
    {
        mouseInitPos = Manager.instance.mainCamera.thisCamera.ScreenToWorldPoint(mousePos);
        initPos = transform.position = new Vector3(mouseInitPos.x, 0.15f, mouseInitPos.z);
    }

    void Update()
    {
        if (Input.GetMouseButton(0))
        {
            var currentMousePos = Manager.instance.mainCamera.thisCamera.ScreenToWorldPoint(Input.mousePosition);

            // Size is signed: a start of (2,_,3) and a cursor at (5,_,1) give (3,-2), with width
            // taken from x and height from z.
            spriteRenderer.size = new Vector3(currentMousePos.x - mouseInitPos.x, currentMousePos.z - mouseInitPos.z, 1f);

            // The centre is the start corner plus half the size, so the example above sits at
            // (3.5, 0.15, 2).
            transform.position = new Vector3(initPos.x + spriteRenderer.size.x * 0.5f, 0.15f, initPos.z + spriteRenderer.size.y * 0.5f);

            // Below magnitude 0.5 the drag counts as a click, so the collider stays off and no
            // trigger events fire.
            if (spriteRenderer.size.magnitude >= 0.5f)
            {
                mainCollider.size = spriteRenderer.size;
                mainCollider.enabled = true;
            }

            if (!deselectedAll && spriteRenderer.size.magnitude >= 0.5f)
            {
                deselectedAll = true;
                DeselectAll();
            }
        }
        else if (Input.GetMouseButtonUp(0))
        {
            gameObject.SetActive(false);

            spriteRenderer.size = mainCollider.size = Vector3.zero;
            mainCollider.size = Vector3.zero;
            mainCollider.enabled = false;

            // Only a drag that passed the threshold reports targets, so a plain click leaves the
            // selection as it was.
            if (deselectedAll)
            {
                deselectedAll = false;

                if (targets.Count == 1)
                {
                    targets[0].MonsterSelected();
                }
                else if (targets.Count > 1)
                {
                    Manager.instance.monstersManager.monsterInfo.gameObject.SetActive(false);
                    Manager.instance.monstersManager.multipleMonstersInfo.UpdateInfo();
                }
            }
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        var monster = other.GetComponent<Monster>();

        if (monster == null) return;

        // Removing before adding keeps each monster listed once.
        if (targets.Contains(monster))
            targets.Remove(monster);

        targets.Add(monster);

        monster.selection.SetActive(true);
    }

    private void OnTriggerExit(Collider other)
    {
        var monster = other.GetComponent<Monster>();

        if (monster == null) return;
        if (!targets.Contains(monster)) return;

        monster.selection.SetActive(false);

        targets.Remove(monster);
    }

    public void DeselectAll()
    {
        for (int i = 0; i < targets.Count; i++)
        {
            if (targets[i] != null)
            {
                targets[i].selection.SetActive(false);
            }
        }

        targets.Clear();

        Manager.instance.monstersManager.monsterInfo.HideInfo();
        Manager.instance.monstersManager.multipleMonstersInfo.HideInfo();
    }
}
