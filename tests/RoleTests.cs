/*
 * Covers the role views. RoleUI shows the main role's stats and follows changes, RoleWindow orders
 * and shows roles in a carousel and sends the use request, and FreeRoleWindow steps through free
 * roles. PutRoleWindow builds the window inactive with selections in the order 4, 3, 2, 1. It
 * hooks the carousel's selection-change event to the window before activating it, so Start sees
 * the full setup. The tests check text fields through Field and requests through Calls.
 */
using System.Collections.Generic;
using System.Linq;
using GameDefination;
using KBEngine;
using Lobby;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using Xunit;

public class RoleTests : GameTest
{
    /// <summary>The lobby's main camera with its blur, and the effect pool the windows play sounds through.</summary>
    static void LobbyScene()
    {
        var camera = new GameObject("Main Camera") { tag = "MainCamera" };
        camera.AddComponent<Camera>();
        camera.AddComponent<BlurCamera>();
        Put<Effect>();
    }

    [Fact]
    public void RoleUIShowsTheMainRoleAndFollowsSetMainRole()
    {
        var avatar = LobbyPlayer();
        var ui = Put<RoleUI>();
        Frames();

        // The default main role is role 1.
        Assert.Equal("跑者", Field<Text>(ui, "nameText").text);
        Assert.Equal("M", Field<Text>(ui, "sizeText").text);
        Assert.Equal("3.5", Field<Text>(ui, "speedText").text);
        Assert.Equal("1.5", Field<Text>(ui, "toughnessText").text);
        Assert.Equal("6", Field<Text>(ui, "cooldownText").text);

        Server.SetProperty(avatar, "mainRole", (byte)3);
        Frames();
        Assert.Equal("小個子", Field<Text>(ui, "nameText").text);
        Assert.Equal("S", Field<Text>(ui, "sizeText").text);
        Assert.Equal("4", Field<Text>(ui, "speedText").text);
        Assert.Equal("7", Field<Text>(ui, "cooldownText").text);
        // The icon must be the same sprite object that GameResource gives for role 3.
        Assert.Same(new GameResource(GameResource.Type.Role, 3).Icon, Field<Image>(ui, "imageIcon").sprite);
        Assert.Empty(Engine.Errors);
    }

    /// <summary>The role window as the scene holds it: selections in inspector order 4, 3, 2, 1 and the carousel wired to it.</summary>
    RoleWindow PutRoleWindow()
    {
        LobbyScene();
        var go = new GameObject("RoleWindow");
        // Inactive, so RoleSelections is assigned before the window's Awake.
        go.SetActive(false);
        var window = go.AddComponent<RoleWindow>();
        var selections = new byte[] { 4, 3, 2, 1 }.Select(id =>
        {
            var s = Put<RoleSelection>("Role" + id);
            s.roleId = id;
            return s;
        }).ToArray();
        Engine.SetField(window, "RoleSelections", selections);
        // Every page the carousel settles on reaches the window through OnSelectionChange, which
        // fills the detail texts.
        Field<HorizontalScrollSnap>(window, "RoleScrollSnap").OnSelectionChangeEndEvent.AddListener(window.OnSelectionChange);
        go.SetActive(true);
        Frames();
        return window;
    }

    [Fact]
    public void RoleWindowOrdersUsableRolesFirstAndShowsEach()
    {
        // Role 1 owned, role 3 free; role 3's card formula is read with lv = 1.
        GameData.Spell[7].epCost = "lv*2+3";
        var avatar = LobbyPlayer(("freeRoles", new List<object> { (byte)3 }));
        var window = PutRoleWindow();
        var snap = Field<HorizontalScrollSnap>(window, "RoleScrollSnap");

        var order = Enumerable.Range(0, snap.transform.childCount).Select(i => snap.transform.GetChild(i).GetComponent<RoleSelection>().roleId);
        // Usable roles come first: free role 3, then owned role 1. After them come roles 4 and 2
        // in their inspector order.
        Assert.Equal(new byte[] { 3, 1, 4, 2 }, order);

        // Start goes to the main role.
        Assert.Equal(1, snap.CurrentPage);
        Assert.Equal("跑者", Field<Text>(window, "nameText").text);
        Assert.Equal("3.5", Field<Text>(window, "speedText").text);
        Assert.Equal("6", Field<Text>(window, "cooldownText").text);
        Assert.Equal("閃現", Field<Text>(window, "skillNameText").text);
        Assert.Equal("已擁有", Field<Text>(window, "freeText").text);
        Assert.False(Field<Image>(window, "freeImage").gameObject.activeSelf);

        // Role 3 is free but not owned, so it shows the not-owned text, the free image and the go
        // button.
        snap.GoToScreen(0);
        Assert.Equal("小個子", Field<Text>(window, "nameText").text);
        Assert.Equal("5", Field<Text>(window, "cooldownText").text);
        Assert.Equal("未擁有", Field<Text>(window, "freeText").text);
        Assert.True(Field<Image>(window, "freeImage").gameObject.activeSelf);
        Assert.True(Field<Button>(window, "goButton").gameObject.activeSelf);

        // Role 2 is locked, so its stats read "??", its skill text is replaced, and the go button
        // is hidden.
        snap.GoToScreen(2);
        Assert.Equal("工匠", Field<Text>(window, "nameText").text);
        Assert.Equal("??", Field<Text>(window, "speedText").text);
        Assert.Equal("??", Field<Text>(window, "toughnessText").text);
        Assert.Equal("??", Field<Text>(window, "cooldownText").text);
        Assert.Equal("解鎖後開放", Field<Text>(window, "skillInfoText").text);
        Assert.False(Field<Button>(window, "goButton").gameObject.activeSelf);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void OnUseRoleSendsOnlyForAUsableRoleAndCloses()
    {
        LobbyPlayer(("freeRoles", new List<object> { (byte)3 }));
        var window = PutRoleWindow();
        var snap = Field<HorizontalScrollSnap>(window, "RoleScrollSnap");

        // Page 3 is role 2, which is locked, so no request is sent and the window stays open.
        snap.GoToScreen(3);
        window.OnUseRole();
        Engine.Run(1f);
        Assert.Empty(Calls("reqUseRole"));
        Assert.True(window.gameObject.activeSelf);

        snap.GoToScreen(0);
        window.OnUseRole();
        Engine.Run(1f);
        Assert.Equal((byte)3, Assert.Single(Calls("reqUseRole")).Args[0]);
        // Role 3 is free, so its id is sent and the window is deactivated.
        Assert.False(window.gameObject.activeSelf);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void FreeRoleWindowStepsThroughTheFreeRolesThenCloses()
    {
        var avatar = LobbyPlayer(("freeRoles", new List<object> { (byte)2, (byte)3 }));
        LobbyScene();
        var window = Put<FreeRoleWindow>();
        new GameObject("Window").transform.SetParent(window.transform, false);
        window.Open(avatar.FreeRoles);
        Frames();
        Assert.Same(new GameResource(GameResource.Type.Role, 2).Icon, window.RoleImage.sprite);

        // Each OK shows the next free role after half a second; after the last one the window is
        // destroyed.
        window.OnOkButtonClick();
        Engine.Run(0.5f);
        Assert.Same(new GameResource(GameResource.Type.Role, 3).Icon, window.RoleImage.sprite);
        Assert.True(window != null);

        window.OnOkButtonClick();
        Engine.Run(0.5f);
        Assert.True(window == null);
        // Stepping through the roles leaves the player's FreeRoles list unchanged.
        Assert.Equal(2, avatar.FreeRoles.Count);
        Assert.Empty(Engine.Errors);
    }
}
