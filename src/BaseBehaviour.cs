/*
 * Base asset for per-turn behaviours: the default logs, passes the stats through unchanged and
 * returns true so callers continue.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "BaseBehaviour", menuName = "Scriptable Objects/Behaviours/BaseBehaviour")]
public class BaseBehaviour : ScriptableObject
{
    public virtual bool PerformBehaviourAndContinue(ObjectStats objectStats, ObjectConfig objectConfig,
        out ObjectStats modifiedObjectStats)
    {
        Debug.Log("Empty behaviour");
        modifiedObjectStats = objectStats;
        return true;
    }
}
