/*
 * Behaviour that advances an object's state machine by one turn. A Moved object switches to
 * DoingTask. An object in TaskDone or None gets a new target and is set Moving. It changes only
 * behaviourState and target, hands the stats back through the out parameter and always returns
 * true.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "CalculateStateBehaviour", menuName = "Scriptable Objects/Behaviours/CalculateStateBehaviour")]
public class CalculateStateBehaviour : BaseBehaviour
{
    public override bool PerformBehaviourAndContinue(ObjectStats objectStats, ObjectConfig objectConfig,
        out ObjectStats modifiedObjectStats)
    {
        switch (objectStats.behaviourState)
        {
            case BehaviourState.Moved:
                objectStats.behaviourState = BehaviourState.DoingTask;
                break;
            case BehaviourState.TaskDone:
                objectStats = CalculateTarget(objectStats.self, objectStats);
                break;
            case BehaviourState.None:
                objectStats = CalculateTarget(objectStats.self, objectStats);
                break;
            default:
                break;
        }

        modifiedObjectStats = objectStats;
        return true;
    }

    /// <summary>
    /// Targets whichever of work or home is farther from the object, with ties going to home. For
    /// example, work 10 units away and home 4 units away gives work, so an object near one end
    /// heads for the other.
    /// </summary>
    ObjectStats CalculateTarget(Object obj, ObjectStats objectStats)
    {
        Vector3 dis = objectStats.work.transform.position - obj.transform.position;
        float magnitudeDis = dis.magnitude;

        Vector3 hom = objectStats.home.transform.position - obj.transform.position;
        float magnitudeHom = hom.magnitude;

        if (magnitudeDis > magnitudeHom)
        {
            objectStats.target = objectStats.work.transform;
        }
        else
        {
            objectStats.target = objectStats.home.transform;
        }

        objectStats.behaviourState = BehaviourState.Moving;
        return objectStats;
    }
}
