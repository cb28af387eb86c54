/*
 * Shows a tip text that is shuffled once in Start and moves to the next tip on each click, with a
 * short punch animation.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using DG.Tweening;

public class TipUI : MonoBehaviour, IPointerClickHandler
{
	/// <summary>
	/// The array is static, so the shuffle reorders it for every instance and the order persists
	/// across scenes.
	/// </summary>
	static string[] tips = {
		"免費寶箱可以透過看\n廣告減少時間哦！",
		"山豬錘子可以消除狸狸的式神！",

		"在爭奪戰中可以使用表情符號\n表達自己的感情！",
		"多多嘗試急轉彎\n可以幫助你甩掉對手！",
		"升級道具可以獲得附加功能哦！",
		"吃掉場上的金幣獲得額外的分數！",
		"長按道具可以看到它的詳細資訊哦！",
	};

	int index;

	[SerializeField]
	Text tipText;

	public void OnPointerClick(PointerEventData eventData)
	{
		// The index wraps around; with seven tips, index 6 goes to 0.
		index = (index + 1) % tips.Length;
		tipText.text = tips[index];

		// Killing the running punch and resetting the scale keeps rapid clicks from leaving a
		// distorted size.
		transform.DOKill();
		transform.localScale = Vector3.one;
		transform.DOPunchScale(new Vector3(0.1f, 0.1f), 0.3f, 10);
	}

	void Start()
	{
		//随机排序，然后按照下标输出
		for (int i = 0; i < tips.Length; i++)
		{
			string temp = tips[i];
			// Each position swaps with a random one at or after it. The integer Random.Range
			// excludes its upper bound, so the index stays inside the array.
			int swapIndex = Random.Range(i, tips.Length);
			tips[i] = tips[swapIndex];
			tips[swapIndex] = temp;
		}
		// index starts at 0, so the first tip shown is whichever the shuffle put first.
		tipText.text = tips[index];
	}

}
