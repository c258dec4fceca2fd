/*
 * Builds in memory the asset graph that Handler is given: seven ConfigData assets, each with its
 * own visual, movement, size and task-turn parameter assets, plus a base faction and four named
 * factions. Every value goes in through Host.Set, which writes the private serialized field, or
 * auto-property backing field, of that name. A field renamed in those classes therefore fails here
 * with an ArgumentException. TaskBehaviour assets come from a per-TaskType cache, so configs
 * naming the same task share one asset. SceneBuilder creates one instance while its scene is
 * loading and passes its fields to Handler.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The scene's ScriptableObject assets in their plainest form: the seven agent configs with their
/// behaviour and parameter assets, and the factions. Art is a blank material and mesh.
/// </summary>
public class SceneAssets
{
    public ConfigData trader;
    public ConfigData gatherer;
    public ConfigData refiner;
    public ConfigData resourceSpot;
    public ConfigData station;
    public ConfigData settler;
    public ConfigData data;
    public FactionParameters baseFaction;
    public List<FactionParameters> factions = new List<FactionParameters>();

    /// <summary>
    /// One material and one mesh are shared by every config's visual parameters; only the colour
    /// differs.
    /// </summary>
    readonly Material blankMaterial = new Material("Blank");
    readonly Mesh blankMesh = new Mesh();
    /// <summary>
    /// Maps each TaskType to its single TaskBehaviour asset, filled lazily by Task.
    /// </summary>
    readonly Dictionary<TaskType, TaskBehaviour> tasks = new Dictionary<TaskType, TaskBehaviour>();

    public SceneAssets()
    {
        var shipMove = Asset<MoveBehaviour>("Ship Move");
        var dataMove = Asset<MoveBehaviour>("Data Move");
        // Only the data movement asset ignores collisions; all ship types share the other one.
        Host.Set(dataMove, "ignoreCollision", true);
        // Types that do not move use this state behaviour as their movement behaviour, with a move
        // speed of 0.
        var fixedState = Asset<CalculateStateBehaviour>("Fixed State");

        // Ships step 1.5 within their own radius 2, so a step never jumps past the arrival
        // distance; data steps 2.5 within its radius 1 plus any target's.
        trader = Config("Trader", ObjectType.Trader, 2000, 0, 0, shipMove, Goods.Product, Goods.Product,
            new Color(0.2f, 0.6f, 1f), 1.5f, 2, 5, 3000, TaskType.Resupply, TaskType.LookForDeals, TaskType.Trade);
        // The three ints after the type are starting currency, resource and product: a gatherer
        // starts with 1000 currency and nothing else, and it sells resource without buying
        // anything. Each task list keeps the order written here.
        gatherer = Config("Gatherer", ObjectType.Gatherer, 1000, 0, 0, shipMove, Goods.None, Goods.Resource,
            new Color(1f, 0.6f, 0.2f), 1.5f, 2, 1, 3000, TaskType.Resupply, TaskType.SendOutScanProbes, TaskType.Gather, TaskType.LookForDeals, TaskType.Trade);
        // A refiner buys resource and sells product, with size 3 and 2 task turns.
        refiner = Config("Refiner", ObjectType.Refiner, 5000, 0, 0, fixedState, Goods.Resource, Goods.Product,
            new Color(0.8f, 0.2f, 0.8f), 0, 3, 2, 3000, TaskType.SendOutTradeData, TaskType.Produce);
        // Resource spots start with 400 resource and no currency, and they buy and sell nothing.
        resourceSpot = Config("Resource Spot", ObjectType.ResourceSpot, 0, 400, 0, fixedState, Goods.None, Goods.None,
            new Color(0.6f, 0.6f, 0.6f), 0, 3, 50, 3000, TaskType.DestroyOnEmpty, TaskType.SetInactive);
        // A station holds 100000 currency and 100 product, buys product, and is the largest type
        // at size 4.
        station = Config("Station", ObjectType.Station, 100000, 0, 100, fixedState, Goods.Product, Goods.None,
            new Color(1f, 1f, 1f), 0, 4, 50, 3000, TaskType.SendOutTradeData, TaskType.SpawnMoveable);
        settler = Config("Settler", ObjectType.Settler, 0, 0, 0, shipMove, Goods.None, Goods.None,
            new Color(0.2f, 1f, 0.4f), 1.5f, 2, 50, 3000, TaskType.SendOutScanProbes, TaskType.BuildSettlement, TaskType.SetInactive);
        data = Config("Data", ObjectType.Data, 0, 0, 0, dataMove, Goods.None, Goods.None,
            new Color(1f, 1f, 0.4f), 2.5f, 1, 50, 3000, TaskType.DeliverTradeData, TaskType.ScanForObject, TaskType.ReturnProbing);

        // The base faction is kept apart from the list of four named factions.
        baseFaction = Faction("All Factions", new Color(0.3f, 0.3f, 0.3f));
        factions.Add(Faction("Crimson Union", new Color(0.8f, 0.1f, 0.1f)));
        factions.Add(Faction("Azure League", new Color(0.1f, 0.3f, 0.9f)));
        factions.Add(Faction("Verdant Combine", new Color(0.1f, 0.7f, 0.2f)));
        factions.Add(Faction("Golden Accord", new Color(0.9f, 0.7f, 0.1f)));
    }

    static T Asset<T>(string name) where T : ScriptableObject
    {
        // The name set here labels the asset; Config builds its parameter asset names from the
        // config name plus a suffix, such as "Trader Visual".
        var asset = ScriptableObject.CreateInstance<T>();
        asset.name = name;
        return asset;
    }

    TaskBehaviour Task(TaskType taskType)
    {
        // The first request for a TaskType creates the asset, named after the enum value, and sets
        // its TaskType. Later requests return the same asset, so Trade, listed by both trader and
        // gatherer, is one asset.
        if (!tasks.TryGetValue(taskType, out TaskBehaviour task))
        {
            task = Asset<TaskBehaviour>(taskType.ToString());
            // Host.Set also reaches an auto-property's backing field, so TaskType is written
            // whether it is a field or a property.
            Host.Set(task, "TaskType", taskType);
            tasks[taskType] = task;
        }
        return task;
    }

    ConfigData Config(string name, ObjectType objectType, int currency, int resource, int product, BaseBehaviour movement,
        Goods buying, Goods selling, Color color, float moveSpeed, float size, int taskTurns, int turnsBeforeResupply, params TaskType[] taskTypes)
    {
        var visual = Asset<VisualParameters>(name + " Visual");
        Host.Set(visual, "baseMaterial", blankMaterial);
        Host.Set(visual, "baseColor", color);
        Host.Set(visual, "mesh", blankMesh);
        var movementParameters = Asset<MovementParameters>(name + " Movement");
        Host.Set(movementParameters, "baseMoveSpeed", moveSpeed);
        var sizeParameters = Asset<SizeParameters>(name + " Size");
        Host.Set(sizeParameters, "BaseSize", size);
        // Every config gets a sphere collision shape; only BaseSize varies.
        Host.Set(sizeParameters, "collShape", CollShape.Sphere);
        var taskTurnParameters = Asset<TaskTurnParameters>(name + " Task Turns");
        Host.Set(taskTurnParameters, "TaskTurns", taskTurns);
        // All seven configs pass 3000 turns before resupply.
        Host.Set(taskTurnParameters, "TurnsBeforeResupply", turnsBeforeResupply);

        var config = Asset<ConfigData>(name);
        Host.Set(config, "objectType", objectType);
        Host.Set(config, "startingCurrency", currency);
        Host.Set(config, "startingResource", resource);
        Host.Set(config, "startingProduct", product);
        Host.Set(config, "movementBehaviour", movement);
        // ConvertAll runs each TaskType through the Task cache in the given order, so each config
        // gets its own new list holding the shared assets.
        Host.Set(config, "taskBehaviours", new List<TaskBehaviour>(System.Array.ConvertAll(taskTypes, Task)));
        Host.Set(config, "buying", buying);
        Host.Set(config, "selling", selling);
        Host.Set(config, "visualParameters", visual);
        Host.Set(config, "movementParameters", movementParameters);
        Host.Set(config, "sizeParameters", sizeParameters);
        Host.Set(config, "taskTurnParameters", taskTurnParameters);
        return config;
    }

    static FactionParameters Faction(string name, Color color)
    {
        var faction = Asset<FactionParameters>(name);
        // The faction's display name matches its asset name.
        Host.Set(faction, "FactionName", name);
        Host.Set(faction, "Color", color);
        return faction;
    }
}
