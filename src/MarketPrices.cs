/*
 * Immutable price table for the two tradable goods, with helpers that turn a base price into a
 * whole-number price at a given percentage. Goods.None yields 0, and unknown kinds log a message
 * and also yield 0.
 */
using UnityEngine;

[System.Serializable]
public struct MarketPrices
{
    public readonly int resourceBasePrice;
    public readonly int productBasePrice;

    /// <summary>
    /// Percentage applied by GetPriceWithStandardProfit, where 100 means the base price unchanged.
    /// </summary>
    public readonly float standardProfitPercent;

    // Konstruktör
    public MarketPrices(int resourceBasePrice, int productBasePrice, float standardProfitPercent)
    {
        this.resourceBasePrice = resourceBasePrice;
        this.productBasePrice = productBasePrice;
        this.standardProfitPercent = standardProfitPercent;
    }

    public int GetBasePrice(Goods goodsType)
    {
        int val = 0;
        switch (goodsType)
        {
            case Goods.Resource:
                val = resourceBasePrice;
                break;
            case Goods.Product:
                val = productBasePrice;
                break;
            case Goods.None:
                break;
            default:
                Debug.Log("Price/Goods not implemented");
                break;
        }
        return val;
    }

    public int GetPriceWithStandardProfit(Goods goodsType)
    {
        int val = 0;
        switch (goodsType)
        {
            case Goods.Resource:
                // The result is the given percentage of the base price, truncated. Base 50 at 120
                // gives 50 / 100 * 120 = 60, and base 7 at 110 gives 7.7, stored as 7.
                val = (int)(resourceBasePrice / 100f * standardProfitPercent);
                break;
            case Goods.Product:
                val = (int)(productBasePrice / 100f * standardProfitPercent);
                break;
            case Goods.None:
                break;
            default:
                Debug.Log("Price/Goods not implemented");
                break;
        }
        return val;
    }

    public int GetPriceWithCustomProfits(Goods goodsType, float profitPercent)
    {
        int val = 0;
        switch (goodsType)
        {
            case Goods.Resource:
                // Same formula with the caller's percentage; the trade code passes an offer's buy
                // or sell percent here.
                val = (int)(resourceBasePrice / 100f * profitPercent);
                break;
            case Goods.Product:
                val = (int)(productBasePrice / 100f * profitPercent);
                break;
            case Goods.None:
                break;
            default:
                Debug.Log("Price/Goods not implemented");
                break;
        }
        return val;
    }
}
