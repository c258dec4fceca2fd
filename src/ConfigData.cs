/*
 * Designer-edited asset that describes one kind of object: its type, its starting stock, which
 * goods it buys and sells, and links to its behaviour and parameter assets. ObjectConfig reads all
 * of it through forwarding properties.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "ConfigData", menuName = "Scriptable Objects/ConfigData")]
public class ConfigData : ScriptableObject
{
    [field: SerializeField]
    public ObjectType objectType { get; private set; }

    [field: SerializeField]
    public int startingCurrency { get; private set; }

    [field: SerializeField]
    public int startingResource { get; private set; }

    [field: SerializeField]
    public int startingProduct { get; private set; }

    [field: SerializeField]
    public BaseBehaviour movementBehaviour { get; private set; }

    /// <summary>
    /// Tasks run in list order: currentTask indexes into this list and wraps back to the first
    /// entry after the last.
    /// </summary>
    [field: SerializeField]
    public List<TaskBehaviour> taskBehaviours { get; private set; } = new();

    [field: SerializeField]
    public Goods buying { get; private set; }

    [field: SerializeField]
    public Goods selling { get; private set; }

    [field: SerializeField]
    public VisualParameters visualParameters { get; private set; }

    [field: SerializeField]
    public MovementParameters movementParameters { get; private set; }

    [field: SerializeField]
    public SizeParameters sizeParameters { get; private set; }

    [field: SerializeField]
    public TaskTurnParameters taskTurnParameters { get; private set; }
    
}
