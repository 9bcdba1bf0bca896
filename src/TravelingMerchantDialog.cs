/*
 * Steps through a fixed list of merchant lines, one per call. When the lines run out, it closes
 * itself and opens the merchant's shop panel.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TravelingMerchantDialog : MonoBehaviour
{
    public Text talkerText;

    List<string> textsList = new List<string>()
    {
        "Hello there! Welcome to my store Hero... *cough* I mean, Dungeon Master! I see that you are doing well.",
        "I bring some Resources that may interest you. Of course nothing is for free, but I assure you that I have the best prices in these lands!",
        "As your Dungeon grows, I'll bring more quantities of each Resource to possibly satisfy your needs.",
        "I'll always stay here for 3 days and then I'll depart and come back again in 10 days.",
        "Well, enough of chit-chat. Here, take a look at my wares."
    };
    /// <summary>
    /// Starts at 0 and is never reset, so after the last line every further call goes straight to
    /// the shop.
    /// </summary>
    int textIndex;

    public void ShowTravelingMerchantTalk()
    {
        if(textIndex > textsList.Count - 1)
        {
            gameObject.SetActive(false);
            Manager.instance.travelingMerchant.ShowMerchantInfo();
        }
        else
        {
            talkerText.text = textsList[textIndex];
            textIndex++;
        }
    }
}
