/*
 * Keeps a marker for an off-screen object on the edge of the "UI" canvas. Awake adds a ProCamera2D
 * trigger influence child and builds the marker from a Resources prefab. Update places the marker
 * toward the object whenever the object's viewport point falls outside 0 to 1.
 */
using UnityEngine;
using DG.Tweening;

public class OffScreenIndicator : MonoBehaviour {
	private GameObject influence;

	private Vector2 ViewPortPoint {
		get { return Camera.main.WorldToViewportPoint (transform.position); }
	}

	private bool IsInView {
		// The bounds are strict, so a point exactly on the screen edge counts as out of view.
		get { return ViewPortPoint.x > 0 && ViewPortPoint.x < 1 && ViewPortPoint.y > 0 && ViewPortPoint.y < 1; }
	}

    private RectTransform _indicatorUi;
    private RectTransform _ui;

    // Use this for initialization
	void Awake ()
	{
		influence = new GameObject("Influence", typeof(Com.LuisPedroFonseca.ProCamera2D.ProCamera2DTriggerInfluence));
		influence.transform.SetParent(transform, false);
		influence.transform.localScale = new Vector3(10, 10);
		_ui = GameObject.Find ("UI").GetComponent<RectTransform> ();
		// Order matters: _ui must be found before the marker is parented to it, and the marker
		// must exist before IndicatorAnim tweens it.
		createUIObject ();
		IndicatorAnim();
	}

	// Update is called once per frame
	void Update ()
	{
		if (!IsInView) {
			_indicatorUi.gameObject.SetActive (true);

            float sw = _indicatorUi.rect.width / _ui.rect.width;
            float sh = _indicatorUi.rect.height / _ui.rect.height;
            
            // Example: UI 1000 wide, marker 50 wide gives sw 0.05; viewport x 1.3 clamps to 0.95,
            // so x = 1000 * 0.45 = 450 from the UI's origin.
            float x = _ui.rect.width * (Mathf.Clamp(ViewPortPoint.x, sw, 1 - sw) - 0.5f);
            float y = _ui.rect.height * (Mathf.Clamp(ViewPortPoint.y, sh, 1 - sh) - 0.5f);

            _indicatorUi.transform.localPosition = new Vector2(x, y);
        } else {
			_indicatorUi.gameObject.SetActive (false);
		}
	}
	
	private void createUIObject()
    {
        GameObject prefab = Resources.Load("Prefabs/GameBar/Indicator", typeof(GameObject)) as GameObject;
        GameObject ui = Instantiate(prefab, _ui, false);
        ui.name = name + " indicator";
        _indicatorUi = ui.GetComponent<RectTransform>();
    }

	void IndicatorAnim(){
		Sequence sq = DOTween.Sequence();
		sq.Append(_indicatorUi.DOPunchRotation(new Vector3(0,0,20), 0.5f));
		// Each loop waits 1s, then shakes the marker for 0.5s, repeating without end.
		sq.PrependInterval(1f);
		sq.SetLoops(-1);
	}

    void OnDestroy()
    {
        Destroy(influence);
        // The marker lives under the UI, not under this object, so it must be destroyed by hand.
        if (_indicatorUi) { Destroy(_indicatorUi.gameObject); }
    }
}
