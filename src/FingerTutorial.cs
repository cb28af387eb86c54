/*
 * Plays a looping swipe hint. On enable, one DOTween sequence moves the finger image down, across,
 * up, then back the other way, while a second fills and empties the two bar images. On disable
 * both are killed, so a later enable builds new sequences instead of stacking on old ones.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class FingerTutorial : MonoBehaviour {

    [SerializeField]
    private RectTransform finger;

    [SerializeField]
    private Image bar;

    [SerializeField]
    private Image maskBar;

    private Sequence seq;

    private Sequence fingerSeq;

    public void OnEnable()
    {
        // One finger pass lasts 0.2+0.2+0.8+0.2+0.2+0.8 = 2.4 s, so the full loop takes 4.8 s. The
        // bar sequence below also totals 4.8 s, so both loops stay in step.
        fingerSeq = DOTween.Sequence();
        fingerSeq.Append(finger.DOLocalMoveY(-52.9f, 0.2f).SetEase(Ease.OutQuint));
        fingerSeq.AppendInterval(0.2f);
        fingerSeq.Append(finger.DOLocalMoveX(94.8f, 0.8f).SetEase(Ease.OutCirc));
        fingerSeq.AppendInterval(0.2f);
        fingerSeq.Append(finger.DOLocalMoveY(-24f, 0.2f).SetEase(Ease.OutQuint));
        fingerSeq.AppendInterval(0.8f);

        fingerSeq.Append(finger.DOLocalMoveY(-52.9f, 0.2f).SetEase(Ease.OutQuint));
        fingerSeq.AppendInterval(0.2f);
        fingerSeq.Append(finger.DOLocalMoveX(-8f, 0.8f).SetEase(Ease.OutCirc));
        fingerSeq.AppendInterval(0.2f);
        fingerSeq.Append(finger.DOLocalMoveY(-24f, 0.2f).SetEase(Ease.OutQuint));
        fingerSeq.AppendInterval(0.8f);

        // A loop count of -1 repeats until the Kill in OnDisable.
        fingerSeq.SetLoops(-1);

        seq = DOTween.Sequence();
        seq.AppendInterval(0.4f);
        seq.Append(bar.DOFillAmount(1, 0.8f).SetEase(Ease.OutCirc));
        seq.AppendInterval(0.4f);
        seq.Append(maskBar.DOFillAmount(1, 0.5f).SetEase(Ease.OutQuint));
        seq.AppendInterval(0.3f);
        seq.AppendInterval(0.4f);
        seq.Append(maskBar.DOFillAmount(0, 0.8f).SetEase(Ease.OutQuint));
        seq.AppendInterval(0.4f);
        seq.Append(bar.DOFillAmount(0, 0.5f).SetEase(Ease.OutCirc));
        seq.AppendInterval(0.3f);
        seq.SetLoops(-1);
    }

    private void OnDisable()
    {
        fingerSeq.Kill();
        seq.Kill();
    }
}
