/*
 * Fills the warning panel for one entrance. If the boss is due there, it shows BOSS. Otherwise it
 * sums the members of every party heading here and counts them per magic type, with one icon and
 * count per type present. The panel and the crow nest warning appear when anything comes, and the
 * height follows the rows of icons shown.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CrowNestInfo : MonoBehaviour
{
    public Entrance entrance;
    public CrowNest crowNest;
    public RectTransform rectTransform;
    public RectTransform bg;
    public Text adventurersCount;
    public List<GameObject> adventurersMagic;
    public List<Text> adventurersMagicText;

    public void UpdateInfo()
    {
        for (int i = 0; i < adventurersMagicText.Count; i++)
        {
            // adventurersMagic and adventurersMagicText are parallel lists indexed by magic type
            // minus one.
            adventurersMagic[i].SetActive(false);
        }

        // The boss case uses the compact height and returns before any party is counted, so every
        // icon stays hidden.
        if (Manager.instance.partyManager.spawnBoss && Manager.instance.partyManager.bossEntrance == entrance)
        {
            adventurersCount.text = "BOSS";
            gameObject.SetActive(true);

            if (crowNest != null)
            {
                crowNest.Warning();
            }

            rectTransform.sizeDelta = new Vector2(rectTransform.sizeDelta.x, 64.73f);
            bg.sizeDelta = new Vector2(bg.sizeDelta.x, 19f);
            return;
        }
        else
        {
            adventurersCount.text = "0 adventurers";
        }

        for (int i = 0; i < adventurersMagicText.Count; i++)
        {
            adventurersMagicText[i].text = "0";
        }

        int adventurers = 0;

        // There are eight counters, one per magic type. A member's magic value 1 to 8 lands at
        // index value - 1, and 0 means no magic and is skipped.
        List<int> adventurersAllMagic = new List<int> { 0, 0, 0, 0, 0, 0, 0, 0 };
        bool active = false;

        for (int i = 0; i < Manager.instance.partyManager.parties.Count; i++)
        {
            Party party = Manager.instance.partyManager.parties[i];

            if (party.entrance == entrance)
            {
                active = true;
                adventurers += party.membersCount;

                // The label is rewritten for each matching party with the running total, so the
                // singular shows only when the whole sum is 1.
                if (adventurers == 1)
                {
                    adventurersCount.text = adventurers + " adventurer";
                }
                else
                {
                    adventurersCount.text = adventurers + " adventurers";
                }

                for (int j = 0; j < party.membersMagic.Count; j++)
                {
                    int magicType = party.membersMagic[j];

                    if (magicType > 0)
                    {
                        adventurersAllMagic[magicType - 1]++;
                        adventurersMagicText[magicType - 1].text = adventurersAllMagic[magicType - 1].ToString();
                        adventurersMagic[magicType - 1].SetActive(true);
                    }
                }
            }
        }

        if (active == true)
        {
            gameObject.SetActive(true);
            if (crowNest != null)
            {
                crowNest.Warning();
            }
        }

        int enabledMagics = 0;

        for (int i = 0; i < adventurersMagicText.Count; i++)
        {
            // An icon counts as shown when its text's grandparent is active in the hierarchy.
            if (adventurersMagicText[i].transform.parent.parent.gameObject.activeInHierarchy)
            {
                enabledMagics++;
            }
        }

        // Height grows one step per started row of three icons. 1 to 3 icons give 112.36 and 27, 4
        // to 6 give 137.36 and 31, and none gives 64.73 and 19.
        rectTransform.sizeDelta = new Vector2(rectTransform.sizeDelta.x, enabledMagics == 0 ? 64.73f : 112.36f + 25 * ((enabledMagics - 1) / 3));
        bg.sizeDelta = new Vector2(bg.sizeDelta.x, enabledMagics == 0 ? 19 : 27 + 4 * ((enabledMagics - 1) / 3));
    }

    public void HideInfo()
    {
        gameObject.SetActive(false);
    }
}
