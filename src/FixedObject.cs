/*
 * Runs stationary objects: refiners, stations and resource spots. Behaviours keeps such an object
 * busy. When a task behaviour returns false, CalculateAndSetTask picks the next one, and a
 * SetInactive task hides the object and takes it off Handler's active resource spots.
 * CalculateTradeDemands turns resource and product stock into buy and sell price percents stored
 * in objectStats.tradeData. ResupplyShip, Mine and AddChildren let other objects change that stock
 * and count.
 */
using UnityEngine;

public class FixedObject : Object
{
    internal override void Initialize(ObjectStats objectStatsIn)
    {
        base.Initialize(objectStatsIn);
        SetVisibleMesh(true);
        // Prices are set at start-up so trade data exists before any task reads it.
        CalculateTradeDemands();
    }

    protected override void Behaviours()
    {
        switch (objectStats.behaviourState)
        {
            case BehaviourState.DoingTask:
                // A false result ends the current task, and a new one is chosen at once.
                if (!objectConfig.ConfigData.taskBehaviours[objectStats.currentTask].PerformBehaviourAndContinue(objectStats, objectConfig, out objectStats))
                {
                    CalculateAndSetTask();
                }
                break;
            case BehaviourState.TaskDone:
                // TaskDone and None are handled the same way, and any other state, including
                // Inactive, does nothing but count the frame.
                if (GetCurrentTask() == TaskType.SetInactive)
                {
                    SetVisibleMesh(false);
                    Handler.Instance.RemoveFromActiveResourceSpots(this);
                    objectStats.behaviourState = BehaviourState.Inactive;
                }
                else
                {
                    objectStats.behaviourState = BehaviourState.DoingTask;
                }
                break;
            case BehaviourState.None:
                if (GetCurrentTask() == TaskType.SetInactive)
                {
                    SetVisibleMesh(false);
                    Handler.Instance.RemoveFromActiveResourceSpots(this);
                    objectStats.behaviourState = BehaviourState.Inactive;
                }
                else
                {
                    objectStats.behaviourState = BehaviourState.DoingTask;
                }
                break;
        }

        objectStats.localFrame++;
    }

    public TradeData CalculateTradeDemands()
    {
        // Lower stock gives a higher percent. For a refiner with resource 30 and product 20, buy
        // is 750 and sell stays 500; with resource 600 and product 10, buy is 250 and sell is 150.
        if (GetObjectType() == ObjectType.Refiner)
        {
            int sell = 500;
            int buy = 500;

            if (objectStats.resource > 500)
            {
                buy = 250;
            }
            else if (objectStats.resource < 10)
            {
                buy = 1000;
            }
            else if (objectStats.resource < 50)
            {
                buy = 750;
            }

            if (objectStats.product > 30)
            {
                sell = 200;
            }
            else if (objectStats.product < 15)
            {
                sell = 150;
            }

            objectStats.tradeData = new TradeData()
            {
                source = objectStats.self,
                buyPricePercent = buy,
                sellPricePercent = sell,
                buyAmount = 10,
                sellAmount = 10,
                buying = objectConfig.Buying,
                selling = objectConfig.Selling
            };
        }
        else if (GetObjectType() == ObjectType.Station)
        {
            int buy = 500;
            int sell = 100;

            if (objectStats.product > 110)
            {
                buy = 250;
            }
            else if (objectStats.product < 10)
            {
                buy = 1000;
            }

            objectStats.tradeData = new TradeData()
            {
                source = objectStats.self,
                buyPricePercent = buy,
                sellPricePercent = sell,
                buyAmount = 10,
                sellAmount = 10,
                buying = objectConfig.Buying,
                selling = objectConfig.Selling
            };
        }

        return objectStats.tradeData;
    }

    public bool ResupplyShip()
    {
        bool valid = false;

        // One unit of product is swapped for 500 currency; with no product the call returns false
        // and nothing changes.
        if (objectStats.product >= 1)
        {
            valid = true;
            objectStats.product--;
            objectStats.currency += 500;
        }

        return valid;
    }

    public bool Mine(int mined)
    {
        bool valid = false;

        // The check is only that some resource is left, so the whole mined amount is taken even if
        // it is more than what remains.
        if (objectStats.resource > 0)
        {
            valid = true;
            objectStats.resource -= mined;
        }

        return valid;
    }

    public void AddChildren(int toAdd)
    {
        // The running total shows up as "Registered Ships" in the tooltip.
        objectStats.childrenSpawned += toAdd;
    }

    public override string GetStringForTooltip()
    {
        string toReturn = name + ":" + "\nState: " + objectStats.behaviourState.ToString() + "\nTask: " + GetCurrentTask().ToString();

        // Resource spots show only their resource, while refiners and other types show prices,
        // stock and currency.
        if (GetObjectType() != ObjectType.ResourceSpot)
        {
            if (GetObjectType() == ObjectType.Refiner)
                toReturn += "\nBuy %: " + objectStats.tradeData.buyPricePercent + "\nResource: " + objectStats.resource +
                        "\nSell %: " + objectStats.tradeData.sellPricePercent + "\nProduct: " + objectStats.product + "\nCurrency: " + objectStats.currency;
            else
                toReturn += "\nBuy %: " + objectStats.tradeData.buyPricePercent + "\nProduct: " + objectStats.product +
                        "\nCurrency: " + objectStats.currency + "\nRegistered Ships: " + objectStats.childrenSpawned;

            if (Handler.Instance.factionModeActive)
            {
                // factionNumber is used as an index into Handler's factions list when faction mode
                // is on.
                toReturn += "\nFaction: " + Handler.Instance.factions[objectStats.factionNumber].factionName;
            }
        }
        else
        {
            toReturn += "\nResource: " + objectStats.resource;
        }



        return toReturn;
    }
}
