/*
 * A waypoint on a raid route that holds the parties currently standing on it.
 */
using System.Collections.Generic;
using UnityEngine;

public class RaidTravelPath : MonoBehaviour
{
	public List<RaidParty> raidParties;

	/// <summary>
	/// The new party is placed by the count after adding it. The first goes on the centre, the next
	/// four go 50 units up, right, down and left, and the next four go on the diagonals. A tenth or
	/// later party keeps its current position. Case 1 keeps the waypoint's z, while the others set
	/// z to 0.
	/// </summary>
	public void AddParty(RaidParty party)
	{
		raidParties.Add(party);

		switch (raidParties.Count)
		{
			case 1:
				party.transform.position = transform.position;
				break;
			case 2:
				party.transform.position = new Vector3(transform.position.x, transform.position.y + 50, 0);
				break;
			case 3:
				party.transform.position = new Vector3(transform.position.x + 50, transform.position.y, 0);
				break;
			case 4:
				party.transform.position = new Vector3(transform.position.x, transform.position.y - 50, 0);
				break;
			case 5:
				party.transform.position = new Vector3(transform.position.x - 50, transform.position.y, 0);
				break;
			case 6:
				party.transform.position = new Vector3(transform.position.x + 50, transform.position.y + 50, 0);
				break;
			case 7:
				party.transform.position = new Vector3(transform.position.x + 50, transform.position.y - 50, 0);
				break;
			case 8:
				party.transform.position = new Vector3(transform.position.x - 50, transform.position.y - 50, 0);
				break;
			case 9:
				party.transform.position = new Vector3(transform.position.x - 50, transform.position.y + 50, 0);
				break;
		}
	}

	/// <summary>
	/// The remaining parties are not repositioned, so the next one added may land on an occupied
	/// offset.
	/// </summary>
	public void RemoveParty(RaidParty party)
	{
		raidParties.Remove(party);
	}
}
