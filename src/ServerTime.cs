/*
 * Estimates the current server time by adding the local seconds elapsed since the last SetTime to
 * the server value recorded then.
 */
using UnityEngine;
using System;

public class ServerTime : MonoBehaviour
{
    static double serverTime;

    static DateTime _recordTime;

    public static double Tick
    {
        get
        {
            return serverTime + (DateTime.Now - _recordTime).TotalSeconds;
        }
    }

    void Update()
    {

    }

    public static void SetTime(double serverTime)
    {
        _recordTime = DateTime.Now;
        ServerTime.serverTime = serverTime;
    }
}
