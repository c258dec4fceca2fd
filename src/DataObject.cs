/*
 * Runs a movable object that carries out one task at a time and then goes back to an inactive pool
 * held by Handler. A ReceiveTask method takes an inactive object, places it at its source, aims it
 * at a target, picks a task index and sets Moving. Behaviours then steps a state machine each
 * call: Moving and DoingTask run configured behaviours that write back objectStats, and the plain
 * states step on to Moved, DoingTask, TaskDone, None and Inactive. ObjectData carries the source
 * and the resource and product flags used when scanning.
 */
using UnityEngine;

public struct ObjectData
{
    public Object source;
    public bool resource;
    public bool product;

    public ObjectData(Object source, bool resource, bool product)
    {
        this.source = source;
        this.resource = resource;
        this.product = product;
    }
}

public class DataObject : Object
{
    internal override void Initialize(ObjectStats objectStatsIn)
    {
        base.Initialize(objectStatsIn);
        // A new object starts hidden and in the inactive pool, ready to be handed a task.
        Handler.Instance.AddToInactiveData(this);
        SetVisibleMesh(false);
        objectStats.behaviourState = BehaviourState.Inactive;
    }

    protected override void Behaviours()
    {
        switch (objectStats.behaviourState)
        {
            case BehaviourState.Moving:
                // The behaviour returns a new stats value through out, and it is the behaviour,
                // not this switch, that leaves Moving.
                objectConfig.ConfigData.movementBehaviour.PerformBehaviourAndContinue(objectStats, objectConfig, out objectStats);
                break;
            case BehaviourState.Moved:
                objectStats.behaviourState = BehaviourState.DoingTask;
                break;
            case BehaviourState.DoingTask:
                objectConfig.ConfigData.taskBehaviours[objectStats.currentTask].PerformBehaviourAndContinue(objectStats, objectConfig, out objectStats);
                break;
            case BehaviourState.TaskDone:
                objectStats.behaviourState = BehaviourState.None;
                break;
            case BehaviourState.None:
                // Going back to the pool and hiding the mesh happens once, on the way to Inactive,
                // which does nothing until a new task arrives.
                Handler.Instance.AddToInactiveData(this);
                SetVisibleMesh(false);
                objectStats.behaviourState = BehaviourState.Inactive;
                break;
            case BehaviourState.Inactive:
                break;
        }

        // The frame counter goes up in every state, Inactive included.
        objectStats.localFrame++;
    }

    public void ReceiveTaskReturnProbing(Object target, Object source)
    {
        // Tasks may only be given to an inactive object; otherwise the call logs an error and
        // changes nothing.
        if (objectStats.behaviourState != BehaviourState.Inactive)
        {
            Debug.LogError("Error in system assigning data tasks");
            return;
        }

        // Leaving the pool first stops the same object being handed out again while it works.
        Handler.Instance.RemoveFromInactiveData(this);

        objectStats.home = source;
        objectStats.position = source.transform.position;
        objectStats.work = target;
        objectStats.target = target.transform;
        transform.position = objectStats.position;

        RefreshDirection();
        SetVisibleMesh(true);

        // Index 2 into taskBehaviours; scanning uses 1 and trade delivery uses 0.
        objectStats.currentTask = 2;
        objectStats.behaviourState = BehaviourState.Moving;
    }

    public void ReceiveTaskScanForResourceSpots(Object source, Object target, bool resource, bool product)
    {
        if (objectStats.behaviourState != BehaviourState.Inactive)
        {
            Debug.LogError("Error in system assigning data tasks");
            return;
        }

        Handler.Instance.RemoveFromInactiveData(this);

        objectStats.home = source;
        objectStats.objectData = new ObjectData(source, resource, product);
        objectStats.position = source.transform.position;
        objectStats.work = target;
        objectStats.target = target.transform;
        transform.position = objectStats.position;

        RefreshDirection();
        SetVisibleMesh(true);

        objectStats.currentTask = 1;
        objectStats.behaviourState = BehaviourState.Moving;
    }

    public void ReceiveTaskDeliverTradeData(Object target, TradeData tradeData)
    {
        if (objectStats.behaviourState != BehaviourState.Inactive)
        {
            Debug.LogError("Error in system assigning data tasks");
            return;
        }

        Handler.Instance.RemoveFromInactiveData(this);

        objectStats.tradeData = tradeData;

        // A delivery starts at, and counts as home, the object that wrote the trade data.
        objectStats.home = tradeData.source;
        objectStats.position = tradeData.source.transform.position;
        objectStats.work = target;
        objectStats.target = target.transform;
        transform.position = objectStats.position;

        RefreshDirection();
        SetVisibleMesh(true);

        objectStats.currentTask = 0;
        objectStats.behaviourState = BehaviourState.Moving;
    }

    public override string GetStringForTooltip()
    {
        // objectStats.target must already be set by a ReceiveTask call, because its name is read
        // here.
        string toReturn = name + ":" + "\nState: " + objectStats.behaviourState.ToString() + "\nTask: " + GetCurrentTask().ToString() + "\nTarget: " + objectStats.target.name;
        if (GetCurrentTask() == TaskType.DeliverTradeData)
            toReturn += "\nBuy %: " + objectStats.tradeData.buyPricePercent + "\nBuying : " + objectStats.tradeData.buying +
                       "\nSell %: " + objectStats.tradeData.sellPricePercent + "\nSelling : " + objectStats.tradeData.selling + "\nCurrency: " + objectStats.currency;

        return toReturn;
    }
}
