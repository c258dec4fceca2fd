using System.Collections.Generic;
using UnityEngine;
/// <summary>
/// UIManager casts the dropdown index straight to this enum, so the dropdown options must follow
/// this order.
/// </summary>
public enum ObjectType
{
    Data,
    Gatherer,
    Refiner,
    ResourceSpot,
    Station,
    Trader,
    Settler,
    /// <summary>
    /// Used as the "no type" marker when nothing is tracked.
    /// </summary>
    Unspecified
}

public enum BehaviourState
{
    Moving,
    Moved,
    DoingTask,
    TaskDone,
    None,
    Inactive
}

public enum TaskType 
{ 
    Gather, 
    Trade, 
    Buy ,
    Produce,
    SendOutTradeData,
    DeliverTradeData,
    LookForDeals,
    DestroyOnEmpty,
    SendOutScanProbes,
    ScanForObject,
    ReturnProbing,
    Resupply,
    SetInactive,
    BuildSettlement,
    SpawnMoveable
}

public enum Goods
{
    None,
    Resource,
    Product
}

public enum CollShape
{
    Cube,
    Sphere,
    Fixed
}



public struct ObjectStats
{
    public Object self; // game object of unit.
    public BehaviourState behaviourState; // just spawned in, or ready to move depending on if in MoveState construction.
    public Vector3 position; // current absolute position in scene (unity coordinates)
    public Vector3 moveDir; // 0,0,0 if none set.

    public Vector3 startPos; // was the DataOrb that spawned it. start of this tasks path.
    public Object home;
    public Object work;
    public Transform target; // Where the object is trying to get to. Defaults to None. Be sure to reset it after a task is complete to None.
    
    /// <summary>
    /// Holds the frame at which the unit was created, as the field's own comment states.
    /// </summary>
    public int localFrame; // which unity frame was this unit created
    public int taskTurnsDone; // Task start depends upon target reached.
    /// <summary>
    /// A task ends once taskTurnsDone reaches this count.
    /// </summary>
    public int turnsToCompleteTask; // meets this number, task is done.
    public int scanDir; // initially set to dataOorb.facingdir, shortest dist. Then rotates.
    public int currentStateAttempts; // how many scans so far.
    public int childrenSpawned; // how many spawned.
    public int resource; // gatherer, starts at 0 with flags for full. Settlement has storage space that can be filled by traders...
    public int product; // settlement and refiner only.
    public int currency; // consumer. Raw currency each gatherer has access to. Can be split with others from same node.
    public float collRadius;

    public string objDescription;
    public TradeData tradeData;
    public ObjectData objectData; // what a scan probe looks for.

    public int currentTask; // This lets them do tasks in "sequential order" as needed or desired.
    public int turnsBeforeResupplyRemaining; // Counter when out of resource...
    public int factionNumber;
}
/// <summary>
/// A struct, so a copy taken from a list or dictionary is separate; the dictionary inside is still
/// a shared reference.
/// </summary>
public struct Faction
{
    public int number;
    public string factionName;
    public Color color;
    /// <summary>
    /// UIManager reads Station, Gatherer, Trader and Settler from every faction and Data from entry
    /// 0, so those keys must exist in each dictionary or the indexer throws.
    /// </summary>
    public Dictionary<ObjectType,int> numberOfObjectsOfTypeInFaction;
}
