/*
 * Base for lobby pages. The first OnPageIn calls PageAwake instead of PageIn, later entries call
 * PageIn, and OnPageLeave forwards to PageLeave.
 */
using UnityEngine;

public class LobbyPage : MonoBehaviour
{
	private bool isFirstPageIn = true;

	public void OnPageIn()
	{
		if (this.isFirstPageIn)
		{
			this.PageAwake();
			this.isFirstPageIn = false;
		}
		else
		{
			this.PageIn();
		}
	}

	public void OnPageLeave()
	{
		this.PageLeave();
	}

	protected virtual void PageIn()
	{
	}

	protected virtual void PageLeave()
	{
	}

	protected virtual void PageAwake()
	{
	}
}
