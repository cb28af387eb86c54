/*
 * Shows missions as units in a grid, grouped under a daily title and a level title, and animates
 * them in and out. Units come from the array passed when the window opens and from later
 * AddMission events. OnRemoveMission events take them away, and both paths keep missionUnits and
 * the titles' visibility in step. Opening plays a staggered scale-and-fade on each grid child.
 * Closing builds a reversed sequence once and calls EndClose when that sequence completes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using KBEngine;
using UnityEngine;
using UnityEngine.UI;

public class MissionWindow : Window<Mission[]>
{
	public Transform missionGrid;
	public Transform dailyTitle;
	public Transform LevelTitle;
	public GameObject emptyText;

	public MissionUnit MissionUnitPrefab;

	/// <summary>
	/// Holds the spawned units so a removal can find one by mission id and the titles can check
	/// which mission types remain.
	/// </summary>
	private readonly List<MissionUnit> missionUnits = new List<MissionUnit>();
	private Sequence OpenSequence;
	private Sequence CloseSequence;

	private void Awake()
	{
		// Handlers are bound by method name, so missions that arrive while the window exists are
		// added through the same AddMissionUnit path as the opening array.
		KBEngine.Event.registerOut("AddMission", this, "AddMissionUnit");
		KBEngine.Event.registerOut("OnRemoveMission", this, "OnRemoveMission");
	}

	private void OnDestroy()
	{
		KBEngine.Event.deregisterOut(this);
	}

	public override void EndClose()
	{
		KBEngine.Event.fireOut("OnMissionWindowClose");
		base.EndClose();
	}

	protected override void OpenRendering()
	{
		base.OpenRendering();

		OpenSequence = DOTween.Sequence();
		var baseTime = 0.07f;
		var scaleSpeed = 0.18f;
		var fadeTime = 0.22f;

		var children = new List<Transform>();
		foreach (Transform child in missionGrid)
			children.Add(child);

		for (var i = 0; i < children.Count; i++)
		{
			var t = children[i];
			// Graphics go transparent at once so the callback can fade them back in. From() makes
			// each child grow from 0.3 x and 0.8 y scale back to its current scale. Child i starts
			// at 0.07*i seconds, so the third child starts at 0.14 s.
			t.GetComponentsInChildren<Graphic>().ToList().ForEach(g => g.DOFade(0, 0));
			OpenSequence.Insert(baseTime * i, t.DOScaleX(0.3f, scaleSpeed).From().SetEase(Ease.OutBack));
			OpenSequence.Insert(baseTime * i, t.DOScaleY(0.8f, scaleSpeed).From().SetEase(Ease.OutBack));
			var callback = new TweenCallback(() =>
			{ t.GetComponentsInChildren<Graphic>().ToList().ForEach(g => g.DOFade(1, fadeTime)); });
			OpenSequence.InsertCallback(baseTime * i, callback);
		}
	}

	protected override void CloseRendering()
	{
		if (CloseAudio != null) Effect.Instance.CreateAudio(CloseAudio, transform.position);

		OpenSequence.Kill();

		// CloseSequence is built at most once per window, so a repeated close call does not add a
		// second sequence.
		if (!OpenSequence.IsPlaying() && CloseSequence == null)
		{
			CloseSequence = DOTween.Sequence();
			var baseTime = 0.07f;
			var scaleSpeed = 0.18f;
			var fadeTime = 0.22f;

			var children = new List<Transform>();
			foreach (Transform child in missionGrid)
				children.Add(child);
			// Reversed so the last grid child shrinks first.
			children.Reverse();

			for (var i = 0; i < children.Count; i++)
			{
				var t = children[i];
				CloseSequence.Insert(baseTime * i, t.DOScaleX(0.3f, scaleSpeed).SetEase(Ease.InBack));
				CloseSequence.Insert(baseTime * i, t.DOScaleY(0.8f, scaleSpeed).SetEase(Ease.InBack));
				var callback = new TweenCallback(() =>
				{ t.GetComponentsInChildren<Graphic>().ToList().ForEach(g => g.DOFade(0, fadeTime)); });
				CloseSequence.InsertCallback(baseTime * i, callback);
			}


			// EndClose, which fires OnMissionWindowClose, runs only after the last child's tweens
			// have finished.
			CloseSequence.OnComplete(() => { EndClose(); });
		}
	}


	protected override void SetContent(Mission[] missions)
	{
		AddMissionUnits(missions);
	}

	private void AddMissionUnits(Mission[] missions)
	{
		if (missions != null && missions.Length > 0)
			for (var i = 0; i < missions.Length; i++)
				AddMissionUnit(missions[i]);
		else
			emptyText.gameObject.SetActive(true);
	}

	private void AddMissionUnit(Mission mission)
	{
		// Any added unit makes the list non-empty, so the empty text is hidden.
		emptyText.gameObject.SetActive(false);

		var newUnit = Instantiate(MissionUnitPrefab, missionGrid, false);

		int index;
		// A unit goes right after its type's title, so the newest mission of a type sits at the
		// top of that group. Other types go to index 0, the top of the grid.
		switch (mission.missionType)
		{
			case Mission.MissionType.Daily:
				index = dailyTitle.GetSiblingIndex() + 1;
				break;
			case Mission.MissionType.Level:
				index = LevelTitle.GetSiblingIndex() + 1;
				break;
			default:
				index = 0;
				break;
		}

		newUnit.transform.SetSiblingIndex(index);
		newUnit.SetMission(mission);
		missionUnits.Add(newUnit);
		RefreshTitles();
		mission.SetReaded();
	}


	private void OnRemoveMission(byte id)
	{
		// Matches the unit by the id of the mission it shows.
		var removeUnit = missionUnits.Find(m => m.KBMission.id == id);
		missionUnits.Remove(removeUnit);
		Destroy(removeUnit.gameObject);
		if (missionUnits.Count == 0)
			emptyText.gameObject.SetActive(true);
		RefreshTitles();
	}

	private void RefreshTitles()
	{
		// Each title shows only while at least one unit of its type remains.
		if (missionUnits.Any(unit => unit.KBMission.missionType == Mission.MissionType.Daily))
			dailyTitle.gameObject.SetActive(true);
		else
			dailyTitle.gameObject.SetActive(false);

		if (missionUnits.Any(unit => unit.KBMission.missionType == Mission.MissionType.Level))
			LevelTitle.gameObject.SetActive(true);
		else
			LevelTitle.gameObject.SetActive(false);
	}
}
