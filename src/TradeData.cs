/*
 * Trade offer passed between objects: the offering source, the goods it buys and sells, and the
 * percentages MarketPrices applies to base prices. ReceiveTradeData matches an offer's buying
 * against the receiver's Selling.
 */
using UnityEngine;

[System.Serializable]
public struct TradeData
{
    public Object source;

    public int buyPricePercent;
    public int sellPricePercent;

    public int buyAmount;
    public int sellAmount;

    public Goods buying;
    public Goods selling;

    public TradeData(Object source, int buyPricePercent, int buyAmount, int sellPricePercent, int sellAmount, Goods buying, Goods selling)
    {
        this.source = source;
        this.buyPricePercent = buyPricePercent;
        this.sellPricePercent = sellPricePercent;
        this.buyAmount = buyAmount;
        this.sellAmount = sellAmount;
        this.buying = buying;
        this.selling = selling;
    }
}
