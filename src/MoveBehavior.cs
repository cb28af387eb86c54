/*
 * Holds the node map, the current path and the two timers that pace replanning and facing changes
 * for all move behaviours, with SetStrenth tuning both intervals from a rating.
 */
using AStarAlgorithm;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public abstract class MoveBehavior : MonoBehaviour
{
    protected NodeMap nodeMap = new NodeMap();

    protected List<Node> path;

    protected float pathTimeMax = 0.25f;
    protected float pathTime;
    protected float frontTimeMax = 0.2f;
    protected float frontTime;

    public void SetStrenth(ushort eloPoint)
    {
        if(eloPoint > 500)
        {
            // Above 500 both intervals shrink linearly to their floors at 1500: a rating of 750
            // gives 1.325 and 0.35, and 1500 or more gives 0.25 and 0.2.
            pathTimeMax = 2.4f - Mathf.Min(1, eloPoint / 1500f) * 2.15f;
            frontTimeMax = 0.5f - Mathf.Min(1, eloPoint / 1500f) * 0.3f;
        }
        else
        {
            pathTimeMax = 2.4f;
            frontTimeMax = 0.5f;
        }
    }

    protected abstract List<Node> FindPath();
    protected abstract void ChangeFront(byte front);
}
