/*
 * Reads and writes a top-level JSON array by wrapping it in an object with an Items field, because
 * Unity's JsonUtility only handles objects at the top level.
 */
using System;
using UnityEngine;

public static class JsonHelper
{
    [Serializable]
    private class Wrapper<T>
    {
        public T[] Items;
    }

    public static T[] FromJson<T>(string jsonStr)
    {
        string json = "{\"Items\":" + jsonStr + "}";
        Wrapper<T> wrapper = JsonUtility.FromJson<Wrapper<T>>(json);
        return wrapper.Items;
    }

    public static string ToJson<T>(T[] array)
    {
        Wrapper<T> wrapper = new Wrapper<T>();
        wrapper.Items = array;
        return JsonUtility.ToJson(wrapper);
    }
}
