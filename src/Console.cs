/*
 * Adds entries to an on-screen message log and keeps it short. Once more than eight entries exist,
 * the oldest entry not marked essential is destroyed. Entries marked essential are never removed
 * here, so if all of them are essential the list keeps growing.
 */
using System.Collections.Generic;
using UnityEngine;

public class Console : MonoBehaviour
{
    public RectTransform content;
    public ConsoleInformation informationPrefab;

    public List<ConsoleInformation> informations;

    public VerticalLayoutAnimated layout;

    public ConsoleInformation NewInformation(string text, bool essencial = false)
    {
        ConsoleInformation information = Instantiate(informationPrefab, content);
        information.UpdateText(text);
        information.essencial = essencial;
        informations.Add(information);

        // With 9 entries, the loop finds the first non-essential entry, which is the oldest one,
        // and removes only that entry before breaking.
        if (informations.Count > 8)
        {
            for (int i = 0; i < informations.Count; i++)
            {
                ConsoleInformation oldInformation = informations[i];

                if (!oldInformation.essencial)
                {
                    informations.RemoveAt(i);
                    Destroy(oldInformation.gameObject);
                    break;
                }
            }
        }

        // The layout is refreshed after any removal so the remaining entries close up.
        layout.UpdateLayout(true);

        return information;
    }
}
