/*
 * Runs the 120-second match clock from a server-time start set through SetGameStartTime. A start
 * of 0 means stopped. FixedUpdate acts once per whole second: it turns the dial hand, writes m:ss,
 * cues the 30-second warning and the last-ten countdown. At zero it clears the start and freezes
 * the local player's unit.
 */
using System;
using UnityEngine.UI;
using UnityEngine;
using DG.Tweening;
using KBEngine;

class GameTimer : MonoBehaviour {

	[SerializeField]
	private Transform point;

	[SerializeField]
	private Text timeText;

	[SerializeField]
	private Text timeInfo;

	double _startTime = 0;
	double _currentTime;
	[SerializeField]
	private AudioClip last30Audio;
	[SerializeField]
	private AudioClip tadoAudio;
	[SerializeField]
	private AudioClip timeupAudio;
	void FixedUpdate ()
	{
		if (_startTime != 0) {
			// Example: 45.3 seconds after start gives Floor(74.7) = 74, shown as "1:14"; Floor
			// keeps the value whole, so the exact compare with 30 can match.
			double value = Math.Floor (120 - (ServerTime.Tick - _startTime));
			if (_currentTime != value) {
				_currentTime = value;
				// All three targets are taken from the rotation at this moment, so the hand
				// overshoots to -100, swings back to -80 and settles at -90 each second.
				point.DORotate (point.rotation.eulerAngles + new Vector3(0,0,-100), 0.2f);
				point.DORotate (point.rotation.eulerAngles + new Vector3(0,0,-80), 0.1f).SetDelay(0.2f);
				point.DORotate (point.rotation.eulerAngles + new Vector3(0,0,-90), 0.1f).SetDelay(0.3f);
				timeText.text = Math.Floor (_currentTime / 60).ToString ("0") + ":" + (_currentTime % 60).ToString ("00");
						
				if (_currentTime == 30) {
					Last30Second();
				}
				if(_currentTime <= 10 && _currentTime > 0)
				{
					timeInfo.transform.localScale = new Vector3(1, 0, 1);
					timeInfo.text = _currentTime.ToString();
					timeInfo.transform.DOKill();
					timeInfo.transform.DOScale(1, 0.3f);
					Effect.Instance.CreateAudio(tadoAudio, 0.6f, transform.position);
				}
			}
			// Resetting _startTime to 0 stops the timer, so ShowScore runs once.
			if (_currentTime <= 0) {
				timeInfo.text = string.Empty;
				_currentTime = 0;
				_startTime = 0;
				timeText.text = Math.Floor (_currentTime / 60).ToString ("0") + ":" + (_currentTime % 60).ToString ("00");
				ShowScore();
			}
			
		}
	}

	void Last30Second()
	{
		var audio = Camera.main.GetComponent<AudioSource>();
		if(audio != null)
		{
			// Raising the camera's music pitch by 0.1 speeds the soundtrack for the final 30
			// seconds.
			audio.pitch += 0.1f;
		}
		
		Effect.Instance.CreateAudio(last30Audio, 0.6f, transform.position);
		timeInfo.text = "30 SEC";
		timeInfo.transform.localScale = new Vector3(1, 0, 1);
		timeInfo.transform.DOKill();
		timeInfo.transform.DOScale(1, 0.3f);
		// The label stays up 1.5s, then collapses to zero height.
		timeInfo.transform.DOScale(new Vector3(1, 0, 1), 0.1f).SetDelay(1.5f);
	}

	public void SetGameStartTime(double value) {
		_startTime = value;
	}

	void ShowScore() {
		var player = (GameAvatar)KBEngineApp.app.player();
		var unit = player.View;
        unit.GetComponent<UltimateIsometricToolkit.physics.IsoRigidbody>().IsKinematic = true;
        unit.animator.SetBool("isWalking", false);
		unit.enabled = false;
	}
}
