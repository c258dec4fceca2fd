/*
 * Asset holding the length of one movement step, default 1, read through
 * ObjectConfig.BaseMoveSpeed.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "MovementParameters", menuName = "Scriptable Objects/MovementParameters")]
public class MovementParameters : ScriptableObject
{
    [SerializeField]
    private float baseMoveSpeed = 1f;
    public float BaseMoveSpeed
    {
        get
        {
            return baseMoveSpeed;
        }
    }
}
