/*
 * Runs the per-frame loop for a behaviour bound to a View component. It replans through FindPath
 * each time pathTime passes its limit, steers toward the first node of the path, and passes a
 * facing to FrontHandle, which sends it through ChangeFront only after frontTime passes its limit.
 */
using AStarAlgorithm;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

public abstract class MoveBehavior<T> : MoveBehavior where T : View
{
    public T Unit
    {
        get; private set;
    }

    protected virtual void Start()
    {
        Unit = GetComponent<T>();
    }

    void Update()
    {
        pathTime += Time.deltaTime;
        frontTime += Time.deltaTime;
        if (pathTime > pathTimeMax)
        {
            path = FindPath();
            pathTime = 0;
        }

        // The first node of a fresh path is the unit's own tile, so it is dropped on arrival and
        // the unit keeps its current next tile until the following node becomes the target.
        Vector2 nextCoordinate = Unit.NextCoodinate;
        if (path != null && path.Count != 0)
        {
            if (Unit.NowCoodinate == path.First().coordinate)
            {
                nextCoordinate = Unit.NextCoodinate;
                path.Remove(path.First());
            }
            else
            {
                nextCoordinate = path.First().coordinate;
            }
        }

        byte front = TilesMap.GetFront(Unit.NowCoodinate, nextCoordinate);

        FrontHandle(front);
    }

    protected virtual void FrontHandle(byte front)
    {
        if (frontTime > frontTimeMax)
        {
            // The timer restarts only on a direction change, so once the interval has passed an
            // unchanged facing is sent again every frame until it changes.
            if (front != Unit.Front)
            {
                frontTime = 0;
            }

            ChangeFront(front);
        }
    }
}
