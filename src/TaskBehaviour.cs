/*
 * Runs one step of an object's current task per call. PerformBehaviourAndContinue picks a handler
 * by TaskType; the handler edits the passed ObjectStats and returns it, and the boolean result
 * says whether to run the same behaviour again. Most handlers count calls in taskTurnsDone to pace
 * work against ObjectConfig.TaskTurns or their own countdowns. They set behaviourState to Moving,
 * DoingTask, TaskDone or Inactive to steer the caller, and act through Handler.Instance or
 * components on self and target.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "TaskBehaviour", menuName = "Scriptable Objects/Behaviours/TaskBehaviour")]
public class TaskBehaviour : BaseBehaviour
{
    /// <summary>
    /// Set per asset, so each asset performs this one task.
    /// </summary>
    [field: SerializeField] public TaskType TaskType { get; private set; }

    /// <summary>
    /// Callers must use modifiedObjectStats, since the handlers return their edits there. Buy stops
    /// at once, unhandled types log and keep going, and SetInactive only marks the task done.
    /// </summary>
    public override bool PerformBehaviourAndContinue(ObjectStats objectStats, ObjectConfig objectConfig, out ObjectStats modifiedObjectStats)
    {
        bool continueThisBehaviour = true;
        switch (TaskType)
        {
            case TaskType.ReturnProbing:
                modifiedObjectStats = ReturnProbingTask(objectStats, out continueThisBehaviour);
                break;
            case TaskType.SendOutScanProbes:
                modifiedObjectStats = SendOutScanProbesTask(objectStats, objectConfig, out continueThisBehaviour);
                break;
            case TaskType.ScanForObject:
                modifiedObjectStats = ScanForObjectTask(objectStats, out continueThisBehaviour);
                break;
            case TaskType.Gather:
                modifiedObjectStats = GatherTask(objectStats, objectConfig, out continueThisBehaviour);
                break;
            case TaskType.Trade:
                modifiedObjectStats = TradeTask(objectStats, out continueThisBehaviour);
                break;
            case TaskType.Buy:
                Debug.Log(TaskType + " Not implemented yet");
                continueThisBehaviour = false;
                modifiedObjectStats = objectStats;
                break;
            case TaskType.Produce:
                modifiedObjectStats = ProduceTask(objectStats, objectConfig, out continueThisBehaviour);
                break;
            case TaskType.SendOutTradeData:
                modifiedObjectStats = SendOutTradeDataTask(objectStats, objectConfig, out continueThisBehaviour);
                break;
            case TaskType.DeliverTradeData:
                modifiedObjectStats = DeliverTradeDataTask(objectStats, out continueThisBehaviour);
                break;
            case TaskType.LookForDeals:
                modifiedObjectStats = LookForDeals(objectStats, out continueThisBehaviour);
                break;
            case TaskType.Resupply:
                modifiedObjectStats = ResupplyTask(objectStats, objectConfig, out continueThisBehaviour);
                break;
            case TaskType.DestroyOnEmpty:
                modifiedObjectStats = DestroyOnEmptyTask(objectStats, objectConfig, out continueThisBehaviour);
                break;
            case TaskType.BuildSettlement:
                modifiedObjectStats = BuildSettlementTask(objectStats, objectConfig, out continueThisBehaviour);
                break;
            case TaskType.SpawnMoveable:
                modifiedObjectStats = SpawnMoveableTask(objectStats, objectConfig, out continueThisBehaviour);
                break;
            case TaskType.SetInactive:
                objectStats.behaviourState = BehaviourState.TaskDone;
                modifiedObjectStats = objectStats;
                break;
            default:
                Debug.Log(TaskType + " Not implemented yet");
                modifiedObjectStats = objectStats;
                break;
        }

        return continueThisBehaviour;
    }

    private ObjectStats SpawnMoveableTask(ObjectStats objectStats, ObjectConfig objectConfig, out bool continueThisBehaviour)
    {
        continueThisBehaviour = true;
        // Spawns at most one moveable per call, and only while product is above 100. With
        // childrenSpawned at 4, 9, 14 or 19, the next child is a Settler costing 100, so there are
        // at most four Settlers. Otherwise every ninth child is a Trader and the rest are
        // Gatherers, each costing 10. With childrenSpawned at 44, the 45th child is a Trader
        // because the Settler limit has passed.
        if (objectStats.product > 100)
        {
            int productCost = 10;
            ObjectType typeToSpawn = ObjectType.Gatherer;
            if ((objectStats.childrenSpawned + 1) % 5 == 0 && objectStats.childrenSpawned < 20)
            {
                typeToSpawn = ObjectType.Settler;
                productCost = 100;
            }
            else if ((objectStats.childrenSpawned + 1) % 9 == 0)
            {
                typeToSpawn = ObjectType.Trader;
            }
            objectStats.childrenSpawned++;
            objectStats.product -= productCost;
            // self must be a FixedObject here, or the cast throws.
            Handler.Instance.SpawnAndInitializeMoveable((FixedObject)objectStats.self, typeToSpawn, objectStats.factionNumber);
        }
        continueThisBehaviour = false;
        objectStats.behaviourState = BehaviourState.TaskDone;
        return objectStats;
    }

    private ObjectStats BuildSettlementTask(ObjectStats objectStats, ObjectConfig objectConfig, out bool continueThisBehaviour)
    {
        continueThisBehaviour = true;

        // Only ResourceSpot targets are checked for a claim; any other target gets a settlement
        // without one.
        if (objectStats.target.GetComponent<Object>().GetObjectType() == ObjectType.ResourceSpot)
        {
            if (objectStats.target.GetComponent<Object>().ObjectStats.home.GetObjectType() == ObjectType.Settler
                || objectStats.target.GetComponent<Object>().ObjectStats.home.GetObjectType() == ObjectType.Station)
            {
                // A spot homed on another Settler or Station is refused and the state is left
                // unchanged. A spot homed on this object, or on anything else, is built on.
                if (objectStats.target.GetComponent<Object>().ObjectStats.home != objectStats.self)
                {
                    Debug.Log("Spot already claimed!");
                    continueThisBehaviour = false;
                    return objectStats;
                }
            }
        }
        Handler.Instance.SpawnAndInitializeSettlement(objectStats.target.GetComponent<Object>(), objectStats.factionNumber);

        continueThisBehaviour = false;
        objectStats.behaviourState = BehaviourState.DoingTask;
        return objectStats;
    }

    /// <summary>
    /// Only reports, by ending the behaviour, that the object's own resource has run out; it
    /// changes no state.
    /// </summary>
    private static ObjectStats DestroyOnEmptyTask(ObjectStats objectStats, ObjectConfig objectConfig, out bool continueThisBehaviour)
    {
        continueThisBehaviour = true;
        if (objectStats.resource <= 0)
        {
            continueThisBehaviour = false;
        }
        return objectStats;
    }

    private static ObjectStats ResupplyTask(ObjectStats objectStats, ObjectConfig objectConfig, out bool continueThisBehaviour)
    {
        continueThisBehaviour = true;

        // Below 1000 remaining turns the object heads home, waits TaskTurns calls there and then
        // buys supplies. At 1000 or more it returns to DoingTask.
        if (objectStats.turnsBeforeResupplyRemaining < 1000)
        {
            if (objectStats.target != objectStats.home.transform)
            {
                // Retargeting home resets the counter, so the wait is counted from arrival.
                objectStats.target = objectStats.home.transform;
                objectStats.taskTurnsDone = 0;
                objectStats.behaviourState = BehaviourState.Moving;
            }
            else
            {
                // Below 500 currency the object is set Inactive, while the behaviour still reports
                // that it should continue.
                if (objectStats.currency >= 500)
                {
                    // Example: with TaskTurns 50, the counter climbs from 0 to 50 over 50 calls
                    // and the 51st call tries ResupplyShip. If that returns false, the counter
                    // stays at 50 and every later call retries.
                    if (objectStats.taskTurnsDone == objectConfig.TaskTurns)
                    {
                        if (objectStats.target.GetComponent<FixedObject>().ResupplyShip())
                        {
                            objectStats.turnsBeforeResupplyRemaining = objectConfig.TurnsBeforeResupply;
                            // Paid only after ResupplyShip succeeds, at the current Product price
                            // with standard profit.
                            objectStats.currency -= Handler.Instance.marketPrices.GetPriceWithStandardProfit(Goods.Product);
                            objectStats.taskTurnsDone = 0;
                            objectStats.behaviourState = BehaviourState.DoingTask;
                            continueThisBehaviour = false;
                        }
                    }
                    else
                    {
                        objectStats.taskTurnsDone++;
                    }
                }
                else
                {
                    Debug.Log("Cant afford supplies, die?");
                    objectStats.behaviourState = BehaviourState.Inactive;
                }
            }
        }
        else
        {
            continueThisBehaviour = false;
            objectStats.behaviourState = BehaviourState.DoingTask;
        }

        return objectStats;
    }

    private static ObjectStats SendOutScanProbesTask(ObjectStats objectStats, ObjectConfig objectConfig, out bool continueThisBehaviour)
    {
        continueThisBehaviour = true;

        // Checks the current target first. A ResourceSpot on its DestroyOnEmpty task ends the scan
        // at once for a non-Settler. A Settler takes the spot only if it is unclaimed or already
        // its own; a spot claimed by another Settler or Station falls through to more probing.
        if (objectStats.target.GetComponent<Object>().GetObjectType() == ObjectType.ResourceSpot 
            && objectStats.target.GetComponent<Object>().GetCurrentTask() == TaskType.DestroyOnEmpty)
        {
            if (objectConfig.ObjectType == ObjectType.Settler)
            {
                // After more than ten probe rounds a Settler gives up: the counters are cleared,
                // currentTask is set to 2, and continueThisBehaviour stays true.
                if (objectStats.currentStateAttempts > 10)
                {
                    Debug.Log("No free resource spots");
                    objectStats.taskTurnsDone = 0;
                    objectStats.currentTask = 2;
                    objectStats.currentStateAttempts = 0;
                    return objectStats;
                }

                if (objectStats.target.GetComponent<Object>().ObjectStats.home == objectStats.self
                    || (objectStats.target.GetComponent<Object>().ObjectStats.home.GetObjectType() != ObjectType.Settler
                    && objectStats.target.GetComponent<Object>().ObjectStats.home.GetObjectType() != ObjectType.Station))
                {
                    // Claims the spot by setting its home to this object before moving there.
                    objectStats.target.GetComponent<Object>().SetHome(objectStats.self);
                    continueThisBehaviour = false;
                    objectStats.taskTurnsDone = 0;
                    objectStats.behaviourState = BehaviourState.Moving;
                    objectStats.currentStateAttempts = 0;
                    return objectStats;
                }
            }
            else
            {
                continueThisBehaviour = false;
                objectStats.taskTurnsDone = 0;
                objectStats.behaviourState = BehaviourState.Moving;
                objectStats.currentStateAttempts = 0;
                return objectStats;
            }
        }

        // A probe round goes out only when the countdown is at zero; any other call just counts
        // down.
        if (objectStats.taskTurnsDone == 0)
        {
            int segmentMultiplier = 50;
            if (objectStats.self.GetObjectType() == ObjectType.Settler)
            {
                segmentMultiplier = 100;
            }
            // The search band moves outward each round. For a non-Settler, attempts 0 gives a 0 to
            // 50 band with a 50-call wait, attempts 1 gives 0 to 50 with 110, and attempts 2 gives
            // 50 to 100 with 220. For a Settler at attempts 3, the band is 200 to 300 and the wait
            // of 630 is clamped to 500.
            float segmentEnd = Mathf.Clamp(objectStats.currentStateAttempts * segmentMultiplier, 50, 1000);
            float segmentStart = Mathf.Clamp((objectStats.currentStateAttempts -1)  * segmentMultiplier, 0, 1000);
            objectStats.taskTurnsDone = Mathf.Clamp(objectStats.currentStateAttempts* ((segmentMultiplier + 5) * 2), 50, 500);

            Handler.Instance.AssignDataTaskLookForResourceSpot(objectStats.self, segmentEnd, segmentStart, true, false);
            objectStats.currentStateAttempts++;
        }
        else
        {
            objectStats.taskTurnsDone--;
        }

        return objectStats;
    }

    private static ObjectStats ScanForObjectTask(ObjectStats objectStats, out bool continueThisBehaviour)
    {
        continueThisBehaviour = true;
        // Only a ResourceSpot target, when the object's data has resource set, sends a return
        // probe toward home; the task is marked done either way.
        if (objectStats.objectData.resource && objectStats.target.GetComponent<Object>().GetObjectType() == ObjectType.ResourceSpot)
        {
            objectStats.target.GetComponent<Object>().SendReturnProbe(objectStats.home);
        }
        objectStats.behaviourState = BehaviourState.TaskDone;

        return objectStats;
    }

    private static ObjectStats ReturnProbingTask(ObjectStats objectStats, out bool continueThisBehaviour)
    {
        continueThisBehaviour = true;
        // target must carry a MoveableObject.
        objectStats.target.GetComponent<MoveableObject>().ReceiveReturnProbe(objectStats.home);
        objectStats.behaviourState = BehaviourState.TaskDone;

        return objectStats;
    }

    private static ObjectStats GatherTask(ObjectStats objectStats, ObjectConfig objectConfig, out bool continueThisBehaviour)
    {
        continueThisBehaviour = true;
        // Stops once 50 units are carried or the target is empty.
        if (objectStats.resource >= 50 || objectStats.target.GetComponent<Object>().ObjectStats.resource <= 0)
        {
            continueThisBehaviour = false;
            objectStats.taskTurnsDone = 0;
            objectStats.behaviourState = BehaviourState.TaskDone;
            return objectStats;
        }

        objectStats.taskTurnsDone++;
        // Mines one unit every TaskTurns calls and keeps going, setting TaskDone after each unit.
        // With TaskTurns 50, filling from empty to 50 units takes 2500 calls.
        if (objectStats.taskTurnsDone >= objectConfig.TaskTurns)
        {
            int mineAmount = 1;
            objectStats.taskTurnsDone = 0;
            objectStats.behaviourState = BehaviourState.TaskDone;
            objectStats.resource += mineAmount;
            objectStats.target.GetComponent<FixedObject>().Mine(mineAmount);
        }

        return objectStats;
    }

    private static ObjectStats TradeTask(ObjectStats objectStats, out bool continueThisBehaviour)
    {
        continueThisBehaviour = true;
        // A pending deal is settled on this call either way: it is traded if the target is the
        // deal's source, and dropped otherwise.
        if (objectStats.tradeData.source)
        {
            if (objectStats.tradeData.source.transform == objectStats.target)
            {
                // InitiateTrade writes the stats back through its out parameter, and tradeData is
                // cleared afterwards.
                objectStats.tradeData.source.InitiateTrade(objectStats, out objectStats);
                continueThisBehaviour = false;
                objectStats.tradeData = new TradeData();
                objectStats.behaviourState = BehaviourState.TaskDone;
            }
            else
            {
                continueThisBehaviour = false;
                objectStats.tradeData = new TradeData();
                objectStats.behaviourState = BehaviourState.TaskDone;
            }
        }

        // A Gatherer holding under 10 resource drops any deal and ends the task, even when no
        // source is set.
        if (objectStats.self.GetObjectType() == ObjectType.Gatherer && objectStats.resource < 10)
        {
            continueThisBehaviour = false;
            objectStats.tradeData = new TradeData();
            objectStats.behaviourState = BehaviourState.TaskDone;
        }

        return objectStats;
    }

    private static ObjectStats DeliverTradeDataTask(ObjectStats objectStats, out bool continueThisBehaviour)
    {
        continueThisBehaviour = true;
        // target must carry a MoveableObject, which is handed the data in one call.
        objectStats.target.GetComponent<MoveableObject>().ReceiveTradeData(objectStats.tradeData);
        objectStats.behaviourState = BehaviourState.TaskDone;

        return objectStats;
    }

    private static ObjectStats SendOutTradeDataTask(ObjectStats objectStats, ObjectConfig objectConfig, out bool continueThisBehaviour)
    {
        continueThisBehaviour = true;    
        // Recomputed on every call, including countdown calls, so the data is current when the
        // next broadcast goes out.
        objectStats.tradeData = objectStats.self.GetComponent<FixedObject>().CalculateTradeDemands();

        if (objectStats.taskTurnsDone == 0)
        {
            float range = 150f;

            bool wantsToSell = false;
            bool wantsToBuy = false;
            // Refiners sell from 10 product and buy up to 5000 resource. Stations only sell, and
            // other types broadcast with both flags false.
            if (objectStats.self.GetObjectType() == ObjectType.Refiner)
            {
                if (objectStats.product >=10)
                {
                    wantsToSell = true;
                }
                if (objectStats.resource <= 5000)
                {
                    wantsToBuy = true;
                }
            }
            else if (objectStats.self.GetObjectType() == ObjectType.Station)
            {
                wantsToSell = true;
            }

            Handler.Instance.AssignDataTaskTradeDataToTraders(objectStats.tradeData, range, wantsToSell, wantsToBuy);
            // Waits 200 calls before the next broadcast, unless a check below ends the task.
            objectStats.taskTurnsDone = 200;

            // Example: a Refiner with resource 3 and product 12 offers to sell and buy. Holding
            // under 10 resource, it keeps this task and counts down 200 calls before broadcasting
            // again.
            if (objectStats.self.GetObjectType() == ObjectType.Refiner && objectStats.resource >= 10)
            {
                continueThisBehaviour = false;
                objectStats.taskTurnsDone = 0;
                objectStats.behaviourState = BehaviourState.TaskDone;
                return objectStats;
            }
            else if (objectStats.self.GetObjectType() == ObjectType.Station && objectStats.product > 100)
            {
                continueThisBehaviour = false;
                objectStats.taskTurnsDone = 0;
                objectStats.behaviourState = BehaviourState.TaskDone;
                return objectStats;
            }
        }
        else
        {
            objectStats.taskTurnsDone--;
        }


        return objectStats;
    }

    private static ObjectStats ProduceTask(ObjectStats objectStats, ObjectConfig objectConfig, out bool continueThisBehaviour)
    {
        continueThisBehaviour = true;

        // Each TaskTurns calls turn 10 resource into 1 product. Example: with resource 25 and
        // product 10, one cycle leaves 15 and 11, and since product is then above 10 the behaviour
        // stops.
        if (objectStats.resource >= 10)
        {
            objectStats.taskTurnsDone++;
            if (objectStats.taskTurnsDone >= objectConfig.TaskTurns)
            {
                objectStats.resource -= 10;
                objectStats.product ++;
                objectStats.behaviourState = BehaviourState.TaskDone;
                objectStats.taskTurnsDone = 0;
                if (objectStats.product >10)
                {
                    continueThisBehaviour = false;
                }
            }
        }
        else
        {
            // With under 10 resource, production stops at once and the counter is cleared.
            objectStats.taskTurnsDone = 0;
            objectStats.behaviourState = BehaviourState.TaskDone;
            continueThisBehaviour = false;
        }

        return objectStats;
    }

    private static ObjectStats LookForDeals(ObjectStats objectStats, out bool continueThisBehaviour)
    {
        continueThisBehaviour = true;
        // Does nothing until tradeData.source is set, then stops this task and starts Moving.
        if (objectStats.tradeData.source != null)
        {
            continueThisBehaviour = false;
            objectStats.behaviourState = BehaviourState.Moving;
        }

        // Runs after the check above, so for a low Gatherer it overrides Moving with TaskDone and
        // clears the deal.
        if (objectStats.self.GetObjectType() == ObjectType.Gatherer && objectStats.resource < 10)
        {
            continueThisBehaviour = false;
            objectStats.tradeData = new TradeData();
            objectStats.behaviourState = BehaviourState.TaskDone;
        }


        return objectStats;
    }


}
