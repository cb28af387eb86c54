/*
 * Client-side effects for several card spells. Each Cast override acts only when the caster is a
 * GameAvatar. It finds what the spell touches with the isometric toolkit's sphere or ray queries
 * and crashes hit tiles locally. It reports hits to the server through the avatar's ReqCastSpell
 * as a small JSON object whose "type" field says what was hit. Spell_7 also moves the caster's
 * view to a blink target and reports the new position with UpdatePlayer.
 */
using UnityEngine;
using KBEngine;
using LitJson;
using DG.Tweening;
using Assets.UltimateIsometricToolkit.Scripts.physics;

namespace KBEngine
{
    public class Spell_4 : Spell
    {
        public Spell_4()
        {
        }

        public override void Cast(UnityEngine.Vector3 position)
        {
            if(Caster is GameAvatar)
            {
                Cast((Caster as GameAvatar),position);
            }
        }

        public void Cast(GameAvatar avatar,Vector3 position)
        {
            Vector3 ft = Vector3.forward;
            switch (avatar.View.Front)
            {
                case 0:
                    ft = Vector3.left;
                    break;
                case 1:
                    ft = Vector3.back;
                    break;
                case 2:
                    ft = Vector3.right;
                    break;
                case 3:
                    ft = Vector3.forward;
                    break;
                default:
                    break;
            }
            // Radius 1.5 below stage 2 and 2.5 from stage 2 on.
            float distance = 1.5f;
            if (Stage >= 2)
                distance += 1;
            // The sphere is centred on the avatar's own current position with that radius.
            IsoRaycastHit[] hits = Assets.UltimateIsometricToolkit.Scripts.physics.IsoPhysics.SphereCastAll(avatar.View.NowIsoPosition,distance , Vector3.up, float.PositiveInfinity, -5);
            for (int i = 0; i < hits.Length; i++)
            {
                switch (hits[i].Collider.tag)
                {
                    
                    // Items are reported by entity id with type 1 and are not changed locally.
                    case "Item":
                        

                        ItemView item = hits[i].Collider.GetComponent<ItemView>();
                        JsonData result = new JsonData();
                        result["type"] = 1;
                        result["id"] = item.entity.id;
                        avatar.ReqCastSpell(this, result.ToJson());
                        break;
                    case "Tiles":
                        // Only tiles carrying a CrashableTile are affected; other tile hits fall
                        // through.
                        CrashableTile tile = hits[i].IsoTransform.GetComponent<CrashableTile>();
                        if (tile != null)
                        {
                            // The tile is crashed on this client at once, then reported with type
                            // 2, its container id and its x and z cut to int.
                            tile.Crash();
                            JsonData tileResult = new JsonData();
                            tileResult["type"] = 2;
                            tileResult["id"] = tile.tileContainer.id;
                            tileResult["x"] = (int)tile.x;
                            tileResult["z"] = (int)tile.z;
                            avatar.ReqCastSpell(this, tileResult.ToJson());
                        }
                        break;
                    default:
                        break;
                }
            }
        }
    }
    public class Spell_5 : Spell
    {
        public Spell_5()
        {
        }
       
        /// <summary>
        /// Spawns the particle prefab 1.5 units ahead of the caster in its facing direction, the
        /// same point Cast uses as its sphere centre, converting iso to Unity space for the
        /// transform.
        /// </summary>
        public override void Render(Vector3 position)
        {
            GameAvatar avatar = Caster as GameAvatar;
            switch (avatar.View.Front)
            {
                case 0:
                    position.z += 1.5f;
                    break;
                case 1:
                    position.x -= 1.5f;
                    break;
                case 2:
                    position.z -= 1.5f;
                    break;
                case 3:
                    position.x += 1.5f;
                    break;

                default:
                    break;
            }
            GameObject prefab = Resources.Load<GameObject>("GameResource/Item/1/Particle");
            GameObject instance = GameObject.Instantiate(prefab);
            instance.transform.position = Assets.UltimateIsometricToolkit.Scripts.Utils.Isometric.IsoToUnitySpace(Caster.View.iso.Position + Caster.View.Forward * 1.5f);
            instance.GetComponent<ParticleSystem>().Play();
        }

        public override void Cast(UnityEngine.Vector3 position)
        {
            if (Caster is GameAvatar)
            {
                GameAvatar avatar = Caster as GameAvatar;
                float distance = 1.5f;
                // Here the sphere is centred 1.5 units ahead in the facing direction, so with
                // radius 1.5 it reaches from the caster's own spot out to 3 units.
                IsoRaycastHit[] hits = Assets.UltimateIsometricToolkit.Scripts.physics.IsoPhysics.SphereCastAll(Caster.View.iso.Position + Caster.View.Forward * 1.5f, distance, Vector3.up, float.PositiveInfinity, -5);
                for (int i = 0; i < hits.Length; i++)
                {
                    switch (hits[i].Collider.tag)
                    {
                        case "GameAvatar":
                            // Hit avatars are resolved through their GameAvatarUnit; the identity
                            // check skips the caster's own collider.
                            GameAvatar targetAvatar = hits[i].IsoTransform.GetComponent<GameAvatarUnit>().entity;
                            if (Caster != targetAvatar)
                            {
                                JsonData result = new JsonData();
                                result["type"] = 0;
                                result["id"] = targetAvatar.id;
                                avatar.ReqCastSpell(this, result.ToJson());
                            }
                            break;
                        case "Tiles":
                            CrashableTile tile = hits[i].IsoTransform.GetComponent<CrashableTile>();
                            if (tile != null)
                            {
                                // Tile payloads here differ from Spell_4's: type 1, x and z sent
                                // as strings, and no container id.
                                JsonData tileResult = new JsonData();
                                tileResult["type"] = 1;
                                tileResult["x"] = tile.x.ToString();
                                tileResult["z"] = tile.z.ToString();
                                tile.Crash();
                                avatar.ReqCastSpell(this, tileResult.ToJson());
                            }
                            break;
                        default:
                            break;
                    }
                    

                }
            }
        }
    }
    public class Spell_6 : Spell
    {
        public Spell_6()
        {
        }
    }
    public class Spell_7 : Spell
    {
        public Spell_7()
        {
        }

        /// <summary>
        /// Blinks up to 3 units forward. The target is chosen first, and Chop hits everything on
        /// the way while the view still stands at its start. Then the view jumps, any running tween
        /// on the animator is killed and its local offset zeroed so the sprite sits on the new iso
        /// position. The new position and facing are then sent with UpdatePlayer.
        /// </summary>
        public override void Cast(UnityEngine.Vector3 position)
        {
            if (Caster is GameAvatar)
            {
                GameAvatar avatar = Caster as GameAvatar;
                View view = avatar.View;

                Vector3 blinkPosition = GetBlinkPosition(avatar.View.Front, 3);
                Chop(blinkPosition);
                view.iso.Position = blinkPosition;
                view.animator.transform.DOKill();
                view.animator.transform.localPosition = Vector3.zero;
                avatar.UpdatePlayer(view.isActive, blinkPosition, view.Front);
            }
        }

        /// <summary>
        /// Raycasts from the current position toward the target and 0.5 past it, so a 3 unit blink
        /// casts 3.5 units. It reports items as type 1 and other avatars as type 0; tiles on the
        /// path are only crashed locally and not reported.
        /// </summary>
        public void Chop(Vector3 position)
        {
            GameAvatar avatar = Caster as GameAvatar;
            View view = avatar.View;
            Vector3 direction = position - view.NowIsoPosition;
            Ray ray = new Ray(view.NowIsoPosition, direction);
            IsoRaycastHit[] hits = Assets.UltimateIsometricToolkit.Scripts.physics.IsoPhysics.RaycastAll(ray, Vector3.Distance(view.NowIsoPosition, position) + 0.5f, -5);
            for (int i = 0; i < hits.Length ; i++)
            {
                IsoRaycastHit hit = hits[i];
                switch (hits[i].IsoTransform.tag)
                {
                    case "Item":
                        ItemView item = hit.Collider.GetComponent<ItemView>();
                        JsonData result = new JsonData();
                        result["type"] = 1;
                        result["id"] = item.entity.id;
                        avatar.ReqCastSpell(this, result.ToJson());
                        break;
                    case "Tiles":
                        CrashableTile tile = hit.Collider.GetComponent<CrashableTile>();
                        if (tile != null)
                        {
                            tile.Crash();
                        }
                        break;
                    case "GameAvatar":
                        GameAvatar targetAvatar = hits[i].IsoTransform.GetComponent<GameAvatarUnit>().entity;
                        if (Caster != targetAvatar)
                        {
                            JsonData avatarResult = new JsonData();
                            avatarResult["type"] = 0;
                            avatarResult["id"] = targetAvatar.id;
                            avatar.ReqCastSpell(this, avatarResult.ToJson());
                        }
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Searches from the farthest step back toward the caster and returns the first offset
        /// whose coordinate is walkable or whose max cost is 126. With length 3 and facing 0 it
        /// tries +3, +2, +1 and then 0 along forward. If none qualifies, the loop ends on step 0,
        /// the start position, which is also the result for an unknown facing.
        /// </summary>
        private Vector3 GetBlinkPosition(int front, int length)
        {
            Vector3 beginPosition = Caster.View.NowIsoPosition;
            Vector3 endPosition = beginPosition;
            for (int i = length; i >= 0; i--)
            {
                switch (front)
                {
                    case 0:
                        endPosition = beginPosition + Vector3.forward * i;
                        break;
                    case 1:
                        endPosition = beginPosition + Vector3.left * i;
                        break;
                    case 2:
                        endPosition = beginPosition + Vector3.back * i;
                        break;
                    case 3:
                        endPosition = beginPosition + Vector3.right * i;
                        break;
                    default:
                        break;
                }
                Vector2 coodinate = new Vector2(endPosition.x, endPosition.z);
                if (TilesMap.IsCoodinateWalkable(coodinate) || TilesMap.GetMaxCost(coodinate) == 126)
                    break;
            }
            return endPosition;
        }
    }
}
