/*
 * Movement behaviour that steps an object one BaseMoveSpeed length along moveDir each turn, asking
 * Handler whether the spot is free unless collisions are ignored. When the step is blocked, it
 * fans out over side angles and widens the fan with each failed turn. On success it re-aims at the
 * target or marks arrival. The attempt counter and scanDir kept in the stats carry the search
 * across turns.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "MoveBehaviour", menuName = "Scriptable Objects/Behaviours/MoveBehaviour")]
public class MoveBehaviour : BaseBehaviour
{
    [SerializeField]
    private bool ignoreCollision;

    /// <summary>
    /// Caps how far the fan widens and sets the wrap period of the attempt counter, which cycles
    /// through 0 to 23.
    /// </summary>
    private const int maxScanAngle = 12;

    public override bool PerformBehaviourAndContinue(ObjectStats objectStats, ObjectConfig objectConfig,
        out ObjectStats modifiedObjectStats)
    {
        bool methodSuccess = false;
        
        if (ignoreCollision)
        {
            // Always move
            objectStats.position = GetPos(objectStats, objectConfig);
            objectStats.self.transform.position = objectStats.position;
            methodSuccess = true;
        }
        else if (Handler.Instance.CheckPositionAvailable(objectStats.self, GetPos(objectStats, objectConfig)))
        {
            objectStats.position = GetPos(objectStats, objectConfig);
            objectStats.self.transform.position = objectStats.position;
            methodSuccess = true;
        }
        else
        {
            // Move failed. Scan for a new free space or find a way around
            bool verticalAngle = false;
            // Every other attempt tilts vertically; the rest try side angles in the plane.
            if (objectStats.currentStateAttempts % 2 == 0)
            {
                verticalAngle = true;
            }

            // The loop covers i from -(2 + n) to 2 + n, skipping 0, where n is the attempt count
            // clamped to 0..12 and each step of i is an 18-degree turn. With n = 0 it tries -36,
            // -18, 18 and 36 degrees; n = 1 adds -54 and 54. The first free candidate wins.
            for (int i = -2 - Mathf.Clamp(objectStats.currentStateAttempts, 0, maxScanAngle); i < 3 + Mathf.Clamp(objectStats.currentStateAttempts, 0, maxScanAngle); i++)
            {
                if (i == 0)
                {
                    continue;
                }
                else
                {
                    float sideDir = 18 * i;
                    float vertDir = 0;
                    if (verticalAngle)
                    {
                        // A 90-degree pitch is added on top of the side turn, and GetMoveValue
                        // picks its sign from scanDir.
                        vertDir = 90;
                    }

                    if (Handler.Instance.CheckPositionAvailable(objectStats.self, GetPos(objectStats, objectConfig, sideDir, vertDir)))
                    {
                        objectStats.position = GetPos(objectStats, objectConfig, sideDir, vertDir);
                        objectStats.self.transform.position = objectStats.position;

                        methodSuccess = true;
                        break;
                    }
                }
            }
        }

        if (methodSuccess)
        {
            Vector3 dis = objectStats.target.position - objectStats.position;
            float magnitude = dis.magnitude;
            // Arrival means the step ended within the sum of both collision radii, which needs the
            // target to carry an Object component.
            if (magnitude <= (objectStats.collRadius + objectStats.target.GetComponent<Object>().ObjectStats.collRadius))
            {
                objectStats.behaviourState = BehaviourState.Moved;
            }
            else
            {
                Vector3 dir = dis / magnitude;
                objectStats.moveDir = dir;
                objectStats.self.transform.LookAt(objectStats.target.position);
            }
            objectStats.currentStateAttempts = 0;
        }
        else
        {
            // A failed turn bumps the counter modulo 24, and each time it lands on 12 or wraps to
            // 0 the vertical scan direction flips. For example, a failure at attempt 11 makes 12
            // and reverses scanDir.
            objectStats.currentStateAttempts = (objectStats.currentStateAttempts + 1) % (maxScanAngle * 2);


            if (objectStats.currentStateAttempts % (maxScanAngle) == 0)
            {
                objectStats.scanDir *= -1;
            }
        }
        

        modifiedObjectStats = objectStats;
        return true;
    }

    private Vector3 GetPos(ObjectStats objectStats, ObjectConfig objectConfig)
    {
        return objectStats.position + GetMoveValue(objectStats, objectConfig);
    }

    private Vector3 GetPos(ObjectStats objectStats, ObjectConfig objectConfig, float sideDir, float vertDir)
    {
        return objectStats.position + GetMoveValue(objectStats, objectConfig, sideDir, vertDir);
    }

    private Vector3 GetMoveValue(ObjectStats objectStats, ObjectConfig objectConfig)
    {
        return objectStats.moveDir * objectConfig.BaseMoveSpeed;
    }

    /// <summary>
    /// Rotates the unit moveDir before scaling, so every candidate step is as long as a straight
    /// step.
    /// </summary>
    private Vector3 GetMoveValue(ObjectStats objectStats, ObjectConfig objectConfig, float sideDir, float vertDir)
    {
        Vector3 val = objectStats.moveDir;
        if (vertDir == 90)
        {            
            if (objectStats.scanDir > 0)
            {
                val = Quaternion.Euler(vertDir, sideDir, 0) * val;
            }
            else
            {
                val = Quaternion.Euler(-vertDir, sideDir, 0) * val;
            }            
        }
        else
        {
            val = Quaternion.Euler(0, sideDir, 0) * val;
        }
        return val * objectConfig.BaseMoveSpeed;
    }
}
