/*
 * Asset giving an object's size and collision shape, from which the collision radius is computed
 * on every read.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "SizeParameters", menuName = "Scriptable Objects/SizeParameters")]
public class SizeParameters : ScriptableObject
{
    [field: SerializeField]
    public float BaseSize { get; private set; }

    [field: SerializeField]
    public CollShape collShape { get; private set; }

    public float CollisionRadius
    {
        get
        {
            return CalculateSize();
        }
    }

    private float CalculateSize()
    { 
        float val = BaseSize;
        switch (collShape)
        {
            case CollShape.Cube:
                // Cube uses the square root of BaseSize, so 9 gives 3; Sphere, Fixed and any other
                // shape use BaseSize directly.
                val = Mathf.Sqrt(BaseSize);
                break;
            case CollShape.Sphere:
                val = BaseSize;
                break;
            case CollShape.Fixed:
                val = BaseSize;
                break;
            default:
                break;
        }
        return val;
    }
}
