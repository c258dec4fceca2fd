/*
 * Holds two turn counts, each defaulting to 50, in an asset edited in the inspector and read-only
 * to code.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "TaskTurnParameters", menuName = "Scriptable Objects/TaskTurnParameters")]
public class TaskTurnParameters : ScriptableObject
{
    [field: SerializeField] public int TaskTurns { get; private set; } = 50;
    [field: SerializeField] public int TurnsBeforeResupply { get; private set; } = 50;
}
