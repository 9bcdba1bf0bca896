/*
 * Fills a popup with a raid party's target, remaining days and success rate, places it 170 units
 * above the party, and animates it in.
 */
using UnityEngine;
using UnityEngine.UI;

public class RaidPartyInfo : MonoBehaviour
{
	public Text to;
	public Text days;
	public Text success;
    public CanvasGroup canvasGroup;

	public void UpdateInfo(string to, int days, int success, RaidParty raid)
	{
		this.to.text = "To: " + to;

		// Only exactly 1 uses the singular, so 0 shows "0 days".
		if (days == 1)
			this.days.text = days + " day";
		else
			this.days.text = days + " days";

		this.success.text = "Success rate: " + success + "%"; 

        // Follows the clicked party, so the popup sits above whichever marker opened it.
        transform.position = new Vector3(raid.transform.position.x, raid.transform.position.y + 170, raid.transform.position.z);

        Manager.instance.ShowPopupAnimation(canvasGroup); 
	}

	public void HideInfo()
	{
        if (gameObject.activeInHierarchy)
            Manager.instance.HidePopupAnimation(canvasGroup);
	}
}
