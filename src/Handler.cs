/*
 * Builds and replays a deterministic object simulation, acting as the single scene-wide controller
 * other code reaches through Handler.Instance. At startup it spawns permanent resource spots and
 * data objects, then InitializeSim wipes run-specific objects, respawns settlers, seeds the random
 * generator and places, registers and steps everything up to the target frame. Frames only move
 * forward by calling GoToFrame on every active object; going back re-runs the whole setup from
 * frame zero with the same seed, which rebuilds the same world. Runtime spawns restore and save a
 * separate random state so replays create the same objects. Playback, seeking and long skips run
 * as coroutines over the same frame-stepping path, and most public controls do nothing while a
 * skip is running.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Summary for Handler class
/// - Handler.Instance > access(er)
/// - FullSimStart        > Starts simulation from 0 and spawns all objects
/// - simState            - 0 initializing
///                       - 1 Spawn/Wiped
///                       - 2 Initialized Objects
///                       - 3 Assigned initial values and data tasks
///                       - 4 Simulated
/// </summary>


public class Handler : MonoBehaviour
{
    ////--- Static -------------------------
    public static Handler Instance { get; private set; }
    //-- Hidden
    float verticalHalfHeightOfSpace = 5f;

    /// <summary>
    /// Access to logged amount of each starting objects.
    /// </summary>
    Dictionary<ObjectType, int> amountOfType = new Dictionary<ObjectType, int>();

    /// <summary>
    /// Seed given to UnityEngine.Random.InitState at every re-initialize; SetSeed only accepts
    /// values above zero.
    /// </summary>
    [Header("Settings")]
    [SerializeField] int seed;
    /// <summary>
    /// Upper clamp for every target frame set by stepping or seeking.
    /// </summary>
    [SerializeField] int maxFrames;

    /// <summary>
    /// When on, seeks further than skipValue frames ahead are split into chunks run by the Skipper
    /// coroutine, and backward seeks restart from zero first.
    /// </summary>
    [SerializeField] bool useSkippingSystem;
    /// <summary>
    /// Largest number of frames one skip chunk advances.
    /// </summary>
    [SerializeField] int skipValue;

    /// <summary>
    /// Resource spots are spawned once at startup as permanent objects and are never wiped.
    /// </summary>
    [SerializeField] int amountOfResourceSpots;
    [SerializeField] int amountOfData;
    /// <summary>
    /// Settlers spawned in faction mode; otherwise one settler is used.
    /// </summary>
    [SerializeField] int amountOfSettlers;

    /// <summary>
    /// Prefabs must carry the matching FixedObject, MoveableObject or DataObject component, because
    /// the spawners read it straight after Instantiate.
    /// </summary>
    [Header("References")]
    [SerializeField] GameObject objectPrefab;
    /// <summary>
    /// Instantiated by SpawnMoveable for traders, gatherers and settlers.
    /// </summary>
    [SerializeField] GameObject moveableObjectPrefab;
    /// <summary>
    /// Instantiated by SpawnFixed for resource spots, stations and refiners.
    /// </summary>
    [SerializeField] GameObject fixedObjectPrefab;
    /// <summary>
    /// Instantiated by SpawnData, which always pairs it with dataConfigs.
    /// </summary>
    [SerializeField] GameObject dataObjectPrefab;

    //-Data object configurations
    [SerializeField] ConfigData traderConfigs;
    /// <summary>
    /// Each ConfigData supplies the objectType used to count spawns and the name prefix given to
    /// spawned objects.
    /// </summary>
    [SerializeField] ConfigData gathererConfigs;
    [SerializeField] ConfigData refinerConfigs;
    [SerializeField] ConfigData resourceSpotConfigs;
    [SerializeField] ConfigData stationConfigs;
    [SerializeField] ConfigData settlerConfigs;
    [SerializeField] ConfigData dataConfigs;

    /// <summary>
    /// Access to spawned faction info.
    /// </summary>
    public Dictionary<int, Faction> factions { get; private set; } = new Dictionary<int, Faction>();

    /// <summary>
    /// Passed to the MarketPrices constructor once in Awake, so changing these later has no effect
    /// on marketPrices.
    /// </summary>
    [Header("Market")]
    [SerializeField] int resourceBasePrice = 1;
    [SerializeField] int productBasePrice = 20;
    [SerializeField] float profitOnSale = 500;

    /// <summary>
    /// Base parameters fill faction key 0; the list fills keys 1 to 4, so it needs at least four
    /// entries.
    /// </summary>
    [Header("Factions")]
    [SerializeField] FactionParameters baseFactionParameters;
    [SerializeField] List<FactionParameters> factionParameters;

    /// <summary>
    /// Market info available for inspection.
    /// </summary>
    public MarketPrices marketPrices;

    //List of current objects spawned.
    List<Object> objects = new List<Object>();
    //? Active objects
    List<Object> activeObjects = new List<Object>();
    /// <summary>
    /// Data objects currently stepped each frame; AddToInactiveData and RemoveFromInactiveData move
    /// objects out of and back into it.
    /// </summary>
    List<DataObject> activeDataObjects = new List<DataObject>();
    //? Not Data Objects
    List<Object> physicalObjects = new List<Object>();
    //--   Objects wiped/remade at reinitialize
    List<Object> toWipeOnReInitialize = new List<Object>();
    //--MoveableObjects
    List<MoveableObject> moveableObjects = new List<MoveableObject>();
    /// <summary>
    /// Type lists are filled by assignment from the spawners' return values; the wipe pass removes
    /// wiped objects from all of them.
    /// </summary>
    List<MoveableObject> traders = new List<MoveableObject>();
    List<MoveableObject> gatherers = new List<MoveableObject>();
    List<MoveableObject> settlers = new List<MoveableObject>();
    //--FixedObjects
    List<FixedObject> fixedObjects = new List<FixedObject>();
    /// <summary>
    /// Removing entries from resourceSpots hides spots from scanning tasks, while fixedObjects
    /// still keeps them for the next re-initialize.
    /// </summary>
    List<FixedObject> refiners = new List<FixedObject>();
    List<FixedObject> resourceSpots = new List<FixedObject>();
    List<FixedObject> stations = new List<FixedObject>();
    //--DataObjects
    List<DataObject> data = new List<DataObject>();

    ////--- Simulation ---------------------
    /// <summary> Currently simulated frame. </summary>
    public int currentFrame { get; private set; }
    /// <summary> True if the simulation is actively playing, aka returning new frames at a set interval. </summary>
    public bool playing { get; private set; }
    #region - FactionMode -
    /// <summary> The faction we want active due to FactionMode being active. </summary>
    int currentFaction;
    /// <summary> True if FactionMode is active. </summary>
    bool factionMode;
    /// <summary> Returns true if FactionMode is active. </summary>
    public bool factionModeActive { get; private set; } //< Front guard prop
    #endregion
    /// <summary> The last frame that can be simulated. </summary>
    public int MaxFrames { get { return maxFrames; } }
    /// <summary> Control access for skipping. </summary>
    int frameStepValue = 1;
    /// <summary> State of simulation setup.
    /// - 0 initializing
    /// - 1 Spawn/Wiped
    /// - 2 Initialized Objects
    /// - 3 Assigned initial values and data tasks
    /// - 4 Simulated
    /// </summary>
    int simState;

    ////---- Playback ------------------------
    float basePlaybackSpeed = 0.1f;
    /// <summary>
    /// Scales basePlaybackSpeed; PlaybackSpeed keeps it between 0.05 and 10.
    /// </summary>
    float playbackMultiplier = 1;
    /// <summary> The actual delay between each simulated frame. </summary>
    float playbackSpeed;
    /// <summary> The currently active seaking coroutine. </summary>
    Coroutine playRoutine;
    /// <summary> The targeted frame. </summary>
    int targetFrame;
    /// <summary> When skipping, frames steps to this value. </summary>
    int trueTarget;
    /// <summary> True if actively skipping/seaking. </summary>
    public bool skipping { get; private set; } //< Front guard prop
    #region Skipping
    /// <summary> the currently active skipping coroutine. </summary>
    Coroutine skipRoutine;
    /// <summary> Stores the random state before we spawn settlement objects. </summary>
    UnityEngine.Random.State prevState;
    #endregion

    #region Debug
    /// <summary>
    /// Negative frame distance at the start of a skip, used as the denominator of the progress
    /// percentage.
    /// </summary>
    float initDiff;
    #endregion


    /// <summary>
    /// Keeps one Handler: a second instance destroys only its own component, leaving the first as
    /// Instance.
    /// </summary>
    private void Awake()
    {
        if (Instance != null && Instance != this)
        {
            Destroy(this);
        }
        else
        {
            Instance = this;
        }

        // With the defaults of 0.1 and 1, Play waits 0.1 seconds between frames.
        playbackSpeed = basePlaybackSpeed * playbackMultiplier;
        marketPrices = new MarketPrices(resourceBasePrice, productBasePrice, profitOnSale);
    }

    /// <summary>
    /// Factions and type counters must exist before spawning, because the spawners and initializers
    /// increment entries in both.
    /// </summary>
    private void Start()
    {
        PrepFactions();
        ResetAmountOfType();
        FullSimStart();
    }

    /// <summary>
    /// Fills dictionary keys 0 to 4; key 0 comes from baseFactionParameters and key k from
    /// factionParameters[k - 1].
    /// </summary>
    void PrepFactions()
    {
        factions.Clear();
        // Clearing first lets InitializeSim call this again without duplicate-key errors from Add.
        factions.Add(0, InitializeFaction(new Faction(), -1));
        factions.Add(1, InitializeFaction(new Faction(), 0));
        factions.Add(2, InitializeFaction(new Faction(), 1));
        factions.Add(3, InitializeFaction(new Faction(), 2));
        factions.Add(4, InitializeFaction(new Faction(), 3));
    }

    /// <summary>
    /// Passing -1 selects the base parameters; any other number indexes factionParameters and is
    /// also stored as faction.number, so keys 0 and 1 both hold number 0.
    /// </summary>
    Faction InitializeFaction(Faction faction, int number)
    {
        if (number == -1)
        {
            faction.number = 0;
            faction.factionName = baseFactionParameters.FactionName;
            faction.color = baseFactionParameters.Color;
        }
        else
        {
            faction.number = number;
            faction.factionName = factionParameters[number].FactionName;
            faction.color = factionParameters[number].Color;
        }
        // Every ObjectType gets a zero entry, so later ++ and -- on these counts never hit a
        // missing key.
        faction.numberOfObjectsOfTypeInFaction = new Dictionary<ObjectType, int>();
        faction.numberOfObjectsOfTypeInFaction[ObjectType.Data] = 0;
        faction.numberOfObjectsOfTypeInFaction[ObjectType.Gatherer] = 0;
        faction.numberOfObjectsOfTypeInFaction[ObjectType.Refiner] = 0;
        faction.numberOfObjectsOfTypeInFaction[ObjectType.ResourceSpot] = 0;
        faction.numberOfObjectsOfTypeInFaction[ObjectType.Settler] = 0;
        faction.numberOfObjectsOfTypeInFaction[ObjectType.Station] = 0;
        faction.numberOfObjectsOfTypeInFaction[ObjectType.Trader] = 0;
        faction.numberOfObjectsOfTypeInFaction[ObjectType.Unspecified] = 0;

        return faction;
    }

    /// <summary>
    /// Restarts the per-type counters used to number spawned object names; new spawns after a
    /// re-initialize are therefore numbered from 1 again.
    /// </summary>
    void ResetAmountOfType()
    {
        amountOfType = new Dictionary<ObjectType, int>()
        {
            { ObjectType.Data, 0 },
            { ObjectType.Gatherer, 0 },
            { ObjectType.Refiner, 0 },
            { ObjectType.ResourceSpot, 0 },
            { ObjectType.Settler, 0 },
            { ObjectType.Station, 0 },
            { ObjectType.Trader, 0 },
            { ObjectType.Unspecified, 0 }
        };
    }

    //-Sim

    void FullSimStart()
    {
        // Spawning must come first because InitializeSim iterates the fixed, moveable and data
        // lists that the spawners fill.
        SpawnObjects();
        InitializeSim();
    }

    /// <summary>
    /// Only read by InitializeSim, so the new mode takes effect at the next re-initialize.
    /// </summary>
    public void SetFactionMode(bool onOff) { factionMode = onOff; }

    /// <summary> First function to spawns all objects. </summary>
    void SpawnObjects()
    {
        // The true flag keeps resource spots out of toWipeOnReInitialize, so they survive every
        // re-initialize and are only placed again.
        resourceSpots = SpawnFixed(amountOfResourceSpots, resourceSpotConfigs, true);
        SpawnData(amountOfData);

        // Runs while simState is still below 3, so it only broadcasts the seed and does not
        // restart the simulation.
        SetSeed(seed.ToString());

        simState = 2;
    }


    #region Spawning
    /// <summary> Object spawner of fixed objects. </summary>
    /// <param name="permanentObject"> Set as "not to wipe on re-initialize/" </param>
    List<FixedObject> SpawnFixed(int toSpawn, ConfigData configToUse, bool permanentObject)
    {
        // Each spawned object is registered in its return list, fixedObjects and objects;
        // non-permanent ones also go to toWipeOnReInitialize.
        var spawnedFixed = new List<FixedObject>();
        for (int i = 0; i < toSpawn; i++)
        {
            var newFixedObject = Instantiate(fixedObjectPrefab).GetComponent<FixedObject>();

            var newConfig = new ObjectConfig(configToUse, "somethingUnique");
            // Counting before naming gives the first spawn of a type the suffix 1, for example a
            // config named "Station" yields "Station 1".
            amountOfType[configToUse.objectType]++;
            newFixedObject.CalculateHardParameters(newConfig);
            newFixedObject.gameObject.name = configToUse.name + " " + amountOfType[configToUse.objectType].ToString();

            spawnedFixed.Add(newFixedObject);
            fixedObjects.Add(newFixedObject);
            objects.Add(newFixedObject);

            if (!permanentObject)
            {
                toWipeOnReInitialize.Add(newFixedObject);
            }
        }

        return spawnedFixed;
    }

    /// <summary> Object spawner of moveable objects. </summary>
    List<MoveableObject> SpawnMoveable(int toSpawn, ConfigData configToUse, bool permanentObject)
    {
        // Mirrors SpawnFixed for moveables, registering in moveableObjects and objects instead of
        // fixedObjects.
        var spawnedMoveable = new List<MoveableObject>();
        for (int i = 0; i < toSpawn; i++)
        {
            var newMoveableObject = Instantiate(moveableObjectPrefab).GetComponent<MoveableObject>();

            var newConfig = new ObjectConfig(configToUse, "somethingUnique");
            amountOfType[configToUse.objectType]++;
            newMoveableObject.CalculateHardParameters(newConfig);
            newMoveableObject.gameObject.name = configToUse.name + " " + amountOfType[configToUse.objectType].ToString();

            spawnedMoveable.Add(newMoveableObject);
            moveableObjects.Add(newMoveableObject);
            objects.Add(newMoveableObject);

            if (!permanentObject)
            {
                toWipeOnReInitialize.Add(newMoveableObject);
            }
        }
        return spawnedMoveable;
    }

    /// <summary> Object spawner of data objects. </summary>
    List<DataObject> SpawnData(int toSpawn)
    {
        // Data objects are never put in toWipeOnReInitialize, so they persist across
        // re-initializes and are only re-initialized.
        var spawnedData = new List<DataObject>();
        for (int i = 0; i < toSpawn; i++)
        {
            var newDataObject = Instantiate(dataObjectPrefab).GetComponent<DataObject>();

            var newConfig = new ObjectConfig(dataConfigs, "somethingUnique");
            amountOfType[ObjectType.Data]++;
            newDataObject.CalculateHardParameters(newConfig);
            newDataObject.gameObject.name = "Data " + amountOfType[ObjectType.Data].ToString();

            data.Add(newDataObject);
            objects.Add(newDataObject);
            spawnedData.Add(newDataObject);
        }
        return spawnedData;
    }
    #endregion

    #region Initializing
    /// <summary>
    /// Resets run lists, wipes run-specific objects, respawns settlers, re-seeds Random, places and
    /// registers every object, then simulates to targetFrame.
    /// </summary>
    void InitializeSim()
    {
        physicalObjects.Clear();
        // Data objects are re-added to activeDataObjects by InitializeDataObject below, so none
        // starts a run in the inactive pool.
        dataInactive.Clear();
        activeObjects.Clear();
        activeDataObjects.Clear();

        #region  Wipe and re-initialize
        // Each wiped object is removed from every list that could hold it, by checking its
        // component type, before its GameObject is destroyed.
        foreach (var item in toWipeOnReInitialize)
        {
            objects.Remove(item);
            activeObjects.Remove(item);
            physicalObjects.Remove(item);

            if (item.GetComponent<MoveableObject>())
            {
                moveableObjects.Remove(item as MoveableObject);
                traders.Remove(item as MoveableObject);
                gatherers.Remove(item as MoveableObject);
                settlers.Remove(item as MoveableObject);
            }

            if (item.GetComponent<FixedObject>())
            {
                fixedObjects.Remove(item as FixedObject);
                refiners.Remove(item as FixedObject);
                resourceSpots.Remove(item as FixedObject);
                stations.Remove(item as FixedObject);
            }

            if (item.GetComponent<DataObject>())
            {
                data.Remove(item as DataObject);
            }

            Destroy(item.gameObject);
        }
        toWipeOnReInitialize.Clear();
        // Spots retired in the last run rejoin, in spawn order, so a replay scans the same spots.
        resourceSpots = fixedObjects.FindAll(spot => spot.GetObjectType() == ObjectType.ResourceSpot);
        #endregion

        // Resetting counts and factions here means faction totals only reflect objects initialized
        // in this run.
        ResetAmountOfType();
        PrepFactions();

        // Settler spawn
        if (factionMode)
        {
            // Assigning replaces the old settler list, which the wipe pass above has already
            // emptied of destroyed settlers.
            settlers = SpawnMoveable(amountOfSettlers, settlerConfigs, false);

            // automatic seaking to start first faction
            currentFaction = 1;
            // Faction mode starts numbering at faction 1; the moveable loop below then gives each
            // settler its own faction.
            factionModeActive = true;
        }
        else
        {
            // Outside faction mode a single settler is used and it belongs to faction 0.
            settlers = SpawnMoveable(1, settlerConfigs, false);

            currentFaction = 0;
            factionModeActive = false;
        }


        //// All Settings I want the same at the start of each simulation
        UnityEngine.Random.InitState(seed);

        //?? Fixed
        foreach (var fixedToInitialize in fixedObjects)
        {
            // Fixed objects are scattered within 30 units of the origin, resource spots within
            // 600, as 30 times 20.
            float positionArea = 30;
            if (fixedToInitialize.ObjectConfig.ObjectType == ObjectType.ResourceSpot)
            {
                positionArea *= 20;
            }

            InitializeFixedObject(fixedToInitialize, positionArea, Vector3.zero, currentFaction);
        }

        //?? MoveableObjects 
        int i = currentFaction; // Factions to spawn in
        foreach (var moveableToInitialize in moveableObjects)
        {
            InitializeMoveableObject(moveableToInitialize, null, i);
            i++;
        }

        //?? Data
        foreach (var dataToInitialize in data)
        {
            InitializeDataObject(dataToInitialize);
        }


        // Captured after all seeded placement, so runtime spawns start from the same random state
        // on every replay with this seed.
        prevState = UnityEngine.Random.state; // save state for future spawning

        simState = 3;
        // Only settlers[0] is passed on, so at least one settler must exist at this point.
        Actions.SimulationInitialized(settlers[0]); //Selectedobject to first settler object
        // The frame-zero event is sent before SimulateFrames, which sends another only if it
        // advances to a different target.
        Actions.NewFrame(currentFrame);
        SimulateFrames();

        // Reaching state 4 means SetSeed will now restart the simulation on a new seed.
        simState = 4;
    }

    /// <summary>
    /// Tries up to ten random spots within positionArea around basePos, with height in plus or
    /// minus verticalHalfHeightOfSpace, and keeps the last one tried even if all were blocked.
    /// </summary>
    void InitializeFixedObject(Object fixedObj, float positionArea, Vector3 basePos, int factionNumber)
    {
        //Place randomly
        var attemptedPrecise = false;
        var initPos = basePos;
        for (int i = 0; i < 10; i++)
        {
            initPos = basePos;
            var rand = UnityEngine.Random.insideUnitCircle * positionArea;
            initPos += new Vector3(rand.x, UnityEngine.Random.Range(-verticalHalfHeightOfSpace, verticalHalfHeightOfSpace), rand.y);

            if (CheckPositionAvailable(fixedObj, initPos))
            {
                attemptedPrecise = true;
                break;
            }
        }
        if (!attemptedPrecise)
        {
            Debug.Log("Didn't find position!");
        }
        //?Initialize
        fixedObj.Initialize(CalculateObjectStats(fixedObj, fixedObj, fixedObj, initPos, factionNumber));
        // Adding after placement means each object is only checked against objects placed before
        // it.
        physicalObjects.Add(fixedObj);
        activeObjects.Add(fixedObj);
        // The faction must already exist in factions, or this lookup throws.
        factions[factionNumber].numberOfObjectsOfTypeInFaction[fixedObj.GetObjectType()]++;
    }

    /// <summary>
    /// Stats and initialization.
    /// Start values are placed in CalculatedStats.
    /// </summary>
    void InitializeMoveableObject(Object moveableObj, FixedObject specificHome, int factionNumber)
    {
        // // Settings start values 
        // Randomizing where/back and from/to
        var positionArea = 10;
        // Home and work are chosen in one of three ways: a given home, the settler itself, or a
        // random station and the next one in the list.
        Object chosenHome;
        Object chosenWork;
        if (specificHome != null)
        {
            chosenHome = specificHome;
            chosenWork = chosenHome;
        }
        else if (moveableObj.GetObjectType() == ObjectType.Settler)
        {
            // While the moveable count is within amountOfSettlers, a settler is reset to the
            // origin and scattered up to 450 units; otherwise it scatters 10 units around its
            // current position.
            if (moveableObjects.Count <= amountOfSettlers)
            {
                positionArea = 450;
                moveableObj.transform.position = Vector3.zero;
                moveableObj.transform.rotation = Quaternion.identity;
            }
            chosenHome = moveableObj;
            chosenWork = moveableObj;
        }
        else
        {
            // With three stations and homeIndex 2, work becomes stations[0] because of the modulo
            // wrap.
            var homeIndex = UnityEngine.Random.Range(0, stations.Count);
            chosenHome = stations[homeIndex];
            chosenWork = stations[(homeIndex + 1) % stations.Count]; //Work in next station.
        }

        //Place randomly
        var attemptedPrecise = false;
        // Placement is relative to the home's transform, so a settler homed on itself is placed
        // around its own reset position.
        Vector3 initPos = chosenHome.transform.position;
        for (int i = 0; i < 10; i++)
        {
            initPos = chosenHome.transform.position;
            var rand = UnityEngine.Random.insideUnitCircle * positionArea;
            initPos += new Vector3(rand.x, UnityEngine.Random.Range(-verticalHalfHeightOfSpace, verticalHalfHeightOfSpace), rand.y);

            if (CheckPositionAvailable(moveableObj, initPos))
            {
                attemptedPrecise = true;
                break;
            }
        }
        if (!attemptedPrecise)
        {
            Debug.Log("Didn't find position!");
        }

        //?Initialize
        moveableObj.Initialize(CalculateObjectStats(moveableObj, chosenHome, chosenWork, initPos, factionNumber));
        physicalObjects.Add(moveableObj);
        activeObjects.Add(moveableObj);
        factions[factionNumber].numberOfObjectsOfTypeInFaction[moveableObj.GetObjectType()]++;
    }

    void InitializeDataObject(DataObject dataObj)
    {
        // Every data object gets resourceSpots[0] as home and resourceSpots[1] as work, or spot 0
        // for both when only one spot exists, and starts at the origin.
        int homeSpotIndex = 0;
        Object homeSpot = resourceSpots[homeSpotIndex];
        Object workSpot = resourceSpots[(homeSpotIndex + 1) % resourceSpots.Count];
        Vector3 startPos = Vector3.zero;

        activeDataObjects.Add(dataObj);
        // Data objects are always put in faction 0.
        dataObj.Initialize(CalculateObjectStats(dataObj, homeSpot, workSpot, startPos, 0));
        factions[dataObj.ObjectStats.factionNumber].numberOfObjectsOfTypeInFaction[ObjectType.Data]++;
    }

    /// <summary>
    /// Builds the initial ObjectStats from the object's config and the chosen home, work and start
    /// position, stamped with the current frame.
    /// </summary>
    ObjectStats CalculateObjectStats(Object objectIn, Object homeIn, Object workIn, Vector3 startPos, int factionNumber)
    {
        return new ObjectStats()
        {
            //Essentials
            self = objectIn,
            scanDir = 1,
            currentStateAttempts = 0,
            collRadius = objectIn.ObjectConfig.CollisionRadius,
            localFrame = currentFrame,
            //Startvalues
            home = homeIn,
            work = workIn,
            position = startPos,
            taskTurnsDone = 0,
            behaviourState = BehaviourState.None,
            objDescription = "A car hailing from: " + homeIn.name
                + "\nand working at: " + workIn.name + ".",
            turnsToCompleteTask = 0,
            target = workIn.transform,
            moveDir = Vector3.zero,
            startPos = startPos,
            currentTask = 0,
            childrenSpawned = 0,
            currency = objectIn.ObjectConfig.StartingCurrency,
            resource = objectIn.ObjectConfig.StartingResource,
            product = objectIn.ObjectConfig.StartingProduct,
            turnsBeforeResupplyRemaining = objectIn.ObjectConfig.TurnsBeforeResupply,
            factionNumber = factionNumber
        };
    }

    /// <summary>
    /// Spawned by Settlers in the late game.
    /// Gets stored random State so that it can spawn in the middle of a simulation.
    /// </summary>
    /// <param name="factionNumber"> Faction the objects spawn in. </param>
    public void SpawnAndInitializeSettlement(Object resourceSpotToClaim, int factionNumber)
    {
        // Restoring the saved state makes this spawn draw the same random numbers each time the
        // simulation replays to this point.
        UnityEngine.Random.state = prevState; //New objects gets the same attributes as before (before saving off test seed)
        //Spawn stuff
        var stationSpawned = SpawnFixed(1, stationConfigs, false);
        var refinerSpawned = SpawnFixed(1, refinerConfigs, false);

        //Initialize things
        var fixedsToInitialize = new List<FixedObject>();
        fixedsToInitialize.AddRange(stationSpawned);
        fixedsToInitialize.AddRange(refinerSpawned);

        foreach (var fixedObj in fixedsToInitialize)
        {
            // Station and refiner are scattered within 30 units of the claimed resource spot's
            // recorded position, not its transform.
            InitializeFixedObject(fixedObj, 30, resourceSpotToClaim.ObjectStats.position, factionNumber);
        }

        //Spawn stuff
        var traderSpawned = SpawnMoveable(1, traderConfigs, false);
        var gathererSpawned = SpawnMoveable(1, gathererConfigs, false);

        //Initialize stuff
        var moveablesToInitialize = new List<MoveableObject>();
        moveablesToInitialize.AddRange(traderSpawned);
        moveablesToInitialize.AddRange(gathererSpawned);

        foreach (var moveable in moveablesToInitialize)
        {
            // Passing the station as specificHome makes it both home and work for the trader and
            // gatherer, placed within 10 units of it.
            InitializeMoveableObject(moveable, stationSpawned[0], factionNumber);
        }

        resourceSpotToClaim.SetHome(stationSpawned[0]);
        // The station is told about the two moveables spawned for it.
        stationSpawned[0].AddChildren(2);

        // Saving after the spawn chains the next runtime spawn onto this one's random sequence.
        prevState = UnityEngine.Random.state; // save state for future spawning
    }

    /// <summary>
    /// Spawn moveable objects runtime.
    /// </summary>
    public Object SpawnAndInitializeMoveable(FixedObject objectSpawner, ObjectType typeToSpawn, int factionNumber)
    {
        // Uses the same restore and save of prevState as SpawnAndInitializeSettlement, keeping
        // runtime spawns replayable.
        UnityEngine.Random.state = prevState; //Causes new objects to get the same attributes as before (before saving off test seed)
        //Spawn stuff
        var objectConfig = typeToSpawn switch
        {
            ObjectType.Gatherer => gathererConfigs,
            ObjectType.Trader => traderConfigs,
            ObjectType.Settler => settlerConfigs,
            _ => gathererConfigs
        };

        // Unlisted types fall back to gatherer configs; the new object is homed and working at
        // objectSpawner.
        var objectSpawned = SpawnMoveable(1, objectConfig, false);

        //Initialize stuff
        foreach (var moveable in objectSpawned)
        {
            InitializeMoveableObject(moveable, objectSpawner, factionNumber);
        }

        prevState = UnityEngine.Random.state; // save state for future spawning
        // SpawnMoveable is asked for exactly one object, so index 0 is the one spawned.
        return objectSpawned[0];
    }
    #endregion
    //- 

    #region Wipe/Init
    void TotalWipeSim()
    {
        // Calls DestroySelf on every spawned object and empties objects, but leaves the type lists
        // and activity lists as they were.
        foreach (var item in objects)
        {
            item.DestroySelf();
        }
        objects.Clear();

        // State 1 marks a wiped simulation with frames and target back at zero.
        currentFrame = 0;
        targetFrame = 0;
        simState = 1;
    }

    /// <summary>
    /// targetFrame is left alone, so InitializeSim replays from zero up to the current target.
    /// </summary>
    void ReInitializeSim()
    {
        currentFrame = 0;
        InitializeSim();
    }
    #endregion

    #region Control functions
    /// <summary>
    /// A non-numeric string parses to 0, which like any value of 0 or below is ignored without
    /// changing the seed.
    /// </summary>
    public void SetSeed(string seedIn)
    {
        if (skipping) return;

        int.TryParse(seedIn, out int seedValueIn);
        if (seedValueIn > 0)
        {
            seed = seedValueIn;
            Actions.SeedSet(seed);
            // Once a run exists, a new seed restarts from frame zero so the world is rebuilt with
            // it.
            if (simState > 2)
            {
                StartSimFromZero();
            }
        }
    }

    /// <summary> Restarts sim from start, stops playback. </summary>
    public void StartSimFromZero()
    {
        // Zeroing the target before re-initializing leaves the rebuilt simulation at frame 0.
        if (skipping) return;

        StopPlaying();

        targetFrame = 0;
        ReInitializeSim();
    }

    /// <summary> ReInitializes sim from current targetted frame, stops playback. </summary>
    public void StartSimFromTarget()
    {
        // Keeps targetFrame, so the rebuilt simulation is replayed up to the frame that was
        // targeted.
        StopPlaying();
        ReInitializeSim();
    }

    /// <summary>
    /// Both steps move the target by frameStepValue and let SimulateFrames advance or rebuild to
    /// reach it.
    /// </summary>
    void NextFrame()
    {
        StepTargetFrame(1);
        SimulateFrames();
    }

    void PreviousFrame()
    {
        StepTargetFrame(-1);
        SimulateFrames();
    }

    /// <summary>
    /// Skipping to a frame - with a skipping routine for longer jumps.
    /// FrameSkipValue stores stepping value for each skip of used skip routine.
    /// If settings are on, it shows info of how long is left.
    /// </summary>
    /// <param name="newFrame"></param>
    void SkippingToFrame(int newFrame)
    {
        // Restart simulation if we go backwards
        if (useSkippingSystem && newFrame < currentFrame)
        {
            // Restarting resets currentFrame to 0, so the skip-range test below measures from
            // zero.
            StartSimFromZero();
        }

        // Stepping and/or skipping on behalf of settings
        if (useSkippingSystem)
        {
            // With skipValue 100, currentFrame 0 and newFrame 1000, this pass targets frame 100
            // and remembers 1000 as trueTarget.
            if (newFrame > currentFrame + skipValue) //If skip range
            {
                //Set trueTarget
                trueTarget = newFrame;
                newFrame = currentFrame + skipValue;

                //Start skipping
                if (!skipping)
                {
                    // Set only when a skip begins, so progress is measured against the distance at
                    // that moment.
                    initDiff = currentFrame - trueTarget;
                    // Skipper sets skipping to true, which also blocks the public controls until
                    // the skip ends.
                    skipRoutine = StartCoroutine(Skipper());
                }

                //Update skipper progress
                int progress = (int)(100 - (currentFrame - trueTarget) / initDiff * 100);
                // From 0 toward 1000, initDiff is -1000, so at frame 500 progress is 100 - (-500 /
                // -1000 * 100) = 50.
                Actions.Skipping(progress, trueTarget);
            }
            else if (skipping) //Ending skipping
            {
                // Once the remaining distance fits in one chunk, skipping is cleared, ending
                // Skipper's loop after this call and letting SimulateFrames send NewFrame again.
                StopCoroutine(Skipper());
                skipping = false;
            }
        }

        //Normal life procedure / Update for sim.
        SetTargetFrameDirect(newFrame);
        // During a skip the chunk runs here, but SimulateFrames holds back the NewFrame event.
        SimulateFrames();
    }

    /// <summary>
    /// Repeats SkippingToFrame with the remembered target, letting engine frames pass between
    /// chunks while skipping stays true.
    /// </summary>
    IEnumerator Skipper()
    {
        skipping = true;
        while (skipping)
        {
            // Unity treats these yielded values as a wait of one frame each, so two frames pass
            // between chunks.
            yield return 1;
            yield return 30;
            SkippingToFrame(trueTarget);
        }
    }

    /// <summary> Move target frame by multiplying frame step value and clamping the frame. </summary>
    void StepTargetFrame(int frameDir)
    {
        // The target never leaves 0 to MaxFrames, so stepping past either end leaves it at the
        // limit.
        targetFrame = Mathf.Clamp(targetFrame + (frameStepValue * frameDir), 0, MaxFrames);
    }

    /// <summary>
    /// Clamps like StepTargetFrame, so seeking past MaxFrames stops at MaxFrames.
    /// </summary>
    void SetTargetFrameDirect(int frameIn)
    {
        targetFrame = Mathf.Clamp(frameIn, 0, MaxFrames);
    }

    /// <summary> First function signature of simulation per frame. </summary>
    void SimulateFrames()
    {
        // Equal frames need no work; a target behind the current frame forces a full rebuild,
        // which replays forward to the target.
        if (currentFrame == targetFrame)
        {
            return;
        }

        if (targetFrame < currentFrame)
        {
            // ReInitializeSim zeroes currentFrame and calls back into this method, so from frame
            // 10 to target 7 it replays frames 1 to 7.
            ReInitializeSim();
            return;
        }

        // Each pass advances exactly one frame, so seeking from 3 to 8 calls ChangeFrame five
        // times.
        for (int frame = currentFrame; frame < targetFrame; frame++)
        {
            ChangeFrame(1);
        }
        if (!skipping) // OBS
        {
            Actions.NewFrame(currentFrame);
        }
    }

    /// <summary> Make changes for each frame. </summary>
    void ChangeFrame(int mod)
    {
        // The frame counter moves before objects are told, so GoToFrame receives the new frame
        // number.
        currentFrame += mod;
        SendFrame();
    }

    void SendFrame()
    {
        // Both lists are copied first, so objects added or removed while frames run do not change
        // this frame's loop.
        var activeObjectsRef = new List<Object>(activeObjects);
        foreach (var activeObject in activeObjectsRef)
        {
            activeObject.GoToFrame(currentFrame);
        }
        var activeDataObjectsRef = new List<DataObject>(activeDataObjects);
        foreach (var dataObject in activeDataObjectsRef)
        {
            dataObject.GoToFrame(currentFrame);
        }
    }
    #endregion

    /// <summary>
    /// A position is blocked if it lies inside the recorded collision radius of any other physical
    /// object; the checking object's own radius is not used.
    /// </summary>
    public bool CheckPositionAvailable(Object checkingObject, Vector3 positionToCheck)
    {
        //? Testing spawnability ?//
        var available = true;
        var checkingObjectsList = new List<Object>();
        checkingObjectsList.AddRange(physicalObjects);
        // Removing the checking object from the copy stops an object from blocking its own
        // placement.
        checkingObjectsList.Remove(checkingObject);
        foreach (var physObjChecked in checkingObjectsList)
        {
            if (((physObjChecked.ObjectStats.position - positionToCheck).magnitude
                    < physObjChecked.ObjectStats.collRadius))
            {
                available = false;
                break;
            }
        }
        return available;
    }

    /// <summary>
    /// Returns the first active object, in activeObjects order, whose transform lies within its
    /// collision radius of the point, or null.
    /// </summary>
    public Object CheckForObject(Vector3 positionToCheck)
    {
        Object toReturn = null;
        var activeObjectsRef = new List<Object>(activeObjects);
        foreach (var obj in activeObjectsRef)
        {
            var distance = (obj.transform.position - positionToCheck).magnitude;
            if (distance < obj.ObjectStats.collRadius)
            {
                toReturn = obj;
                break;
            }
        }
        return toReturn;
    }
    #region Data
    ////-- DATA ----------------------------
    List<DataObject> dataInactive = new List<DataObject>();

    /// <summary>
    /// Hands the return-probing task to the first inactive data object, or only logs when the pool
    /// is empty.
    /// </summary>
    internal void AssignDataToReturnProbing(Object target, Object source)
    {
        if (dataInactive.Count < 1)
        {
            Debug.Log("No more data available");
            return;
        }
        dataInactive[0].ReceiveTaskReturnProbing(target, source);
    }

    /// <summary>
    /// Collects resource spots whose distance from source is between minRange and maxRange
    /// inclusive, in resourceSpots order.
    /// </summary>
    internal void AssignDataTaskLookForResourceSpot(Object source, float maxRange, float minRange, bool resource, bool product)
    {
        var rawList = new List<FixedObject>();
        foreach (var resourceSpot in resourceSpots)
        {
            var distance = (resourceSpot.transform.position - source.transform.position).magnitude;
            if (distance <= maxRange && distance >= minRange)
            {
                rawList.Add(resourceSpot);
            }
        }

        //// Got "Raw" List - ready to distribute task ////
        var dataObjectRefs = new List<DataObject>();
        var toSpawn = rawList.Count;
        // Tasks go out only if the pool can cover every spot; otherwise none are sent at all.
        if (dataInactive.Count < toSpawn)
        {
            Debug.Log("Disabled spawning for now!");
        }
        else
        {
            for (int i = 0; i < toSpawn; i++)
            {
                // The pairing is fixed before any task goes out: inactive data i scans spot i.
                dataObjectRefs.Add(dataInactive[i]);
            }
        }

        var j = 0;
        foreach (var dataObj in dataObjectRefs)
        {
            dataObj.ReceiveTaskScanForResourceSpots(source, rawList[j], resource, product);
            j++;
        }
    }

    /// <summary>
    /// Sends assigned data to all moveable objects under a certain range.
    /// </summary>
    /// <param name="maxRange">Range from the originating instantiator.</param>
    internal void AssignDataTaskTradeDataToTraders(TradeData tradeData, float maxRange, bool toTraders, bool toGatherers)
    {
        // Selects traders and gatherers within maxRange of the trade data's source, filtered by
        // the two flags; settlers are never included.
        var rawList = new List<MoveableObject>();
        foreach (var moveableObj in moveableObjects)
        {
            var distance = (moveableObj.transform.position - tradeData.source.transform.position).magnitude;
            if (distance <= maxRange)
            {
                if (toTraders)
                {
                    if (moveableObj.ObjectConfig.ObjectType == ObjectType.Trader)
                    {
                        rawList.Add(moveableObj);
                    }
                }

                if (toGatherers)
                {
                    if (moveableObj.ObjectConfig.ObjectType == ObjectType.Gatherer)
                    {
                        rawList.Add(moveableObj);
                    }
                }
            }
        }

        //// Got "Raw" List - ready to distribute task ////
        var dataObjectRefs = new List<DataObject>();
        var toSpawn = rawList.Count;
        // As with spot scanning, a pool too small for every recipient means no deliveries are
        // sent.
        if (dataInactive.Count < toSpawn)
        {
            Debug.Log("Disabled spawning for now!");
        }
        else
        {
            for (int i = 0; i < toSpawn; i++)
            {
                dataObjectRefs.Add(dataInactive[i]);
            }
        }

        var j = 0;
        foreach (var dataObj in dataObjectRefs)
        {
            // Data object j delivers to recipient j in the order the moveables were collected.
            dataObj.ReceiveTaskDeliverTradeData(rawList[j], tradeData);
            j++;
        }
    }


    #endregion

    #region Reports
    ////-- REPORTS (Internal) --------------
    public void AddToInactiveData(DataObject toAdd)
    {
        // Moving data into the pool also drops it from faction counts and from per-frame stepping
        // in SendFrame.
        dataInactive.Add(toAdd);
        factions[toAdd.ObjectStats.factionNumber].numberOfObjectsOfTypeInFaction[ObjectType.Data]--;
        activeDataObjects.Remove(toAdd);
    }

    /// <summary>
    /// Reverses AddToInactiveData; each call shifts the faction count by one, so the two calls must
    /// alternate to keep counts in step with the lists.
    /// </summary>
    public void RemoveFromInactiveData(DataObject toRemove)
    {
        dataInactive.Remove(toRemove);
        factions[toRemove.ObjectStats.factionNumber].numberOfObjectsOfTypeInFaction[ObjectType.Data]++;
        activeDataObjects.Add(toRemove);
    }

    /// <summary>
    /// The spot stops being scanned and stepped but stays in fixedObjects and physicalObjects, so
    /// it still blocks placement.
    /// </summary>
    public void RemoveFromActiveResourceSpots(FixedObject toRemove)
    {
        resourceSpots.Remove(toRemove);
        activeObjects.Remove(toRemove);
    }

    /// <summary>
    /// Only settlers are affected; calls for any other type change nothing.
    /// </summary>
    public void RemoveFromActive(Object toRemove)
    {
        if (toRemove.GetObjectType() == ObjectType.Settler)
        {
            activeObjects.Remove(toRemove);
            factions[toRemove.ObjectStats.factionNumber].numberOfObjectsOfTypeInFaction[ObjectType.Settler]--;
        }
    }
    #endregion

    /// <summary> Get active object of certain type. </summary>
    public Object GetRandomObjectOfType(ObjectType objectType)
    {
        // Draws one non-inactive object of the type at random, searching activeDataObjects for
        // data and physicalObjects for other types, or returns null.
        Object toReturn = null;
        var potentialObjects = new List<Object>();
        if (objectType == ObjectType.Data)
        {
            // Data objects are kept in their own list
            foreach (var dataObject in activeDataObjects)
            {
                if (dataObject.ObjectStats.behaviourState != BehaviourState.Inactive)
                {
                    potentialObjects.Add(dataObject);
                }
            }
        }
        else if (objectType == ObjectType.Settler)
        {
            foreach (var settler in physicalObjects)
            {
                if (settler.GetObjectType() == ObjectType.Settler)
                {
                    if (settler.ObjectStats.behaviourState != BehaviourState.Inactive)
                    {
                        potentialObjects.Add(settler);
                    }
                }
            }
        }
        else
        {
            foreach (var activeObject in physicalObjects)
            {
                if (activeObject.GetObjectType() == objectType)
                {
                    if (activeObject.ObjectStats.behaviourState != BehaviourState.Inactive)
                    {
                        potentialObjects.Add(activeObject);
                    }
                }
            }
        }

        if (potentialObjects.Count > 0)
        {
            // This draw consumes UnityEngine.Random, so calling it shifts the random sequence
            // later code will see.
            toReturn = potentialObjects[UnityEngine.Random.Range(0, potentialObjects.Count)];
        }

        return toReturn;
    }

    #region Playback
    /// <summary>
    /// Faster halves the multiplier and slower doubles it; from 1, one faster press gives 0.5 and a
    /// 0.05-second delay.
    /// </summary>
    public void PlaybackSpeed(bool faster)
    {
        var newSpeedScaler = playbackMultiplier;

        if (faster)
        {
            newSpeedScaler *= 0.5f;
        }
        else
        {
            newSpeedScaler *= 2;
        }

        // The clamp keeps the delay between 0.005 and 1 second at the default base of 0.1.
        playbackMultiplier = Mathf.Clamp(newSpeedScaler, 0.05f, 10);
        playbackSpeed = basePlaybackSpeed * playbackMultiplier;
    }

    /// <summary>
    /// While playing, the first press only pauses; a later press steps one frame.
    /// </summary>
    public void Forward()
    {
        if (skipping) return;

        if (playing)
        {
            StopPlaying();
            return;
        }
        StopPlaying();
        NextFrame();
    }

    /// <summary>
    /// Stepping back goes through SkipToFrame, which may rebuild from zero to reach the earlier
    /// frame.
    /// </summary>
    public void Backward()
    {
        if (skipping) return;

        if (playing)
        {
            StopPlaying();
            return;
        }
        SkipToFrame(currentFrame - 1);
    }

    /// <summary>
    /// Seeking always stops playback before the target changes.
    /// </summary>
    public void SkipToFrame(int newFrame)
    {
        if (skipping) return;

        if (playing)
        {
            StopPlaying();
        }
        SkippingToFrame(newFrame);
    }

    ////--- Play/Pause ---------------------
    public void PlayPause()
    {
        // Toggles between stopped and a new Play coroutine.
        if (skipping) return;

        if (playing)
        {
            StopPlaying();
        }
        else
        {
            playRoutine = StartCoroutine(Play());
        }
    }

    /// <summary>
    /// Does nothing when already playing, so only one Play coroutine runs from here.
    /// </summary>
    public void StartPlaying()
    {
        if (skipping) return;

        if (!playing)
        {
            playRoutine = StartCoroutine(Play());
        }
    }

    /// <summary>
    /// Ignored during a skip, so playback keeps its state until the skip ends.
    /// </summary>
    public void StopPlaying()
    {
        if (skipping) return;

        if (playing)
        {
            playing = false;
            StopCoroutine(playRoutine);
        }
    }

    /// <summary>
    /// Loops until the coroutine is stopped, advancing one frame per wait; playbackSpeed is read on
    /// every wait, so speed changes apply from the next frame.
    /// </summary>
    IEnumerator Play()
    {
        playing = true;
        while (true)
        {
            if (playing && !skipping)
            {
                NextFrame();
            }
            yield return new WaitForSeconds(playbackSpeed);
        }
    }
    #endregion
}
