/*
 * Asset holding a faction's display name and color, created through the Unity Create menu.
 */
using UnityEngine;
[CreateAssetMenu(fileName = "FactionParameters", menuName = "Scriptable Objects/FactionParameters")]
public class FactionParameters : ScriptableObject
{
    [field: SerializeField]
    public string FactionName { get; private set; }

    [field: SerializeField]
    public Color Color { get; private set; }
}
