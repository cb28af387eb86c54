/*
 * Collapses a header as its ScrollRect scrolls. ValueChangeHandle maps the vertical scroll
 * position to a length, shifts the panels and side attributes by it from baselines recorded in
 * Awake, and cross-fades the big and small icons. valueY is static, so the last position is shared
 * with other readers. Reset tweens the scroll back to the top.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

[RequireComponent(typeof(RectTransform))]
public class TelescopicBrake : MonoBehaviour
{
	[SerializeField]
	private float height;
	[SerializeField]
	private ScrollRect scrollRect;
	[SerializeField]
	private Image BigImage;
	[SerializeField]
	private Image SmallImage;
	[SerializeField]
	private Text SmallText;
	[SerializeField]
	private RectTransform[] LeftAttributes;
	[SerializeField]
	private RectTransform[] RightAttributes;
	[SerializeField]
	private RectTransform UpperPanel;
	[SerializeField]
	private RectTransform BottomPanel;

	private float[] leftBase;
	private float[] rightBase;

	private float UpperBase;
	private float BottomBase;

	public static float valueY = 1;

	private void Awake()
	{
		// These baselines are taken once from the layout, and every later offset is added to them
		// instead of accumulating.
		UpperBase = UpperPanel.offsetMin.y;
		BottomBase = BottomPanel.offsetMax.y;
		leftBase = LeftAttributes.Select(a => a.anchoredPosition.x).ToArray();
		rightBase = RightAttributes.Select(a => a.anchoredPosition.x).ToArray();
	}

	public void Reset()
	{
		// The scroll tween is targeted at this object, so DOKill here cancels a Reset that is
		// still running.
		this.DOKill();
		DOTween.To(() => scrollRect.verticalNormalizedPosition, (x) => scrollRect.verticalNormalizedPosition = x, 1f, 0.5f).SetTarget(this);
	}

	public void ValueChangeHandle(Vector2 value)
	{
		valueY = Mathf.Clamp01(value.y);
		// For example, with height 200 and valueY 0.25, length is 150: the panels' edges rise by
		// 150, and the left and right attributes each move 150 outward while fading to 0.25.
		float length = (1f - valueY) * height;
		UpperPanel.offsetMin = new Vector2(UpperPanel.offsetMin.x, UpperBase + length);
		BottomPanel.offsetMax = new Vector2(BottomPanel.offsetMax.x, BottomBase + length);
		for (int i = 0; i < LeftAttributes.Length; i++)
		{
			LeftAttributes[i].anchoredPosition = new Vector2(leftBase[i] - length, LeftAttributes[i].anchoredPosition.y);
			LeftAttributes[i].GetComponent<Image>().DOFade(valueY, 0.0f);
		}
		for (int i = 0; i < RightAttributes.Length; i++)
		{
			RightAttributes[i].anchoredPosition = new Vector2(rightBase[i] + length, RightAttributes[i].anchoredPosition.y);
			RightAttributes[i].GetComponent<Image>().DOFade(valueY, 0.0f);
		}
		SmallImage.DOFade((1 - valueY), 0.0f);
		SmallText.DOFade((1 - valueY), 0.0f);
		if (BigImage.transform.IsChildOf(transform))
		{
			// The big icon is resized only while RoleWindow's icon sequence is absent or not
			// playing, so this does not fight that animation.
			if (RoleWindow.IconSequence == null || !RoleWindow.IconSequence.IsPlaying())
			{
				ResizeBigIcon();

			}
		}
	}

	public void ResizeBigIcon()
	{
		BigImage.DOKill();
		BigImage.DOFade(valueY, 0.0f);
		BigImage.transform.DOScale(valueY, 0.0f);
	}
}
