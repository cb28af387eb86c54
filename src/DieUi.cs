/*
 * Death screen that counts down to the local player's ActiveTime and briefly blurs the main camera
 * when shown.
 */
using System;
using UnityEngine.UI;
using KBEngine;
using UnityEngine;
using DG.Tweening;

public class DieUi: MonoBehaviour {
	public Text oreTime;
	public GameAvatar avatar;
	private BlurCamera blurCamera;
	void Awake(){
		blurCamera = Camera.main.GetComponent<BlurCamera>();
        avatar = KBEngineApp.app.player() as GameAvatar;
	}

    void Update () {
        oreTime.text = Math.Max(0, Mathf.CeilToInt(Convert.ToSingle(avatar.ActiveTime - ServerTime.Tick))).ToString();
	}

	void OnEnable(){
		if(!blurCamera.blur.isActiveAndEnabled){
			blurCamera.SetBlur(true);
			blurCamera.SetInteration(10);

			// The blur fades from 10 iterations to 0 over 2s and then switches off; SetTarget lets
			// a DOKill on blurCamera cancel it, as OpennigAnimation does.
			var blurSq = DOTween.Sequence();
			blurSq.Append(blurCamera.DOInteration(0, 2f));
			blurSq.AppendCallback(()=>{
				blurCamera.SetBlur(false);
			});
			blurSq.SetTarget(blurCamera);
		}
		
	}

}
