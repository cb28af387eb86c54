/*
 * Builds one AvatarRank row per joining avatar and reorders the rows by score about twice a
 * second.
 */
using System.Collections.Generic;
using UnityEngine;
using KBEngine;
using System.Linq;

public class RankContainer : MonoBehaviour {
	public GameObject avatarRankPrefab;
	public List<AvatarRank> ranks = new List<AvatarRank>();

	float refreshTime = 0.5f;
	float time;
	void OnEnable ()
	{
		// Registered on enable and dropped on disable, so avatars joining while disabled get no
		// row.
		KBEngine.Event.registerOut ("OnGameAvatarJoin", this, "OnGameAvatarJoin");
	}

	void OnDisable ()
	{
		KBEngine.Event.deregisterOut (this);
	}

	void Update ()
	{
		time += Time.deltaTime;
		if (time > refreshTime) {
			time = 0f;
			// OrderByDescending is stable, so tied scores keep their previous order.
			ranks = ranks.OrderByDescending (r => r.avatar.Score).ToList ();
			for (int i = 0; i < ranks.Count; i++) {
				// Sibling order drives the parent layout, so the highest score ends up first.
				ranks [i].transform.SetSiblingIndex (i);
			}
		}
	}

	public void OnGameAvatarJoin (GameAvatar gameAvatar)
	{
		var item = GameObject.Instantiate (avatarRankPrefab, transform, false);
		AvatarRank avatarRank = item.GetComponent<AvatarRank> ();
		avatarRank.avatar = gameAvatar;
		ranks.Add (avatarRank);
	}
}
