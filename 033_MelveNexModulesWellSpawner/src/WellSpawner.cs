using MelveNex.Core.Data.MelveNexContent;
using MelveNex.Core.MelveNexRoutines.Helpers.Shapes3D;
using MelveNex.Core.PrimalRoutines;
using MelveNex.Modules.WellSpawner.Components;
using UnityEngine;
using System.Linq;

namespace MelveNex.Modules.WellSpawner
{
    internal static class WellSpawner
    {
        private static readonly GameObject WellPrefab;

        static WellSpawner(){ WellPrefab = MelveNexLoader.Addressable<GameObject>("Assets/MelveNex/Modules/WellSpawner/GameObjects/Well.prefab"); }
        internal static GameObject SpawnWell(MelveNexWell melveNexWell, MelveNexSpace space)
        {
            melveNexWell.Space = space;
            var wellPrefab = Object.Instantiate(WellPrefab, space.ContainerTransform, false);
            wellPrefab.name = melveNexWell.WellName;

            // Core components must be set up before GameObject, WorldInteractableData and
            // BaseState are used below.
            melveNexWell.SetupCoreComponents(wellPrefab);

            var wellHelper = wellPrefab.GetComponent<WellHelper>();

            melveNexWell.MeshRenderer = wellHelper.meshRenderer;
            melveNexWell.TubeRenderer = wellHelper.tubeRenderer;

            // The child is placed at the collar plus the space position; LastOrDefault gives zero
            // when the collar mesh has no vertices.
            melveNexWell.GameObject.transform.GetChild(0).SetPositionAndRotation(space.Transform.position + melveNexWell.CollarLocation.VerticesGame.LastOrDefault(), Quaternion.identity);
            //SetPositionAndRotation reason:
            // The MelveNexSpace extends the Transform in the MelveNexContentCore, but it is not set on the boreholes, so we set it here again
            // Also the query search for the parent MelveNexSpace to get the transform. The result here is that we need to access the child of the GameObject and manipulate that (just the transform)


            PrimitivesDrawer.SetTubeRendererDataAndBakeCollider(melveNexWell.TubeRenderer, melveNexWell.WellPointsGame, melveNexWell.PointColors, .001f);
            melveNexWell.WorldInteractableData.renderersToHighlight.Add(melveNexWell.MeshRenderer);
            // Runs last, so the tube and collider are built even for wells that start hidden.
            melveNexWell.GameObject.SetActive(melveNexWell.BaseState.IsActive);

            return melveNexWell.GameObject;
        }
    }
}
