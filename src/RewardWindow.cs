/*
 * Turns server reward dictionaries into Reward objects and shows them one at a time. The Reward
 * constructor records the player's amount before the reward. For cards it also records the level
 * and the amount needed for the next upgrade, so the window can count up from the old value to the
 * new one. RewardWindow drops LevelUp and Chest rewards. Each ShowNextReward call then displays
 * the next reward with looping tweens and a counter, and closes the window once none are left.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using KBEngine;
using UnityEngine;
using UnityEngine.UI;

public class Reward
{
	public GameResource resource;
	public ushort amount;
	public string rarity;
	public int level;

	public int oldAmount;
	public int maxAmount;

	public Reward(Dictionary<string, object> value, LobbyAvatar avatar = null)
	{
		resource = new GameResource(value["type"], value["id"]);
		// Convert.ToUInt16 throws OverflowException for amounts above 65535 or below 0.
		amount = Convert.ToUInt16(value["amount"]);

		if (avatar != null)
			switch (resource.type)
			{
				case GameResource.Type.Coin:
					oldAmount = Convert.ToInt32(avatar.Coin);
					break;
				case GameResource.Type.Item:
				case GameResource.Type.Spell:

					// Takes the first card whose resource matches. maxAmount stays 0 when that
					// card has no upgradeCost, and the window shows that as MAX. Other types, or
					// no avatar, leave oldAmount, maxAmount and level at 0.
					for (var i = 0; i < avatar.Cards.Count; i++)
					{
						var card = avatar.Cards[i];
						if (card.resource == resource)
						{
							if (card.upgradeCost != null)
								maxAmount = card.upgradeCost.amount;
							oldAmount = card.amount;
							level = card.level;
							break;
						}
					}

					break;
			}
	}
}

public class RewardWindow : Window<Reward[]>
{
	public ParticleSystem showParticle;
	public ParticleSystem renderParticle;

	public Animator CircleRipple;

	public Image rewardIcon;
	public Image rewardType;
	public Text rewardName;
	public Text rewardLevel;
	public Text rewardAmount;
	public Image rewardRarity;

	public Image bar;
	public Text barText;

	public Text rewardRemain;

	public Transform Remain;

	private int currentRewardIndex; //目前第幾個獎勵
	private List<Reward> rewards; //所有獎勵

	private Sequence iconSeq;
	private Sequence seq;

	protected override void SetContent(Reward[] rewards)
	{
		this.rewards = rewards.ToList();
		this.rewards.RemoveAll(r => r.resource.type == GameResource.Type.LevelUp); //升級獎勵顯示方式不太一樣 所以這邊把他挑掉
		this.rewards.RemoveAll(r => r.resource.type == GameResource.Type.Chest); //寶箱獎勵顯示方式不太一樣 所以這邊把他挑掉
		currentRewardIndex = 0; //從0開始

		// If filtering empties the list, this first call closes the window at once.
		ShowNextReward();
	}

	public void PointDown()
	{
		// Shrinks the remaining-count badge while pressed. ShowNextReward kills this and scales it
		// back to 1.
		Remain.localScale = new Vector3(0.8f, 0.8f);
	}

	public void ShowNextReward()
	{
		if (currentRewardIndex < rewards.Count)
		{
			GetComponent<Animator>().Play("reward");
			GetComponent<AudioSource>().Play();

			Remain.DOKill();
			Remain.DOScale(1, 0.1f);

			var reward = rewards[currentRewardIndex];
			rewardName.text = reward.resource.Name;
			rewardAmount.text = "+" + reward.amount;

			rewardIcon.sprite = reward.resource.Icon;

			// The sequence loops forever, so the previous one must be killed, or each reward would
			// add another.
			if (iconSeq != null)
				iconSeq.Kill();
			iconSeq = DOTween.Sequence();
			iconSeq.Append(rewardIcon.transform.DOScale(1.2f, 0.1f));
			iconSeq.Append(rewardIcon.transform.DOScale(1.0f, 0.4f));
			iconSeq.AppendInterval(0.5f);
			iconSeq.SetLoops(-1);

			rewardRarity.sprite = reward.resource.RarityIcon;

			showParticle.Play();

			//particle reset
			renderParticle.Stop();
			renderParticle.Clear();
			renderParticle.Play();

			//rendercircle reset
			CircleRipple.Play("GameBarCircle");

			// Incremented before the remaining count is written, so with three rewards the count
			// shows 2 while the first is on screen.
			currentRewardIndex++;
			rewardRemain.text = (rewards.Count - currentRewardIndex).ToString(); //剩餘的數量

			switch (reward.resource.type)
			{
				case GameResource.Type.Role:
				case GameResource.Type.Coin:
					rewardType.color = new Color(255 / 255f, 210 / 255f, 94 / 255f); //金色
					break;
				case GameResource.Type.Spell:
					rewardType.color = new Color(21 / 255f, 160 / 255f, 219 / 255f); //藍色
					break;
				case GameResource.Type.Item:
					rewardType.color = new Color(188 / 255f, 217 / 255f, 15 / 255f); //綠色
					break;
			}

			rewardType.DOKill();
			// The badge pops from 0 to full scale, then seq swings it between -3 and 3 degrees,
			// taking 0.4 s each way.
			rewardType.transform.localScale = Vector3.zero;
			rewardType.transform.DOScale(1f, 0.5f).SetEase(Ease.OutBack);
			rewardType.transform.eulerAngles = new Vector3(0f, 0f, -3f);


			if (seq != null)
				seq.Kill();

			seq = DOTween.Sequence();


			seq.Append(rewardType.transform.DORotate(new Vector3(0f, 0f, 3f), 0.4f));
			seq.Append(rewardType.transform.DORotate(new Vector3(0f, 0f, -3f), 0.4f));

			seq.SetLoops(-1).SetEase(Ease.Linear);

			//左下角文字 說明這是甚麼類型的獎勵
			rewardType.GetComponentInChildren<Text>().text = reward.resource.type.ToString();

			switch (reward.resource.type)
			{
				case GameResource.Type.Role:
				case GameResource.Type.Coin: //金幣獎勵
					rewardType.color = new Color(188 / 255f, 217 / 255f, 153 / 255f);
					// Only the text counts up for coins and roles; the bar is left as it was.
					DOTween.To(() => reward.oldAmount, x => barText.text = x.ToString(),
							   reward.oldAmount + reward.amount, 0.3f)
						   .SetEase(Ease.Linear); //經過0.3秒金色的字從舊的數量數到新的數量
					break;
				case GameResource.Type.Spell:
				case GameResource.Type.Item: //卡片類獎勵
					// The rarity's last cost entry caps the count. With oldAmount 4, amount 2 and
					// a cap of 5, the counter stops at 5.
					var maxCost = Card.cost[reward.resource.Rarity].Last().Key;
					var maxAmount = Card.cost[reward.resource.Rarity][maxCost].amount;

					barText.text = reward.oldAmount.ToString();

					//經過0.3秒金色的字從舊的數量數到新的數量
					var count = DOTween.To(() => reward.oldAmount,
							   x => barText.text = x + "/" + (reward.maxAmount == 0
										  ? maxAmount.ToString()
										  : reward.maxAmount.ToString()),
							   Mathf.Min(reward.oldAmount + reward.amount, maxAmount), 0.3f);

					//經過0.3秒進度條合併 (目前增量/最大量)
					if (reward.maxAmount > 0)
					{
						// With oldAmount 4, amount 2 and maxAmount 10, the bar fills from 0.4 to
						// 0.6.
						bar.fillAmount = (float) reward.oldAmount / reward.maxAmount;
						bar.DOFillAmount((float) (reward.oldAmount + reward.amount) / reward.maxAmount, 0.3f);
					}
					else
					{
						// A maxAmount of 0 means no upgrade cost was found and shows MAX; the count
						// stops so that MAX stays.
						count.Kill();
						barText.text = "MAX";
						bar.fillAmount = 1f;
					}

					break;
			}

			rewardLevel.gameObject.SetActive(reward.level != 0); //等級是0不顯示任何等級字眼
			rewardLevel.text = " Level " + reward.level;
		}
		else
		{
			Close();
		}
	}
}
