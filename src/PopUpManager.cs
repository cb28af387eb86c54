/*
 * Opens popup windows from prefabs keyed by type and keeps the current one in mainWindow. A
 * request that arrives while a window is open is either deferred (StackOpenHandle) or shown at
 * once with the current window hidden (HideOpenHandle). Both handles push a delegate onto
 * WaitForInvoke. Each window close clears mainWindow and runs only the most recently pushed
 * delegate, so deferred work unwinds last-in, first-out.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using KBEngine;

public class PopUpManager : MonoBehaviour
{
	private Window mainWindow;
	[Header("Object In Scene")]
	public RoleWindow RoleWindow;

	[Header("Window Prefabs")]
	[SerializeField] private Window[] prefabs;
	/// <summary>
	/// Keyed by each prefab's runtime type, so a second prefab of the same type makes Add throw.
	/// </summary>
	private readonly Dictionary<Type, Window> prefabDictionary = new Dictionary<Type, Window>();

	//Call next when current window close
	private delegate void VoidDelegate();

	private event VoidDelegate WaitForInvoke;


	private void Awake()
	{
		BuildPrefabsDictionary();
	}

	private void BuildPrefabsDictionary()
	{
		for (var i = 0; i < prefabs.Length; i++)
			prefabDictionary.Add(prefabs[i].GetType(), prefabs[i]);
	}

	private void Start()
	{
		var player = KBEngineApp.app.player() as LobbyAvatar;
		// Suppose the player has no nickname and both other windows are due. The name window opens
		// and the free-role request is deferred. The unlock window then hides the name window and
		// opens. Closing it restores the name window, and closing that opens the free-role window.
		ShowNameWindow(player);
		ShowFreeRoleWindow(player);
		ShowUnlockCardsWindow(player);
	}

	private void OnEnable()
	{
		KBEngine.Event.registerOut("ShowChest", this, "ShowRewardsWindow");
		KBEngine.Event.registerOut("set_unlockCards", this, "ShowUnlockCardsWindow");
		// OnWindowCloseEvent is static, so the handler is removed in OnDisable to stop a disabled
		// manager from reacting to closes.
		Window.OnWindowCloseEvent += OnWindowClose;
	}

	private void OnDisable()
	{
		KBEngine.Event.deregisterOut(this);
		Window.OnWindowCloseEvent -= OnWindowClose;
	}

	private void OnWindowClose()
	{
		mainWindow = null;
		if (WaitForInvoke != null)
		{
			// Only the last delegate runs per close, and it runs before it is removed. If it opens
			// a window, CreateWindow sets mainWindow again, so the remaining delegates wait for
			// the next close.
			var invoke = (VoidDelegate) WaitForInvoke.GetInvocationList().Last();
			invoke();
			WaitForInvoke -= invoke;
		}
	}

	//等待目前視窗關閉後出現
	private void StackOpenHandle(VoidDelegate showWindowDelegate)
	{
		if (!IsMainWindowDead)
			WaitForInvoke += showWindowDelegate;
		else
			showWindowDelegate();
	}

	//目前視窗隱藏並排到最頂層，等待目前視窗關閉後再顯示回來
	private void HideOpenHandle(VoidDelegate showWindowDelegate)
	{
		if (!IsMainWindowDead)
		{
			var preWindow = mainWindow;
			preWindow.gameObject.SetActive(false);
			// The restore delegate is pushed last, so it runs when the new window closes and makes
			// the hidden window current again.
			WaitForInvoke += () =>
			{
				preWindow.gameObject.SetActive(true);
				mainWindow = preWindow;
			};
		}

		showWindowDelegate();
	}

	public void ShowCardWindow(Card card)
	{
		HideOpenHandle(() => { ShowWindow<CardWindow, Card>(card); });
	}

	public void ShowUnlockCardsWindow(LobbyAvatar lobbyAvatar)
	{
		if (lobbyAvatar.UnlockCard != null && lobbyAvatar.UnlockCard.Count > 0)
		{
			HideOpenHandle(() => { ShowWindow<CardUnlockWindow, IEnumerable<Reward>>(lobbyAvatar.UnlockCard); });
		}
	}

	public void ShowFreeRoleWindow(LobbyAvatar lobbyAvatar)
	{
		var key = "FreeRolesUpdateTime";
		// The stored time is overwritten before the comparison, so the window shows only when
		// FreeRolesUpdateTime differs from the value saved on the previous run.
		var preTime = PlayerPrefs.GetString(key);
		PlayerPrefs.SetString(key, lobbyAvatar.FreeRolesUpdateTime.ToString());
		if (preTime != PlayerPrefs.GetString(key))
			if (lobbyAvatar.FreeRoles.Count > 0)
			{
				StackOpenHandle(() => { ShowWindow<FreeRoleWindow, IEnumerable<Role>>(lobbyAvatar.FreeRoles); });
			}
	}

	public void ShowNameWindow(LobbyAvatar lobbyAvatar)
	{
		if (string.IsNullOrEmpty(lobbyAvatar.Nickname))
			StackOpenHandle(() => { ShowWindow<NameWindow>(); });
	}

	public void ShowRewardsWindow(List<Reward> rewards)
	{
		if (rewards.Count > 0)
		{
			// A purchase window that is still open is ended directly, so the reward window
			// replaces it instead of hiding it for later.
			if (!IsMainWindowDead)
				if (mainWindow is Window<ProductUI> || mainWindow is Window<ProductRoleUI> || mainWindow is Window<ProductCardUI>)
					mainWindow.EndClose();

			HideOpenHandle(() => { ShowWindow<RewardWindow, Reward[]>(rewards.ToArray()); });
		}
	}

	public void ShowRoleWindow()
	{
		RoleWindow.Open();
		mainWindow = RoleWindow;
	}

	public void ShowCardBuyWindow(ProductCardUI productUI)
	{
		// The buy windows open directly and replace mainWindow without hiding or deferring
		// anything.
		ShowWindow<CardBuyWindow, ProductCardUI>(productUI);
	}

	public void ShowCoinBuyWindow(ProductUI productUI)
	{
		ShowWindow<CoinBuyWindow, ProductUI>(productUI);
	}

	public void ShowRoleBuyWindow(ProductRoleUI productUI)
	{
		ShowWindow<RoleBuyWindow, ProductRoleUI>(productUI);
	}

	public void ShowFleetBuyWindow(ProductUI productUI)
	{
		ShowWindow<FleetBuyWindow, ProductUI>(productUI);
	}

	public void ShowTrainingWindow()
	{
		ShowWindow<TrainingWindow>();
	}

	public void ShowCardUpgradeWindow(Card card)
	{
		HideOpenHandle(() => { ShowWindow<CardUpgradeWindow, Card>(card); });
	}

	public void ShowMissionsWindow()
	{
		var player = KBEngineApp.app.player() as LobbyAvatar;
		ShowWindow<MissionWindow, Mission[]>(player.missions.ToArray());
	}

	public void ShowUserProfileWindow()
	{
		var player = KBEngineApp.app.player() as LobbyAvatar;
		ShowProfileWindow(player.FBid);
	}

	public void ShowProfileWindow(string userID)
	{
		// The profile opens only when no window is current.
		if (IsMainWindowDead)
			ShowWindow<FBProfileWindow, string>(userID);
	}

	private bool IsMainWindowDead => mainWindow == null;

	/// <summary>
	///     Create a window with no arguments.
	/// </summary>
	private T CreateWindow<T>() where T : Window
	{
		// A type with no entry in prefabs throws KeyNotFoundException. The new window becomes
		// mainWindow.
		var prefab = prefabDictionary[typeof(T)];
		var newWindow = Instantiate(prefab, transform, false) as T;
		mainWindow = newWindow;
		return newWindow;
	}

	/// <summary>
	///     Create a window with no arguments.
	/// </summary>
	public void ShowWindow<T1>() where T1 : Window
	{
		CreateWindow<T1>().Open();
	}

	/// <summary>
	///     Create a window initialized with arguments.
	/// </summary>
	public void ShowWindow<T1, T2>(T2 obj) where T1 : Window<T2>
	{
		CreateWindow<T1>().Open(obj);
	}
}
