/*
 * Turn-by-turn driver for objects that travel and run tasks. Behaviours dispatches on
 * behaviourState to the configured movement behaviour or to the current task behaviour, takes the
 * updated stats back through out parameters, and moves to the next task when a task returns false.
 * Trade offers and probe results arrive between turns through ReceiveTradeData and
 * ReceiveReturnProbe, and either can retarget the object.
 */
using System;
using UnityEngine;

public class MoveableObject : Object
{    
    
    internal override void Initialize(ObjectStats objectStatsIn)
    {
        base.Initialize(objectStatsIn);
        // Moving objects are made visible once the base has placed them and aimed them at their
        // target.
        SetVisibleMesh(true);
    }

    protected override void Behaviours()
    {
        // When supplies drop below 1000 turns, any non-Settler whose current task is not Resupply
        // is switched to task index 0 and restarted in DoingTask with its counters cleared. This
        // check runs every turn, before the state switch.
        if (objectStats.turnsBeforeResupplyRemaining < 1000 && GetCurrentTask() != TaskType.Resupply && GetObjectType() != ObjectType.Settler)
        {
            objectStats.currentTask = 0;
            objectStats.behaviourState = BehaviourState.DoingTask;
            objectStats.taskTurnsDone = 0;
            objectStats.currentStateAttempts = 0;
        }
        

        switch (objectStats.behaviourState)
        {
            case BehaviourState.Moving:
                // The returned continue flag is ignored here; only the stats written back through
                // the out parameter are used.
                objectConfig.ConfigData.movementBehaviour.PerformBehaviourAndContinue(objectStats, objectConfig, out objectStats);
                break;
            case BehaviourState.Moved:
                objectStats.behaviourState = BehaviourState.DoingTask;
                break;
            case BehaviourState.DoingTask:
                bool taskDone = objectConfig.ConfigData.taskBehaviours[objectStats.currentTask]
                .PerformBehaviourAndContinue(objectStats, objectConfig, out objectStats);
                // A task that returns false moves the index to the next task, wrapping after the
                // last one; the state stays as the task left it.
                if (!taskDone)
                {
                    CalculateAndSetTask();
                }
                break;
            case BehaviourState.TaskDone:
                // In TaskDone or None, a SetInactive task hides the object, removes it from
                // Handler's active set and parks it in Inactive. From then on, each turn only
                // counts down supplies and frames.
                if (GetCurrentTask() == TaskType.SetInactive)
                {
                    SetVisibleMesh(false);
                    Handler.Instance.RemoveFromActive(this);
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
                    Handler.Instance.RemoveFromActive(this);
                    objectStats.behaviourState = BehaviourState.Inactive;
                }
                else
                {
                    objectStats.behaviourState = BehaviourState.DoingTask;
                }
                break;
            case BehaviourState.Inactive:
                break;
            default:
                break;
        }
        // Both counters advance on every call, Inactive turns included; localFrame lets GoToFrame
        // skip a frame that has already been reached.
        objectStats.turnsBeforeResupplyRemaining--;
        objectStats.localFrame++;
    }

    /// <summary>
    /// Weighs an incoming trade offer. Unless the current task is LookForDeals, the offer is
    /// considered only while trading with an existing partner, and only if it beats the current
    /// deal; every other case returns unchanged. An accepted offer replaces tradeData and points
    /// work and target at the offer's source.
    /// </summary>
    public void ReceiveTradeData(TradeData tradeDataIn)
    {
        int thisSellGoods = GetSellingGoods(ObjectConfig.Selling);
        int thisBuyGoods = GetBuyingGoods(ObjectConfig.Buying);
        bool checkOtherTrades = true;

        if (objectConfig.ConfigData.taskBehaviours[objectStats.currentTask].TaskType != TaskType.LookForDeals)
        {
            if (objectConfig.ConfigData.taskBehaviours[objectStats.currentTask].TaskType == TaskType.Trade
                && objectStats.tradeData.source != null)
            {
                // Determine distance
                Vector3 incomingDistance = transform.position - tradeDataIn.source.transform.position;
                float incomingMagnitude = incomingDistance.magnitude;

                Vector3 currentDistance = transform.position - objectStats.tradeData.source.transform.position;
                float currentMagnitude = currentDistance.magnitude;


                // The selling side is checked first; the buying comparison runs only when this
                // branch's condition fails.
                if (thisSellGoods >= 10 && objectConfig.Selling == tradeDataIn.buying)
                {
                    if (ObjectConfig.Selling != Goods.None)
                    {
                        checkOtherTrades = false;                      

                        // Deals are valued on the whole stock at each offer's percentage. For
                        // example, 20 units at base 50 and 120 percent give 20 * 60 = 1200,
                        // against 1000 at 100 percent, a gain of 200. That is accepted only if the
                        // new partner is also nearer, while a gain above 1000 wins at any
                        // distance.
                        int incomingValue = thisSellGoods * Handler.Instance.marketPrices.
                            GetPriceWithCustomProfits(tradeDataIn.buying, tradeDataIn.buyPricePercent);

                        int currentValue = thisSellGoods * Handler.Instance.marketPrices.
                            GetPriceWithCustomProfits(objectStats.tradeData.buying, objectStats.tradeData.buyPricePercent);

                        int valueGain = incomingValue - currentValue;

                        if ((incomingMagnitude < currentMagnitude && valueGain >= 0) || valueGain > 1000)
                        {
                            // Continue below in function
                        }
                        else
                        {
                            checkOtherTrades = true;
                        }
                    }                    
                }
                else if (thisBuyGoods < 10 && objectConfig.Buying == tradeDataIn.selling)
                {
                    if (ObjectConfig.Buying != Goods.None)
                    {
                        checkOtherTrades = false;
                        int incomingValue = thisBuyGoods * Handler.Instance.marketPrices.
                            GetPriceWithCustomProfits(tradeDataIn.selling, tradeDataIn.sellPricePercent);

                        int currentValue = thisBuyGoods * Handler.Instance.marketPrices.
                            GetPriceWithCustomProfits(objectStats.tradeData.selling, objectStats.tradeData.sellPricePercent);

                        int valueGain = incomingValue - currentValue;

                        // Same rule as the selling side, split into two branches: a nearer offer
                        // that is no worse, or a gain above 1000.
                        if (incomingMagnitude < currentMagnitude && valueGain >= 0)
                        {
                            // Continue below in function
                        }
                        else if (valueGain > 1000)
                        {
                            // Continue below in function
                        }
                        else
                        {
                            checkOtherTrades = true;
                        }
                    }
                    
                }
            }

            if (checkOtherTrades)
            {
                return;
            }
        }

        // Check buying and selling relevant
        if (objectConfig.Selling == tradeDataIn.buying)
        {
            // Acceptance needs at least 10 units to sell, or fewer than 10 held of the bought
            // goods. Both checks may pass, and each stores the same offer.
            if (ObjectConfig.Selling != Goods.None)
            {
                if (thisSellGoods >= 10)
                {
                    objectStats.tradeData = tradeDataIn;
                    objectStats.work = objectStats.tradeData.source;
                    objectStats.target = objectStats.tradeData.source.transform;
                }
            }
        }

        if (objectConfig.Buying == tradeDataIn.selling)
        {
            if (ObjectConfig.Buying != Goods.None)
            {
                if (thisBuyGoods < 10)
                {
                    objectStats.tradeData = tradeDataIn;
                    objectStats.work = objectStats.tradeData.source;
                    objectStats.target = objectStats.tradeData.source.transform;
                }
            }
        }
    }

    public void ReceiveReturnProbe(Object target)
    {
        // Probe results are taken only while the current task is SendOutScanProbes. The found
        // object becomes both work place and target, and the task resumes.
        if (objectConfig.ConfigData.taskBehaviours[objectStats.currentTask].TaskType == TaskType.SendOutScanProbes)
        {
            objectStats.work = target;
            objectStats.target = target.transform;
            objectStats.behaviourState = BehaviourState.DoingTask;
        }
    }

    public override string GetStringForTooltip()
    {
        string str = name + ":" +
            "\nState: " + objectStats.behaviourState.ToString() +
            "\nTask: " + GetCurrentTask().ToString() +
            "\nTarget: " + objectStats.target.name;
        // Settlers show only name, state, task and target. Other objects add currency, supplies,
        // resource stock for Gatherers or product stock for the rest, and trade percentages while
        // trading.
        if (GetObjectType() != ObjectType.Settler)
        {
            if (GetCurrentTask() == TaskType.Trade)
            {
                str += "\nBuy %: " + objectStats.tradeData.buyPricePercent.ToString() +
                "\nSell %: " + objectStats.tradeData.sellPricePercent.ToString();
            }
            str += "\nCurrency: " + objectStats.currency.ToString();
            if (GetObjectType() == ObjectType.Gatherer)
            {
                str += "\nResource: " + objectStats.resource.ToString();
            }
            else
            {
                str += "\nProduct: " + objectStats.product.ToString();
            }
            str += "\nSupplies: " + objectStats.turnsBeforeResupplyRemaining.ToString();
        }

        if (Handler.Instance.factionModeActive)
        {
            str += "\nFaction: " + Handler.Instance.factions[objectStats.factionNumber].factionName;
        }

        return str;
    }
}
