/*
 * Plays the title intro over a blurred camera and removes itself when the game starts. Enabling
 * turns on the main camera blur and disabling turns it off. Start slides and fades the title and
 * dashes in, and the OnGameStart event fades every child graphic before destroying the object.
 */
using UnityEngine.UI;
using DG.Tweening;
using KBEngine;
using UnityEngine;

public class OpennigAnimation : MonoBehaviour {

	[SerializeField]
	private Image background;

	[SerializeField]
	private Text titleText;

	[SerializeField]
	private Text leftDash;

	[SerializeField]
	private Text rightDash;

	[SerializeField]
	private Text subtitleText;

	private BlurCamera MainCameraBlur {
		get { return Camera.main.GetComponent<BlurCamera> (); }
	}

	void OnEnable ()
	{
		var blur = Camera.main.GetComponent<BlurCamera> ();
		blur.SetBlur (true);
		// Kills blur tweens aimed at the camera, such as DieUi's fade-out, so their closing
		// callback cannot switch this blur off.
		blur.DOKill ();
	}

	void OnDisable ()
	{
		BlurCamera blur = Camera.main.GetComponent<BlurCamera> ();
		blur.SetBlur (false);
	}

	void Awake ()
	{
		KBEngine.Event.registerOut ("OnGameStart", this, "OnGameStart");
	}

	void OnDestroy ()
	{
		KBEngine.Event.deregisterOut (this);
	}

	// Use this for initialization
	void Start ()
	{
		StartAnimate ();
	}

	void StartAnimate ()
	{
		Sequence sq = DOTween.Sequence ();
		// From() animates from the given value to the current layout, so the title drops in from y
		// 100 and the dashes from x -100 and 100, all starting at 0.5s.
		sq.Insert (0.5f, titleText.rectTransform.DOLocalMoveY (100, 0.6f).From ());
		sq.Join (leftDash.rectTransform.DOLocalMoveX (-100, 0.6f).From ());
		sq.Join (rightDash.rectTransform.DOLocalMoveX (100, 0.6f).From ());
		sq.Join (titleText.DOFade (0f, 0.6f).From ());
		sq.Join (leftDash.DOFade (0f, 0.6f).From ());
		sq.Join (rightDash.DOFade (0f, 0.6f).From ());
		sq.Append (subtitleText.DOFade (0f, 0.25f).From ());
	}

	private void OnGameStart ()
	{
		var graphics = transform.GetComponentsInChildren<Graphic> ();
		for (int i = 0; i < graphics.Length; i++) {
			graphics [i].DOFade (0f, 0.3f);
		}
		// The 0.3s delay matches the fade; destruction then runs OnDisable, which clears the blur.
		Destroy (gameObject, 0.3f);
	}

}
