/*
 * Lightweight per-object view of a ConfigData asset plus an identifier, exposing its fields and
 * its nested movement, size, turn and visual parameter assets as flat read-only properties. Every
 * property reads the asset on each access, so a config built without an asset throws a
 * NullReferenceException on every property except uniqueID and ConfigData.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public struct ObjectConfig
{
    private ConfigData configData;

    public readonly string uniqueID;

    public readonly ConfigData ConfigData
    {
        get
        {
            return configData;
        }
    }

    public readonly ObjectType ObjectType
    {
        get
        {
            return configData.objectType;
        }
    }

    /// <summary>
    /// Length of one movement step: MoveBehaviour scales the unit move direction by it, and
    /// RefreshDirection treats a target within this distance as reached.
    /// </summary>
    public readonly float BaseMoveSpeed
    {
        get
        {
            return configData.movementParameters.BaseMoveSpeed;
        }
    }

    /// <summary>
    /// Returns the asset's own list, so task indices taken from it match ConfigData.taskBehaviours.
    /// </summary>
    public readonly List<TaskBehaviour> TaskBehaviours
    {
        get
        {
            return configData.taskBehaviours;
        }
    }

    public readonly Goods Selling
    {
        get
        {
            return configData.selling;
        }
    }

    public readonly Goods Buying
    {
        get
        {
            return configData.buying;
        }
    }

    public readonly int StartingCurrency
    {
        get
        {
            return configData.startingCurrency;
        }
    }

    public readonly int StartingResource
    {
        get
        {
            return configData.startingResource;
        }
    }

    public readonly int StartingProduct
    {
        get
        {
            return configData.startingProduct;
        }
    }

    public readonly int TaskTurns
    {
        get
        {
            return configData.taskTurnParameters.TaskTurns;
        }
    }

    public readonly int TurnsBeforeResupply
    {
        get
        {
            return configData.taskTurnParameters.TurnsBeforeResupply;
        }
    }

    /// <summary>
    /// The collision radius derived from the size parameters.
    /// </summary>
    public readonly float CollisionRadius
    {
        get
        {
            // SizeParameters computes this on each read; for example, a Cube with BaseSize 4
            // yields 2.
            return configData.sizeParameters.CollisionRadius;
        }
    }

    /// <summary>
    /// The visual values feed Object.CalculateHardParameters, which tints the trail material with
    /// BaseColor and shares it with the line and, optionally, the mesh.
    /// </summary>
    public readonly Material BaseMaterial
    {
        get
        {
            return configData.visualParameters.BaseMaterial;
        }
    }

    public readonly bool UseMaterialForMesh
    {
        get
        {
            return configData.visualParameters.UseMaterialForMesh;
        }
    }

    public readonly Color BaseColor
    {
        get
        {
            return configData.visualParameters.BaseColor;
        }
    }

    public readonly Mesh Mesh
    {
        get
        {
            return configData.visualParameters.Mesh;
        }
    }

    public ObjectConfig(ConfigData configData, string uniqueID)
    {
        this.configData = configData;
        this.uniqueID = uniqueID;
    }    
}
