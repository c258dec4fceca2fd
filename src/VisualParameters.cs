/*
 * Holds a material, a colour, a mesh and a flag for using the material on that mesh, set in the
 * inspector and read-only to code. The flag defaults to true.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "VisualParameters", menuName = "Scriptable Objects/VisualParameters")]
public class VisualParameters : ScriptableObject
{
    [SerializeField] private Material baseMaterial;
    [SerializeField] private bool useMaterialForMesh = true;
    [SerializeField] private Color baseColor;
    [SerializeField] private Mesh mesh;

    public Material BaseMaterial => baseMaterial;
    public bool UseMaterialForMesh => useMaterialForMesh;
    public Color BaseColor => baseColor;
    public Mesh Mesh => mesh;
}
