/*
 * Carries inspector-tunable settings: two algorithm flags plus a serializable group of mesh
 * simplification options that Unity shows nested under the component.
 */
using System;
using UnityEngine;

[Serializable]
public class MeshSimplifierOptions
{
    public float quality = 0.5f;
    public bool preserveBorderEdges = false;
    public bool preserveSurfaceCurvature = false;
    public int maxIterationsCount = 4;
    public float agressiveness = 7f;
    public bool enableSmartLink = true;
}

public class TestingParamsComponent : MonoBehaviour
{
    public bool OptimizedAlgorithm = true;
    public bool Jobified = true;

    /// <summary>
    /// Created inline so code reading the options never sees null on a fresh instance.
    /// </summary>
    public MeshSimplifierOptions MeshSimplifierOptions = new MeshSimplifierOptions();

    private void Start()
    {
    }

    private void Update()
    {

    }
}
