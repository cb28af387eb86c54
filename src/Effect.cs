/*
 * Spawns visual and audio effects through the static Instance, which persists across scenes. The
 * often-used effects (clock, text prompt, start, white start, clound, audio) each come from a
 * Pool, parented under this object. The Create methods take an instance from the pool and start
 * its tween, particle system or sound, and Reclaim or DelayReclaim hands it back for reuse. Other
 * effects are instantiated and destroyed on a timer. The component also handles the engine's
 * "ShowPrompt" event and deregisters on destroy.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;

public class Effect : MonoBehaviour
{
    public static Effect Instance;

    /// <summary>
    /// Values index promptSprites, so the sprite order must match the enum.
    /// </summary>
    public enum PromptType
    {
        Die = 0
    }

    public Sprite[] promptSprites;
    public GameObject promptPrefab;
    public GameObject itemParticlePrefab;
    public GameObject DiePrefab;
    public GameObject ClockPrefab;
    public GameObject TextPromptPrefab;
    public GameObject StartPrefab;
    public GameObject CloundPrefab;
    public GameObject WhiteStartPrefab;
    public GameObject AudioPrefab;

    /// <summary>
    /// Caches prefabs loaded by getPrefab, keyed by resource name.
    /// </summary>
    private Dictionary<string, GameObject> prefabPool = new Dictionary<string, GameObject>();

    private Pool _clockPool;
    private Pool _textPromptPool;
    private Pool _startPool;
    private Pool _cloundPool;
    private Pool _whiteStartPool;
    private Pool _audioPool;

    private void Awake()
    {
        DontDestroyOnLoad(this.gameObject);
        Instance = this;

        // All prefabs must be assigned before Awake; pooled instances are parented under this
        // object, so they survive scene loads along with it.
        _clockPool = new Pool(ClockPrefab, this.transform);
        _textPromptPool = new Pool(TextPromptPrefab, this.transform);
        _startPool = new Pool(StartPrefab, this.transform);
        _cloundPool = new Pool(CloundPrefab, this.transform);
        _whiteStartPool = new Pool(WhiteStartPrefab, this.transform);
        _audioPool = new Pool(AudioPrefab, this.transform);

        KBEngine.Event.registerOut("ShowPrompt", this, "ShowPrompt");
    }

    private void OnDestroy()
    {
        KBEngine.Event.deregisterOut(this);
    }

    /// <summary>
    /// Shows a prompt text fired by the windows, the shop and the tiles at the centre of the main
    /// camera's view.
    /// </summary>
    private void ShowPrompt(string prompt)
    {
        // The camera position with z forced to 0 places the prompt on the z = 0 plane; without a
        // main camera it falls back to the origin.
        var position = Camera.main != null ? Camera.main.transform.position : Vector3.zero;
        position.z = 0;
        CreatePrompt(prompt, position);
    }

    /// <summary>
    /// Only successful loads are cached, so a missing resource is looked up again on every call and
    /// returns null.
    /// </summary>
    private GameObject getPrefab(string key)
    {
        GameObject go = null;
        if (prefabPool.ContainsKey(key))
        {
            go = prefabPool[key];
        }
        else
        {
            go = Resources.Load<GameObject>("Effect/Prefabs/" + key);
            if (go != null)
            {
                prefabPool[key] = go;
            }
        }
        return go;
    }

    public void CreatePrompt(PromptType type, Vector3 position, Transform parent = null)
    {
        var promptInstation = Instantiate(promptPrefab).transform;
        if (parent != null)
        {
            promptInstation.SetParent(parent);
        }
        promptInstation.position = position;
        promptInstation.Find("Sprite").GetComponent<SpriteRenderer>().sprite = promptSprites[(int)type];
        promptInstation.GetComponent<Animator>().SetTrigger("Active");
        // The prompt is destroyed after 2.3 seconds whatever state its animation is in.
        Destroy(promptInstation.gameObject, 2.3f);
    }

    public void CreateItemParticle(Vector3 position)
    {
        var itemPariticlerInstation = Instantiate(itemParticlePrefab).transform;
        itemPariticlerInstation.position = position;
        Destroy(itemPariticlerInstation.gameObject, 2f);
    }

    public void CreateTriggerEffect(KBEngine.GameResource resource, Vector3 position, Transform parent = null)
    {
        // Rises 1 unit over 0.2 s, then after a 0.6 s delay shrinks to zero over 0.42 s and is
        // destroyed, about 1.02 s after creation.
        var gameObject = new GameObject("TriggerEffect", typeof(SpriteRenderer), typeof(Animator));
        var transform = gameObject.transform;
        if (parent != null)
        {
            transform.SetParent(parent);
        }
        transform.position = position;
        transform.DOMoveY(position.y + 1f, 0.2f);
        var animator = transform.GetComponent<Animator>();
        animator.runtimeAnimatorController = resource.Load<RuntimeAnimatorController>("TriggerEffect");
        transform.DOScale(0f, 0.42f).SetDelay(0.6f).SetEase(Ease.InBack).OnComplete(() =>
        {
            Destroy(transform.gameObject);
        });
    }

    /// <summary>
    /// Routing is by name: Pool.CreateObject names each instance after its prefab, so an object
    /// renamed or carrying a "(Clone)" suffix matches no pool and is left as it is.
    /// </summary>
    public void Reclaim(GameObject gameObject)
    {
        if (gameObject.name == ClockPrefab.name)
        {
            _clockPool.ReclaimObject(gameObject);
        }
        if (gameObject.name == TextPromptPrefab.name)
        {
            _textPromptPool.ReclaimObject(gameObject);
        }
        if (gameObject.name == StartPrefab.name)
        {
            _startPool.ReclaimObject(gameObject);
        }
        if (gameObject.name == CloundPrefab.name)
        {
            _cloundPool.ReclaimObject(gameObject);
        }
        if (gameObject.name == WhiteStartPrefab.name)
        {
            _whiteStartPool.ReclaimObject(gameObject);
        }
        if (gameObject.name == AudioPrefab.name)
        {
            _audioPool.ReclaimObject(gameObject);
        }
    }

    public void CreateClock(float second, Vector3 position)
    {
        var clock = _clockPool.CreateObject(position);
        clock.GetComponent<Effect_Clock>().SetClock(second);
    }

    public void CreatePrompt(string prompt, Vector3 position)
    {
        var promptObject = _textPromptPool.CreateObject(position);
        var promptText = promptObject.GetComponent<Text>();
        promptText.text = prompt;

        // A reused text may still have tweens and zero alpha from its last fade, so tweens are
        // killed and alpha is reset to 1. The text stays visible for 1.5 s, fades over 0.2 s, and
        // is reclaimed at 1.7 s.
        promptText.DOKill();
        var color = promptText.color;
        color.a = 1;
        promptText.color = color;
        promptText.DOFade(0f, 0.2f).SetEase(Ease.OutCubic).SetDelay(1.5f).OnComplete(() =>
        {
            Reclaim(promptObject);
        });

        promptObject.transform.DOKill();
        promptObject.transform.DOScale(new Vector3(0.005f, 0.005f, 0), 1f).SetEase(Ease.OutElastic);
        promptObject.transform.DOMoveY(promptObject.transform.position.y + 0.3f, 2f).SetEase(Ease.OutCubic);
    }

    public void CreateStart(Vector3 position)
    {
        var startObject = _startPool.CreateObject(position);
        startObject.GetComponent<ParticleSystem>().Play();
        // The object is reclaimed after the particle system's main duration and deactivated at
        // that point.
        StartCoroutine(DelayReclaim(startObject, _startPool, startObject.GetComponent<ParticleSystem>().main.duration));
    }

    public void CreateWhiteStart(Vector3 position)
    {
        var startObject = _whiteStartPool.CreateObject(position);
        startObject.GetComponent<ParticleSystem>().Play();
        StartCoroutine(DelayReclaim(startObject, _whiteStartPool, startObject.GetComponent<ParticleSystem>().main.duration));
    }

    public void CreateClound(Vector3 position)
    {
        var cloudObject = _cloundPool.CreateObject(position);
        cloudObject.GetComponent<ParticleSystem>().Play();
        StartCoroutine(DelayReclaim(cloudObject, _cloundPool, cloudObject.GetComponent<ParticleSystem>().main.duration));
    }

    public void CreateAudio(AudioClip clip, Vector3 position)
    {
        CreateAudio(clip,1f,position);
    }

    public void CreateAudio(AudioClip clip,float volume,Vector3 position)
    {
        var audioObject = _audioPool.CreateObject(position);
        var audio = audioObject.GetComponent<AudioSource>();
        audio.clip = clip;
        audio.volume = volume;
        audio.Play();
        // Reclaimed once the clip's length has elapsed.
        StartCoroutine(DelayReclaim(audioObject, _audioPool, audio.clip.length));
    }

    /// <summary>
    /// A coroutine runs synchronously until its first yield, so with a delay of 0 or less the
    /// reclaim happens inside StartCoroutine itself. A null pool destroys the object instead of
    /// reclaiming it.
    /// </summary>
    public IEnumerator DelayReclaim(GameObject gameObject, Pool pool, float delay)
    {
        if (delay > 0)
        {
            yield return new WaitForSeconds(delay);
        }
        if (pool == null)
        {
            Destroy(gameObject);
        }
        else
        {
            pool.ReclaimObject(gameObject);
        }
    }

}

/// <summary>
/// Keeps inactive instances of one prefab in a FIFO queue; CreateObject reuses the oldest and
/// instantiates only when the queue is empty.
/// </summary>
public class Pool
{
    private GameObject _prefab;
    private Transform _parent;
    private Queue<GameObject> _objects = new Queue<GameObject>();

    public Pool(GameObject prefab, Transform parent)
    {
        _prefab = prefab;
        _parent = parent;
    }

    public GameObject CreateObject(Vector3 position)
    {
        GameObject instance = null;
        if (_objects.Count > 0)
        {
            instance = _objects.Dequeue();
        }
        else
        {
            instance = GameObject.Instantiate(_prefab);
            instance.name = _prefab.name;
            instance.transform.SetParent(_parent);
        }
        // Scale and rotation are reset on every reuse because earlier tweens may have changed
        // them; the position is set in world space.
        instance.transform.localScale = _prefab.transform.localScale;
        instance.transform.localEulerAngles = new Vector3(0, 0, 0);
        instance.transform.position = position;
        instance.SetActive(true);
        return instance;
    }

    public void ReclaimObject(GameObject gameObject)
    {
        gameObject.SetActive(false);
        _objects.Enqueue(gameObject);
    }
}
