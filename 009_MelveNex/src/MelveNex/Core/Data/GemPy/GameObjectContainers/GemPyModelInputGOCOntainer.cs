/*
 * Builds the scene hierarchy for a GemPy model: a root object with an Input branch holding a
 * surface-points child, and an Output branch holding a mesh child. Each constructor creates its
 * objects and parents them at once. Building one GemPyModelGOContainer therefore creates five
 * GameObjects.
 */
using UnityEngine;

namespace MelveNex.Core.Data.GemPy.GameObjectContainers
{
    public class GemPyModelInputGOCOntainer
    {
        public GameObject GameObject { get; }
        public GameObject DataPointsGameObject { get; }

        public GemPyModelInputGOCOntainer()
        {
            GameObject = new GameObject("Input");
            DataPointsGameObject = new GameObject("Surface Points and Orientations");
            DataPointsGameObject.transform.SetParent(GameObject.transform);
        }
    }

    public class GemPyModelOutputGOContainer
    {
        public GameObject GameObject { get; }
        public GameObject RexMeshesGameObject { get; }

        public GemPyModelOutputGOContainer()
        {
            GameObject = new GameObject("Output");
            RexMeshesGameObject = new GameObject("REX Meshes");
            RexMeshesGameObject.transform.SetParent(GameObject.transform);
        }
    }

    public class GemPyModelGOContainer
    {
        public GameObject GameObject { get; }
        /// <summary>
        /// Assigning a different container to either property later does not reparent its
        /// GameObject under this root.
        /// </summary>
        public GemPyModelInputGOCOntainer gemPyModelInputGOContainer { get; set; }
        public GemPyModelOutputGOContainer gemPyModelOutputGOContainer { get; set; }

        public GemPyModelGOContainer()
        {
            GameObject = new GameObject("GemPy Model");

            gemPyModelInputGOContainer = new GemPyModelInputGOCOntainer();
            gemPyModelInputGOContainer.GameObject.transform.SetParent(GameObject.transform);

            gemPyModelOutputGOContainer = new GemPyModelOutputGOContainer();
            gemPyModelOutputGOContainer.GameObject.transform.SetParent(GameObject.transform);
        }
    }
}
