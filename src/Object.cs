/*
 * Base component for simulated objects. It holds the object's config and per-turn stats, steps
 * them one turn at a time through the overridable Behaviours, and keeps the line, trail and mesh
 * renderers in step with state, highlight and selection. CalculateHardParameters must run before
 * Initialize, because Initialize reads the config's move speed. Trades go through InitiateTrade,
 * which settles a buy and then a sell and returns the partner's updated stats.
 */
using UnityEngine;

public class Object : MonoBehaviour
{
    protected ObjectConfig objectConfig;
    protected ObjectStats objectStats;

    private LineRenderer lineRenderer;

    private MeshRenderer meshRenderer;

    private MeshFilter meshFilter;

    private TrailRenderer trailRenderer;

    private Collider mouseCollider;
    
    public ObjectConfig ObjectConfig
    {
        get
        {
            return objectConfig;
        }
    }
    
    public ObjectStats ObjectStats
    {
        get
        {
            return objectStats;
        }
    }

    public bool highlighted { get; private set; }
    public bool selected { get; private set; }

    /// <summary>
    /// Lookups happen once here; the line, trail and collider sit on this object, while the mesh
    /// renderer and filter may sit on a child.
    /// </summary>
    private void Awake()
    {
        lineRenderer = GetComponent<LineRenderer>();
        trailRenderer = GetComponent<TrailRenderer>();
        meshRenderer = GetComponentInChildren<MeshRenderer>();
        meshFilter = GetComponentInChildren<MeshFilter>();
        mouseCollider = GetComponent<Collider>();
    }

    /// <summary>
    /// Runs exactly one Behaviours step per call, however far away frame is, and does nothing when
    /// frame already equals localFrame.
    /// </summary>
    public void GoToFrame(int frame)
    {
        if (frame == objectStats.localFrame)
        {
            return;
        }
        Behaviours();
        RefreshLineRenderers();
    }

    private void RefreshLineRenderers()
    {
        if (objectStats.behaviourState == BehaviourState.Inactive)
        {
            lineRenderer.enabled = false;
            trailRenderer.enabled = false;
        }
        else
        {
            lineRenderer.SetPosition(0, objectStats.position);
            lineRenderer.SetPosition(1, objectStats.target.position);

            // The target line shows when all effects are on or the object is highlighted, and the
            // trail only when all effects are on. Selection then re-applies its own effects.
            lineRenderer.enabled = UIManager.Instance.showAllEffects || highlighted;
            trailRenderer.enabled = UIManager.Instance.showAllEffects;

            if (!UIManager.Instance.showAllEffects && selected)
            {
                Selected(selected);
            }
        }
    }

    /// <summary>
    /// The default turn only counts the frame, so a repeated GoToFrame for the same frame is
    /// skipped.
    /// </summary>
    protected virtual void Behaviours()
    {
        objectStats.localFrame++;
    }

    protected void SetVisibleMesh(bool visible)
    {
        meshRenderer.enabled = visible;
        mouseCollider.enabled = visible;
    }

    /// <summary>
    /// Returns stock only for the goods this object is configured to sell, and 0 for any other kind
    /// or for None.
    /// </summary>
    public int GetSellingGoods(Goods goodsType)
    {
        int val = 0;
        if (goodsType == objectConfig.Selling)
        {
            switch (goodsType)
            {
                case Goods.Resource:
                    val = objectStats.resource;
                    break;
                case Goods.Product:
                    val = objectStats.product;
                    break;
                case Goods.None:
                    val = 0;
                    break;
            }
        }
        return val;
    }

    public int GetBuyingGoods(Goods goodsType)
    {
        int val = 0;
        if (goodsType == objectConfig.Buying)
        {
            switch (goodsType)
            {
                case Goods.Resource:
                    val = objectStats.resource;
                    break;
                case Goods.Product:
                    val = objectStats.product;
                    break;
                case Goods.None:
                    val = 0;
                    break;
            }
        }
        return val;
    }

    /// <summary>
    /// First this object buys its Buying goods from the initiator at the offer's buy percentage.
    /// Then the initiator buys from this object at the sell percentage. The second pass sees the
    /// result of the first.
    /// </summary>
    public void InitiateTrade(ObjectStats initiator, out ObjectStats initiatorOut)
    {
        initiatorOut = initiator;

        // Calculate trade for us (as buyer)
        BuyFromOtherOrSellFromSelf(true, initiatorOut, out initiatorOut); // Bool determines if should buy or sell

        // Calculate trade for counter source (as seller)
        BuyFromOtherOrSellFromSelf(false, initiatorOut, out initiatorOut); // Bool determines if should buy or sell
        
    }

    private void BuyFromOtherOrSellFromSelf(bool isBuyer, ObjectStats initiator, out ObjectStats initiatorOut)
    {
        ObjectStats buyer;
        ObjectStats seller;

        if (isBuyer)
        {
            buyer = objectStats;
            seller = initiator;
        }
        else
        {
            buyer = initiator;
            seller = objectStats;
        }

        // Goods type and price come from the buyer's Buying type and the initiator's own tradeData
        // percentages.
        Goods type = buyer.self.objectConfig.Buying;

        int price;
        if (isBuyer)
        {
            price = Handler.Instance.marketPrices.GetPriceWithCustomProfits(type, initiator.tradeData.buyPricePercent);
        }
        else
        {
            price = Handler.Instance.marketPrices.GetPriceWithCustomProfits(type, initiator.tradeData.sellPricePercent);
        }

        // The whole sellable stock moves at once or not at all. For example, 15 units at 60 each
        // cost 900, so a buyer with 800 currency gets nothing and both sides stay unchanged.
        int amountSelling = seller.self.GetSellingGoods(type);
        int totalPrice = amountSelling * price;
        if (buyer.currency >= totalPrice && amountSelling > 0)
        {
            // Buy allowed
            if (type == Goods.Resource)
            {
                buyer.resource += amountSelling;
            }
            else
            {
                buyer.product += amountSelling;
            }
            buyer.currency -= totalPrice;

            seller.currency += totalPrice;
            if (type == Goods.Resource)
            {
                seller.resource -= amountSelling;
            }
            else
            {
                seller.product -= amountSelling;
            }
        }

        if (isBuyer)
        {
            objectStats = buyer;
            initiatorOut = seller;
        }
        else
        {
            objectStats = seller;
            initiatorOut = buyer;
        }        
    }

    public virtual void SendReturnProbe(Object returnTarget)
    {
        Handler.Instance.AssignDataToReturnProbing(returnTarget, this);
    }

    public ObjectType GetObjectType()
    {
        return objectConfig.ObjectType;
    }

    public void SetHome(Object newHome)
    {
        objectStats.home = newHome;
    }

    protected virtual void RefreshDirection()
    {
        Vector3 dis = objectStats.target.position - transform.position;
        float magnitude = dis.magnitude;
        // Within one step of the target, a Moving object drops to None; otherwise it faces the
        // target and moveDir becomes the unit vector toward it.
        if (magnitude <= objectConfig.BaseMoveSpeed)
        {
            if (objectStats.behaviourState == BehaviourState.Moving)
            {
                objectStats.behaviourState = BehaviourState.None;
            }
        }
        else
        {
            Vector3 dir = dis / magnitude;
            objectStats.moveDir = dir;
            transform.LookAt(objectStats.target.position);

            lineRenderer.SetPosition(0, transform.position);
            lineRenderer.SetPosition(1, objectStats.target.position);
        }

    }

    internal virtual void Initialize(ObjectStats objectStatsIn)
    {
        // Stats are set before aiming because RefreshDirection and the line refresh read position
        // and target from them.
        objectStats = objectStatsIn;
        this.transform.position = objectStats.startPos;

        RefreshDirection();
        RefreshLineRenderers();
    }

    internal void CalculateHardParameters(ObjectConfig objectConfigIn)
    {
        objectConfig = objectConfigIn;

        trailRenderer.material = objectConfig.BaseMaterial;
        // The trail's material is tinted with the config color and then reused by the line and,
        // when UseMaterialForMesh is set, by the mesh.
        trailRenderer.material.SetColor("_BaseColor", objectConfig.BaseColor);
        lineRenderer.material = trailRenderer.material;
        meshFilter.mesh = objectConfig.Mesh;

        if (objectConfig.UseMaterialForMesh)
        {
            meshRenderer.material = trailRenderer.material;
        }
    }

    protected void CalculateAndSetTask()
    {
        // Wraps to the first task after the last; with three tasks, index 2 becomes 0.
        objectStats.currentTask = (objectStats.currentTask + 1) % objectConfig.ConfigData.taskBehaviours.Count;
    }

    internal void DestroySelf()
    {
        Destroy(this.gameObject);
    }

    public TaskType GetCurrentTask()
    {
        return ObjectConfig.TaskBehaviours[objectStats.currentTask].TaskType;
    }

    public void Highlight(bool highlight)
    {
        highlighted = highlight;

        // When all effects are on the line stays on regardless, and while selected it is left as
        // the selection set it.
        if (!selected && !UIManager.Instance.showAllEffects)
        {
            lineRenderer.enabled = highlighted;
        }
    }

    public void Selected(bool select)
    {
        selected = select;

        if (!UIManager.Instance.showAllEffects)
        {
            if (!highlighted)
            {
                lineRenderer.enabled = selected;
            }
            // When all effects are off, selection drives the trail, and drives the line too unless
            // highlighting already keeps it on.
            trailRenderer.enabled = selected;
        }
    }

    public virtual string GetStringForTooltip()
    {
        return "Not configured";
    }
}
