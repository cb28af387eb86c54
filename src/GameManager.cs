using System;
using System.Linq;
using UnityEngine;
using KBEngine;
using LitJson;

/// <summary>
/// Conductor of the match scene: builds the board and starts the timer from the player's GameBar,
/// gives each entity in the world its view, passes the entities' events on to their views and starts
/// the game once the bar's start time is reached.
/// </summary>
public class GameManager : MonoBehaviour
{
    /// <summary>
    /// True from the GameBar's start time until the match scene goes.
    /// </summary>
    public static bool IsGameStart { get; private set; }

    /// <summary>
    /// Views are made from these, by adding the view component that fits the entity.
    /// </summary>
    public GameObject avatarPrefab, itemPrefab, coinPrefab;

    /// <summary>
    /// The score panel, shown when the server sends the results.
    /// </summary>
    [SerializeField]
    Score.Score score;

    GameBar gamebar;

    void Awake()
    {
        IsGameStart = false;
        foreach (string name in new string[] { "onEnterWorld", "onLeaveWorld", "set_position", "AddState", "RemoveState", "set_value",
            "set_front", "set_ActiveTime", "onEmoji", "set_hasTreasure", "OnPrompt", "showScore" })
        {
            KBEngine.Event.registerOut(name, this, name);
        }
    }

    void Start()
    {
        gamebar = (KBEngineApp.app.player() as GameAvatar).Gamebar;
        FindObjectOfType<BoardManager>().Initialization(gamebar);
        FindObjectOfType<GameTimer>().SetGameStartTime(gamebar.StartTime);
        // Entities made before this scene, the player's own avatar among them, get their views now.
        foreach (Entity entity in KBEngineApp.app.entities.Values.ToList())
        {
            onEnterWorld(entity);
        }
    }

    void Update()
    {
        if (!IsGameStart && ServerTime.Tick >= gamebar.StartTime)
        {
            IsGameStart = true;
            KBEngine.Event.fireOut("OnGameStart");
        }
    }

    void OnDestroy()
    {
        IsGameStart = false;
        KBEngine.Event.deregisterOut(this);
    }

    void onEnterWorld(Entity entity)
    {
        // An entity has one view; those met both here and in Start are made once.
        if (entity.renderObj != null)
        {
            return;
        }
        Type type = null;
        GameObject prefab = null;
        switch (entity.className)
        {
            case "GameAvatar":
                type = typeof(GameAvatarUnit);
                prefab = avatarPrefab;
                break;
            case "Item":
                // Looked up by name like the tiles: tid 9 takes KBEngine.Item_9.
                type = Type.GetType("KBEngine.Item_" + (entity as Item).Tid);
                prefab = itemPrefab;
                break;
            case "Coin":
                type = typeof(CoinUnit);
                prefab = coinPrefab;
                break;
        }
        if (type == null)
        {
            return;
        }
        GameObject instance = Instantiate(prefab);
        instance.name = entity.ToString();
        // The triggers and casts tell avatars and items apart by tag.
        if (entity.className != "Coin")
        {
            instance.tag = entity.className;
        }
        View view = instance.AddComponent(type) as View;
        entity.renderObj = instance;
        view.entity = entity as GameEntity;
        // A view that enters while waiting to come back shows so at once; one whose time has passed is activated.
        if (entity.getDefinedProperty("ActiveTime") != null)
        {
            set_ActiveTime(view.entity);
        }
        var avatar = entity as GameAvatar;
        if (avatar != null)
        {
            // Its states were added before it had a view to enable them on, so its box is made anew.
            avatar.stateBox = null;
            avatar.set_state(null);
            KBEngine.Event.fireOut("OnGameAvatarJoin", entity);
        }
    }

    void onLeaveWorld(Entity entity)
    {
        if (entity.renderObj != null)
        {
            Destroy((GameObject)entity.renderObj);
            entity.renderObj = null;
        }
    }

    /// <summary>
    /// Views follow the server; the player's own steering writes its entity's position without raising this.
    /// </summary>
    void set_position(Entity entity)
    {
        var view = (entity as GameEntity)?.View;
        if (view != null)
        {
            view.iso.Position = entity.position;
        }
    }

    /// <summary>
    /// A state waits for its entity's view, whose making rebuilds the box.
    /// </summary>
    void AddState(IStateEntity entity, State state)
    {
        if ((entity as GameEntity).View != null)
        {
            state.Enable();
        }
    }

    void RemoveState(IStateEntity entity, State state)
    {
        if ((entity as GameEntity).View != null)
        {
            state.Disable();
        }
    }

    void set_value(Item item, JsonData old)
    {
        var view = item.View as ItemView;
        if (view != null)
        {
            view.UpdateValue(old);
        }
    }

    /// <summary>
    /// The player turns on this client, so only the others take the server's front.
    /// </summary>
    void set_front(GameEntity entity)
    {
        if (!entity.isPlayer() && entity.View != null)
        {
            entity.View.Front = entity.Front;
        }
    }

    /// <summary>
    /// Hides the view until ActiveTime, with a clock over it for the wait; a time passed shows it.
    /// </summary>
    void set_ActiveTime(GameEntity entity)
    {
        var view = entity.View;
        if (view != null)
        {
            float second = Convert.ToSingle(entity.ActiveTime - ServerTime.Tick);
            if (second > 0)
            {
                Effect.Instance.CreateClock(second, view.transform.position);
            }
            view.SetActive(second);
        }
    }

    void onEmoji(GameAvatar avatar, byte value)
    {
        if (avatar.View != null)
        {
            avatar.View.SetEmoji(value);
        }
    }

    void set_hasTreasure(GameAvatar avatar)
    {
        if (avatar.View != null)
        {
            avatar.View.HasCrown = avatar.hasTreasure;
        }
    }

    void OnPrompt(GameAvatar avatar, byte opCode)
    {
        if (avatar.View != null)
        {
            Effect.Instance.CreatePrompt((Effect.PromptType)opCode, avatar.View.transform.position);
        }
    }

    void showScore(string json)
    {
        score.gameObject.SetActive(true);
        score.SetContent(json);
    }
}
