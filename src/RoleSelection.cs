/*
 * Holds a role id and its image. RoleResource builds a new role GameResource from the id on each
 * read.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using KBEngine;

public class RoleSelection : MonoBehaviour
{
	public GameResource RoleResource
	{
		get
		{
			return new GameResource(GameResource.Type.Role, roleId);
		}
	}
	public Image RoleImage;
	public byte roleId;
}
