/*
 * Geological model content. The constructor builds the gempy input schema tree, the model state,
 * the structural frame and a box instantiated from a prefab. Blocks are tracked in a list, in a
 * name-keyed dictionary and through an optional active block. Dispose clears all three and
 * destroys the prefab instance and the container.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using MelveNex.Core.Data.MelveNexContent;
using MelveNex.Core.Data.GeoModeling;
using MelveNex.Core.Data.GeoModeling.Schemas;
using MelveNex.Core.PrimalRoutines;
using JetBrains.Annotations;
using Plugins.ElvaRix.Core.GemPyData;
using UnityEngine;
using Object = UnityEngine.Object;

namespace MelveNex.Core.Data.MelveNexContent.GeoModelling
{
    /// <summary>
    /// Geological model content holding the structural frame and the interpolation input
    /// </summary>
    public sealed class MelveNexGeoModel : MelveNexContentBase
    {
        /// <summary>
        /// Options that we pass to gempy
        /// </summary>
        public InterpolationOptions InterpolationOptions;

        /// <summary>
        /// Built with this model as its owner in the constructor.
        /// </summary>
        public StructuralFrame StructuralFrame;

        public GemPyInputSchema GemPyInputSchema;

        /// <summary>
        /// The first child of the instantiated pivot prefab; Dispose destroys its parent through
        /// it.
        /// </summary>
        public readonly GameObject BoxGameObject;

        [CanBeNull]
        public BaseBlock ActiveBlock;

        public override MelveNexContentType Type => MelveNexContentType.GeoModel;
        /// <summary>
        /// The setter casts to GeoModelState, so assigning any other state type throws
        /// InvalidCastException.
        /// </summary>
        public override State.BaseState BaseState
        {
            get => GeoModelState;
            protected set => GeoModelState = (State.GeoModelState)value;
        }
        public State.GeoModelState GeoModelState { get; private set; }

        /// <summary>
        /// Wraps the live list on each call, so it reflects later changes but cannot be used to
        /// modify the list.
        /// </summary>
        public ReadOnlyCollection<BaseBlock> Blocks  => new (_listOfBlocks);
        public void ResetActiveBlock() => ActiveBlock = null;

        public bool IsBlockActive => ActiveBlock != null;

        private readonly List<BaseBlock> _listOfBlocks = new();
        public readonly Dictionary<string, BaseBlock> DictionaryBlocks = new();

        /// <summary>
        /// Constructor that sets up the model input, state and box
        /// </summary>
        public MelveNexGeoModel(string dataId, int melveNexContentCounter = 0) : base(dataId, 0)
        {
            // GridSchema receives this instance before the state, frame and box are created, so it
            // must not read them during its own construction.
            var interpolatorInputSchema = new InterpolatorInputSchema()
            {
                GridSchema = new GridSchema(this),
                OrientationPointSchema = new OrientationPointSchema(),
                SurfacePointsSchema = new SurfacePointsSchema()
            };
            
            // Its InterpolationOptionsSchema is a separate instance from the InterpolationOptions
            // field set below, so changing one does not change the other.
            GemPyInputSchema = new GemPyInputSchema()
            {
                InterpolatorInputSchema = interpolatorInputSchema,
                InputDataDescriptorSchema = new InputDataDescriptorSchema(interpolatorInputSchema),
                InterpolationOptionsSchema = new InterpolationOptions()
            };
            
            GeoModelState = new State.GeoModelState(this);
            RootState = GeoModelState;
            
            InterpolationOptions = new InterpolationOptions();

            StructuralFrame = new StructuralFrame(this);
            // Child 0 of the prefab must exist, or GetChild throws.
            var geoModelPivot = Object.Instantiate(MelveNexLoader.GeoModelBoxPrefab);
            BoxGameObject = geoModelPivot.transform.GetChild(0).gameObject;
            SetupCoreComponents(geoModelPivot);
            Name = "GeoModel";
            geoModelPivot.name = Name + " Pivot";
            // GameObject is renamed only after SetupCoreComponents has run with the pivot.
            GameObject.name = Name + " Container";
        }

        /// <summary>
        /// Unity's null checks treat already destroyed objects as null, so Dispose skips them.
        /// Object.Destroy takes effect at the end of the frame.
        /// </summary>
        public override void Dispose()
        {
            ActiveBlock = null;
            _listOfBlocks.Clear();
            DictionaryBlocks.Clear();
            if (BoxGameObject != null)
            {
                var pivot = BoxGameObject.transform.parent;
                // Destroying the pivot also removes the box beneath it; the box alone is destroyed
                // only if it has no parent.
                Object.Destroy(pivot != null ? pivot.gameObject : BoxGameObject);
            }
            if (GameObject != null)
                Object.Destroy(GameObject);
        }
    }
}
