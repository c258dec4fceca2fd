/*
 * Drives the shared scene through SceneTest's Seek and Unit helpers and checks the economy both
 * end to end and one rule at a time. The long run asserts what three thousand frames of play must
 * produce. The narrower tests seek a little, then overwrite a unit's ObjectStats, push them back
 * with Initialize and call one trade, offer or task behaviour directly. Task behaviours are taken
 * from scene.assets by index and handed a live unit's stats and config, and their out stats are
 * read rather than the unit's own.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary> Job 7: the economy's chains, and the rules they rest on. </summary>
public class EconomyTests : SceneTest
{
    [Fact]
    public void SettlersFoundSettlementsWhoseShipsMineTradeResupplyAndSpawn()
    {
        string printed = Seek(3000);

        Assert.Contains("Settlements: 2", printed);
        // A founding settler counts as used up: its state must be Inactive and its renderer off,
        // while the next settler takes Station 1 as home and the station shows both spending and
        // at least five children.
        MoveableObject founder = Unit<MoveableObject>("Settler 1");
        Assert.Equal(BehaviourState.Inactive, founder.ObjectStats.behaviourState);
        Assert.False(founder.GetComponent<MeshRenderer>().enabled);
        FixedObject station = Unit<FixedObject>("Station 1");
        Assert.True(station.ObjectStats.childrenSpawned >= 5);
        Assert.Equal(station, Unit<MoveableObject>("Settler 2").ObjectStats.home);
        Assert.True(station.ObjectStats.currency < 100000);
        Assert.True(Unit<MoveableObject>("Trader 1").ObjectStats.currency > 2000);
        MoveableObject gatherer = Unit<MoveableObject>("Gatherer 1");
        Assert.True(gatherer.ObjectStats.currency > 1000);
        Assert.True(gatherer.ObjectStats.turnsBeforeResupplyRemaining > 1000);
        // List.Find gives null when no spot is both a resource spot and inactive, so the next line
        // then throws and fails the test; the retired spot found must be emptied and hidden.
        FixedObject retired = Host.FindAll<FixedObject>().Find(spot => spot.GetObjectType() == ObjectType.ResourceSpot
            && spot.ObjectStats.behaviourState == BehaviourState.Inactive);
        Assert.True(retired.ObjectStats.resource <= 0);
        Assert.False(retired.GetComponent<MeshRenderer>().enabled);
    }

    /// <summary>
    /// Neighbouring rows straddle each stock threshold: a refiner's buy percent is 1000 at 9
    /// resource, 750 at 10, 500 at 50 and 250 at 501, and its sell percent 150 at 14 product, 500
    /// at 15 and 30, and 200 at 31; a station's buy percent follows its product (1000 at 9, 500 at
    /// 110, 250 at 111) while its sell percent stays 100.
    /// </summary>
    [Theory]
    [InlineData(ObjectType.Refiner, 9, 14, 1000, 150)]
    [InlineData(ObjectType.Refiner, 10, 15, 750, 500)]
    [InlineData(ObjectType.Refiner, 50, 30, 500, 500)]
    [InlineData(ObjectType.Refiner, 501, 31, 250, 200)]
    [InlineData(ObjectType.Station, 0, 9, 1000, 100)]
    [InlineData(ObjectType.Station, 0, 110, 500, 100)]
    [InlineData(ObjectType.Station, 0, 111, 250, 100)]
    public void TradeDemandsFollowTheStocks(ObjectType type, int resource, int product, int buyPercent, int sellPercent)
    {
        Seek(100);
        FixedObject building = Unit<FixedObject>(type == ObjectType.Refiner ? "Refiner 1" : "Station 1");
        ObjectStats stats = building.ObjectStats;
        stats.resource = resource;
        stats.product = product;

        // The asserts read the building after Initialize, so Initialize must derive tradeData from
        // the stocks just set.
        building.Initialize(stats);

        Assert.Equal(buyPercent, building.ObjectStats.tradeData.buyPricePercent);
        Assert.Equal(sellPercent, building.ObjectStats.tradeData.sellPricePercent);
    }

    [Fact]
    public void ATradeMovesTheWholeStockOnlyWhenTheBuyerCanPayAllOfIt()
    {
        Seek(100);
        FixedObject refiner = Unit<FixedObject>("Refiner 1");
        MoveableObject gatherer = Unit<MoveableObject>("Gatherer 1");
        ObjectStats seller = gatherer.ObjectStats;
        seller.resource = 12;
        seller.currency = 0;
        // The asserts fix the cost of the 12 units at 120 currency: a buyer holding 119 must leave
        // both sides untouched, while one holding exactly 120 takes all 12 and is left with
        // nothing.
        seller.tradeData = new TradeData(refiner, 1000, 10, 150, 10, Goods.Resource, Goods.Product);
        gatherer.Initialize(seller);
        ObjectStats buyer = refiner.ObjectStats;
        buyer.resource = 0;
        buyer.currency = 119;
        refiner.Initialize(buyer);

        // after holds the seller's stats once the call returns; on a refused trade the resource
        // comes back still 12.
        refiner.InitiateTrade(seller, out ObjectStats after);
        Assert.Equal(12, after.resource);
        Assert.Equal(119, refiner.ObjectStats.currency);

        // Only the buyer's purse changes before the second attempt, and Initialize runs again so
        // the refiner holds the 120.
        buyer.currency = 120;
        refiner.Initialize(buyer);
        refiner.InitiateTrade(seller, out after);
        Assert.Equal(0, after.resource);
        Assert.Equal(120, after.currency);
        Assert.Equal(12, refiner.ObjectStats.resource);
        Assert.Equal(0, refiner.ObjectStats.currency);
    }

    [Fact]
    public void ATradingShipSwitchesOnlyToANearerEqualOfferOrOneWorthOver1000More()
    {
        Seek(3000);
        MoveableObject trader = Unit<MoveableObject>("Trader 1");
        FixedObject far = Unit<FixedObject>("Station 1");
        FixedObject near = Unit<FixedObject>("Station 2");

        // Station 2 sits at startPos, so it is the nearer one. The cases cover an equal 500 offer
        // from the nearer station, which is taken, and a 250 offer from the nearer station while
        // holding 500 from the far one, which is refused. The last is a 1000 offer from the far
        // station while holding 250 from the near one, which is taken despite the distance.
        Assert.Same(near, OfferWhileTrading(trader, near.transform.position, new TradeData(far, 500, 10, 100, 10, Goods.Product, Goods.None),
            new TradeData(near, 500, 10, 100, 10, Goods.Product, Goods.None)));
        Assert.Same(far, OfferWhileTrading(trader, near.transform.position, new TradeData(far, 500, 10, 100, 10, Goods.Product, Goods.None),
            new TradeData(near, 250, 10, 100, 10, Goods.Product, Goods.None)));
        Assert.Same(far, OfferWhileTrading(trader, near.transform.position, new TradeData(near, 250, 10, 100, 10, Goods.Product, Goods.None),
            new TradeData(far, 1000, 10, 100, 10, Goods.Product, Goods.None)));
    }

    /// <summary>
    /// Puts the ship on task 2 with 20 product at the given position and current as its deal, then
    /// offers a second deal and returns the source the ship keeps.
    /// </summary>
    static Object OfferWhileTrading(MoveableObject ship, Vector3 position, TradeData current, TradeData offer)
    {
        ObjectStats stats = ship.ObjectStats;
        stats.currentTask = 2;
        stats.product = 20;
        stats.startPos = position;
        stats.tradeData = current;
        ship.Initialize(stats);
        ship.ReceiveTradeData(offer);
        return ship.ObjectStats.tradeData.source;
    }

    [Fact]
    public void ResupplyHeadsHomeThenBuysOneProductOrRetiresWhenBroke()
    {
        Seek(100);
        // Index 0 of the gatherer's task behaviours is driven directly with the live gatherer's
        // config; each call returns whether to continue and hands back new stats through out.
        TaskBehaviour resupply = scene.assets.gatherer.taskBehaviours[0];
        MoveableObject gatherer = Unit<MoveableObject>("Gatherer 1");
        FixedObject home = Unit<FixedObject>("Station 1");
        ObjectStats stats = gatherer.ObjectStats;
        stats.turnsBeforeResupplyRemaining = 999;
        stats.currency = 600;
        stats.target = Unit<FixedObject>("Refiner 1").transform;

        // 999 turns left with a target elsewhere must turn the gatherer round: the call returns
        // true, retargets Station 1 and starts Moving.
        Assert.True(resupply.PerformBehaviourAndContinue(stats, gatherer.ObjectConfig, out stats));
        Assert.Same(home.transform, stats.target);
        Assert.Equal(BehaviourState.Moving, stats.behaviourState);

        // Marking every task turn done stands for arrival; the call then ends with false, restores
        // 3000 turns, takes 100 currency (600 to 500) and removes one product from Station 1's
        // stock.
        stats.taskTurnsDone = gatherer.ObjectConfig.TaskTurns;
        int product = home.ObjectStats.product;
        Assert.False(resupply.PerformBehaviourAndContinue(stats, gatherer.ObjectConfig, out ObjectStats resupplied));
        Assert.Equal(3000, resupplied.turnsBeforeResupplyRemaining);
        Assert.Equal(500, resupplied.currency);
        Assert.Equal(product - 1, home.ObjectStats.product);

        // The same arrived stats with 499 currency must retire the gatherer instead.
        stats.currency = 499;
        resupply.PerformBehaviourAndContinue(stats, gatherer.ObjectConfig, out ObjectStats broke);
        Assert.Equal(BehaviourState.Inactive, broke.behaviourState);
    }

    [Fact]
    public void StationsSpawnSettlersEveryFifthChildUpToTheTwentiethTradersEveryNinthElseGatherers()
    {
        Seek(100);
        // Index 1 of the station's task behaviours spawns; one call with 100 product must bring
        // childrenSpawned to 2.
        TaskBehaviour spawn = scene.assets.station.taskBehaviours[1];
        FixedObject station = Unit<FixedObject>("Station 1");
        ObjectStats stats = station.ObjectStats;
        stats.product = 100;
        spawn.PerformBehaviourAndContinue(stats, station.ObjectConfig, out stats);
        Assert.Equal(2, stats.childrenSpawned);

        stats.product = 10000;
        var spawned = new List<ObjectType>();
        // child is the number of the child being spawned, so spawned[child - 3] is that child's
        // type. The newest ship is taken as the last MoveableObject the host lists, and a settler
        // must cost 100 product where other ships cost 10.
        for (int child = 3; child <= 27; child++)
        {
            int before = stats.product;
            spawn.PerformBehaviourAndContinue(stats, station.ObjectConfig, out stats);
            List<MoveableObject> ships = Host.FindAll<MoveableObject>();
            spawned.Add(ships[ships.Count - 1].GetObjectType());
            Assert.Equal(spawned[^1] == ObjectType.Settler ? 100 : 10, before - stats.product);
        }

        // Children 5, 10, 15 and 20 are settlers, hence the count of 4; child 25 is a multiple of
        // five past the twentieth, so it is a gatherer, and 27, a multiple of nine, is a trader.
        Assert.Equal(ObjectType.Settler, spawned[5 - 3]);
        Assert.Equal(ObjectType.Trader, spawned[9 - 3]);
        Assert.Equal(ObjectType.Settler, spawned[20 - 3]);
        Assert.Equal(ObjectType.Gatherer, spawned[25 - 3]);
        Assert.Equal(ObjectType.Trader, spawned[27 - 3]);
        Assert.Equal(4, spawned.FindAll(type => type == ObjectType.Settler).Count);
    }

    [Fact]
    public void ProbesGoOutToEverySpotInTheRingOrToNoneWhenTooFewCarriersAreFree()
    {
        // No seek here: the scene is at frame 0, with the 60 carriers and 40 resource spots built
        // at start.
        MoveableObject settler = Unit<MoveableObject>("Settler 1");

        // The first call must send 40 carriers out, one per spot; a second call would need 40 more
        // but only 20 are free, so none leave and the count stays 40.
        Handler.AssignDataTaskLookForResourceSpot(settler, 2000, 0, true, false);
        Assert.Equal(40, ActiveCarriers());

        Handler.AssignDataTaskLookForResourceSpot(settler, 2000, 0, true, false);
        Assert.Equal(40, ActiveCarriers());
    }

    [Fact]
    public void AProbeScanningForProductOnlyReportsNoResourceSpotBack()
    {
        MoveableObject settler = Unit<MoveableObject>("Settler 1");
        DataObject probe = Host.FindAll<DataObject>()[0];
        probe.ReceiveTaskScanForResourceSpots(settler, Unit<FixedObject>("Resource Spot 1"), false, true);

        // Index 1 of the data carrier's task behaviours is the scan; afterwards the probe must be
        // TaskDone and still the only active carrier, so it sent no others out.
        scene.assets.data.taskBehaviours[1].PerformBehaviourAndContinue(probe.ObjectStats, probe.ObjectConfig, out ObjectStats scanned);

        Assert.Equal(BehaviourState.TaskDone, scanned.behaviourState);
        Assert.Equal(1, ActiveCarriers());
    }

    /// <summary>
    /// Counts carriers in any state but Inactive, whatever their task.
    /// </summary>
    static int ActiveCarriers()
    {
        return Host.FindAll<DataObject>().FindAll(carrier => carrier.ObjectStats.behaviourState != BehaviourState.Inactive).Count;
    }
}
