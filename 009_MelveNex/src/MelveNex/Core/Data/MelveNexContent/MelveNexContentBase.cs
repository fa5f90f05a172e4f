using System;
using MelveNex.Core.Data.Modifiers;
using MelveNex.Core.Data.State;
using UnityEngine;
using UnityEngine.UIElements;
using Object = UnityEngine.Object;

namespace MelveNex.Core.Data.MelveNexContent
{
    /// <summary>
    /// Common part of every content of a space: its ids, space, scene object, states, meta and
    /// the links the explorer, breadcrumbs and annotations use.
    /// </summary>
    public abstract class MelveNexContentBase
    {
        /// <summary>
        /// The space this content belongs to; a space holds itself here.
        /// </summary>
        protected MelveNexSpace _space;

        private string _name;
        private ContentMeta _contentMeta;

        public readonly DataHasher DataHasher;
        public readonly Breadcrumbs Breadcrumbs;
        public readonly int MelveNexContentCounter;

        /// <summary>
        /// The address of the content's data, e.g. "annotation/42"; the server's resource id.
        /// </summary>
        public readonly string DataId;

        public GameObject GameObject;
        public MelveNexWorldInteractableData WorldInteractableData;
        public MelveNexAnnotation LinkedAnnotation;
        public ListView ExplorerListView;
        /// <summary>
        /// The explorer row that currently shows this content; rows are recycled, so it changes.
        /// </summary>
        public WelveNia.Advanced.ExplorerItem ExplorerItem;
        public bool IsNew;
        public bool HasBeenRemoved;

        public abstract MelveNexContentType Type { get; }

        /// <summary>
        /// The state in use now (the active version); subclasses keep it in their typed field.
        /// </summary>
        public abstract BaseState BaseState { get; protected set; }

        /// <summary>
        /// The state whose versioning list holds the commits; the first state set is the root.
        /// </summary>
        public BaseState RootState { get; protected set; }

        public BaseState ActiveState => BaseState;

        /// <summary>
        /// Setting the space also puts its id into the hasher, so the content id is the one within
        /// that space.
        /// </summary>
        public MelveNexSpace Space
        {
            get => _space;
            set
            {
                _space = value;
                if (value != null && value != this)
                {
                    DataHasher.SpaceId = value.SpaceId;
                }
            }
        }

        public string SpaceId => Space?.SpaceId;

        public string WelveNixResourceId => DataId;

        public virtual string MelveNexContentId => DataHasher.Id;

        /// <summary>
        /// The state's name once a state carries one, otherwise the name given to the content.
        /// </summary>
        public virtual string Name
        {
            get => BaseState?.Name ?? _name;
            set
            {
                _name = value;
                if (BaseState != null)
                {
                    BaseState.Name = value;
                }
            }
        }

        /// <summary>
        /// The name cut to 24 characters for narrow places such as breadcrumbs.
        /// </summary>
        public string ShortName
        {
            get
            {
                const int maxLength = 24;
                var name = Name ?? "";
                return name.Length <= maxLength ? name : name.Substring(0, maxLength - 3) + "...";
            }
        }

        public virtual Transform Transform => GameObject == null ? null : GameObject.transform;

        public ScalingParam ScalingParam => Space?.ScalingParam;

        /// <summary>
        /// The space's data-to-scene scale, e.g. 0.001 for a space shown a thousand times smaller.
        /// </summary>
        public float ProjectScale => Space?.ScalingParam?.Scale ?? 1f;

        /// <summary>
        /// Made on first use with the content's ids, unless one was read from the server.
        /// </summary>
        public ContentMeta ContentMeta
        {
            get => _contentMeta ??= new ContentMeta(MelveNexContentId, SpaceId);
            set => _contentMeta = value;
        }

        protected MelveNexContentBase(string dataId, int melveNexContentCounter)
        {
            DataId = dataId;
            MelveNexContentCounter = melveNexContentCounter;
            DataHasher = new DataHasher(null, dataId, melveNexContentCounter.ToString());
            Breadcrumbs = new Breadcrumbs(this);
        }

        /// <summary>
        /// Makes the state the content's active one (and its root when asked, or when there is no
        /// root yet), puts its stored values on the scene objects and tells the listeners.
        /// </summary>
        public void SetState(BaseState state, bool isRoot = false)
        {
            if (state == null)
            {
                Debug.LogWarning($"No state to set on {Name}.");
                return;
            }

            state.LinkStateToMelveNexContent(this);
            BaseState = state;
            if (isRoot || RootState == null)
            {
                RootState = state;
            }

            state.SerializableObjectToUnityTransforms();
            switch (state)
            {
                case StaticMeshState staticMeshState:
                    staticMeshState.ApplyState();
                    break;
                case SpaceState spaceState:
                    spaceState.ApplyState();
                    break;
                case Object3DState object3DState:
                    object3DState.ApplyState();
                    break;
                case GeoModelState geoModelState:
                    geoModelState.ApplyState();
                    break;
                default:
                    state.ApplyBaseState();
                    break;
            }
        }

        /// <summary>
        /// Links the scene object to this content: the content component points back here and the
        /// object's interactable becomes the content's.
        /// </summary>
        public void SetupCoreComponents(GameObject gameObject)
        {
            GameObject = gameObject;
            if (gameObject == null)
            {
                return;
            }

            var component = gameObject.TryGetComponent(out MelveNexContentComponent found) ? found : gameObject.AddComponent<MelveNexContentComponent>();
            component.Content = this;
            WorldInteractableData ??= gameObject.GetComponent<MelveNexWorldInteractableData>();
        }

        /// <summary>
        /// Actions run every frame by the content's MelveNexContentComponent, e.g. preview lines.
        /// </summary>
        private readonly System.Collections.Generic.List<Action> _updateActions = new();

        public void AddActionToUpdateList(Action action) => _updateActions.Add(action);

        public void RemoveActionFromUpdateList(Action action) => _updateActions.Remove(action);

        public void RunUpdateActions()
        {
            foreach (var action in _updateActions.ToArray())
            {
                action();
            }
        }

        /// <summary>
        /// Takes the content out of its space's lists and frees its scene objects.
        /// </summary>
        public void RemoveThisContentFromSpace()
        {
            if (Space != null && Space != this)
            {
                Space.Contents.Remove(this);
            }

            HasBeenRemoved = true;
            Dispose();
        }

        /// <summary>
        /// The content's position in the real-world coordinates of its root space.
        /// </summary>
        public Vector3 GetMelveNexContentGeoLocatedPosition() =>
            MelveNex.Core.Routines.GameObjectsMelveNexUtilities.GetMelveNexContentGeoLocatedPosition(this);

        public virtual void Dispose()
        {
            if (GameObject != null)
            {
                Object.Destroy(GameObject);
            }
        }
    }
}
