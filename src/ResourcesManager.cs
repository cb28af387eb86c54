using UnityEngine;

/// <summary>
/// Loads a game resource by its path under Resources; GameResource asks it first when one is set.
/// </summary>
public class ResourcesManager
{
    public T GetResource<T>(string path) where T : Object
    {
        return Resources.Load<T>(path);
    }
}
