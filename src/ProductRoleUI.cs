/*
 * Role slot in the shop whose owned state follows the player's role list rather than a stock
 * count. Start fixes the shop type to Role, draws the slot from the current roles and then
 * subscribes to set_roles so that later changes redraw it. Transaction refuses a role the player
 * already owns, or a purchase with too few coins, before asking the server to trade.
 */
using KBEngine;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ProductRoleUI : ProductUI
{
    [Header("Product Appearance")]
    public Image priceImage;

    [Header("Sprites Prefabs")]
    public Sprite DisableSprite;
    public Sprite SoldOutSprite;
    public Sprite PriceSprite;

    public Role KBRole { get; private set; }

    void Start()
    {
        purchaseType = ShopAvatar.ShopType.Role;
        var lobbyAvatar = KBEngineApp.app.player() as LobbyAvatar;
        SetRolesEvent(lobbyAvatar.Roles);

        KBEngine.Event.registerOut("set_roles", this, "SetRolesEvent");
    }

    private void OnDestroy()
    {
        KBEngine.Event.deregisterOut(this);
    }

    private void SetRolesEvent(List<Role> roles)
    {
        // The slot index is compared with the role's resource id, so each slot's index must equal
        // the id of the role it sells.
        if (roles.Exists(r => r.resource.id == index))
        {
            priceImage.sprite = SoldOutSprite;
            priceText.gameObject.SetActive(false);
        }
        else
        {
            priceImage.sprite = PriceSprite;
            priceText.gameObject.SetActive(true);
        }
    }

    public override void Transaction()
    {
        ShopAvatar shopAvatar = KBEngineApp.app.player() as ShopAvatar;
        LobbyAvatar lobbyAvatar = KBEngineApp.app.player() as LobbyAvatar;

        if (lobbyAvatar.Roles.Exists(r => r.resource.id == index))
            KBEngine.Event.fireOut( "ShowPrompt", "已擁有該角色!");
        else if (lobbyAvatar.Coin < coinPrice)
            KBEngine.Event.fireOut( "ShowPrompt", "金幣不足!");
        else
            shopAvatar.ReqTrade(purchaseType, Convert.ToByte(index));
    }
}
