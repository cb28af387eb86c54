/*
 * Loading screen that additively loads the scene matching the player entity's type, plus "GameBar"
 * for map scenes. A coroutine waits one frame at a time for each load to finish. It then fades a
 * mask in, hides this object, fades the mask out, and finally hides the loading object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using DG.Tweening;

public class LoadScene : MonoBehaviour {

	[SerializeField]
	GameObject loadingGameObject;

	[SerializeField]
	Image mask;

	void Start()
	{
		StartCoroutine(LoadCoroutine());
	}

	IEnumerator LoadCoroutine()
	{
		string sceneName = GetSceneName();
		var async = SceneManager.LoadSceneAsync(sceneName, LoadSceneMode.Additive);
		while (!async.isDone) {
			yield return null;
		}

		// Only names that begin with "Map_" load GameBar. "Lobby" and "Login" are at least four
		// characters long, so Substring succeeds for them.
		if (sceneName.Substring(0, 4).Equals("Map_"))
		{
			async = SceneManager.LoadSceneAsync("GameBar", LoadSceneMode.Additive);
			while (!async.isDone) {
				yield return null;
			}
		}

		FadeScreen();
	}

	void FadeScreen()
	{
		mask.DOKill();

		var seq = DOTween.Sequence();
		// The mask reaches full opacity in 0.5 s before this object is switched off, then clears
		// over 1 s.
		seq.Append(mask.DOFade(1f, 0.5f).SetEase(Ease.InQuad));
		seq.AppendCallback(() => gameObject.SetActive(false));
		seq.Append(mask.DOFade(0f, 1f));
		seq.OnComplete(() => loadingGameObject.SetActive(false));
	}

	string GetSceneName()
	{
		var avatar = KBEngine.KBEngineApp.app.player();
		string sceneName;
		if (avatar is KBEngine.LobbyAvatar) {
			sceneName = "Lobby";
		} else if (avatar is KBEngine.GameAvatar) {
			// A Gamebar tid of 2 gives "Map_2".
			var mapID = (avatar as KBEngine.GameAvatar).Gamebar.tid;
			sceneName = "Map_" + mapID;
		} else {
			// Any other entity type, or no player at all (an is-test on null is false), falls back
			// to Login.
			sceneName = "Login";
		}

		return sceneName;
	}
}
