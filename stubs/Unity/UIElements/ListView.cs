// Stand-in for Unity's UnityEngine.UIElements.ListView (BaseListView, BaseVerticalCollectionView;
// UIElementsModule): one element per item of itemsSource, made by makeItem and filled by bindItem, in a
// ScrollView; a pointer press on an item selects it (selectionChanged), a double press chooses it
// (itemsChosen); on a reorderable list, a press on one item released on another moves the first to the
// other's place in itemsSource (itemIndexChanged). No virtualisation: every item has its element. As in Unity, a new
// itemsSource or makeItem has its items made and bound when the list is next laid out (the next frame), with the bindItem set then.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.UIElements
{
    public class ListView : BindableElement
    {
        public const string itemUssClassName = "unity-collection-view__item";
        public const string itemSelectedVariantUssClassName = "unity-collection-view__item--selected";

        private readonly List<VisualElement> _items = new List<VisualElement>();
        private readonly List<int> _selected = new List<int>();
        private IList _itemsSource;
        private Func<VisualElement> _makeItem;
        private Action<VisualElement, int> _bindItem;
        private float _fixedItemHeight = 22f;
        private int _pressed = -1;
        private bool _layOut;

        public ListView()
        {
            AddToClassList("unity-list-view");
            AddToClassList("unity-collection-view");
            scrollView = new ScrollView { name = "unity-list-view__scroll-view" };
            hierarchy.Add(scrollView);
            RegisterCallback<PointerDownEvent>(OnPointerDown);
            RegisterCallback<PointerUpEvent>(OnPointerUp);
            RegisterCallback<NavigationSubmitEvent>(_ => ChooseSelected());
        }

        public ListView(IList itemsSource, float itemHeight = -1, Func<VisualElement> makeItem = null, Action<VisualElement, int> bindItem = null) : this()
        {
            if (itemHeight >= 0) fixedItemHeight = itemHeight;
            _makeItem = makeItem;
            _bindItem = bindItem;
            this.itemsSource = itemsSource;
        }

        internal ScrollView scrollView { get; }

        /// <summary>As Unity's: the list's children (its items) are its scroll view's content.</summary>
        public override VisualElement contentContainer => scrollView.contentContainer;

        public event Action<IEnumerable<object>> itemsChosen;
        public event Action<IEnumerable<object>> selectionChanged;
        public event Action<IEnumerable<int>> selectedIndicesChanged;
        public event Action<int, int> itemIndexChanged;
        public event Action itemsSourceChanged;

        public event Action<IEnumerable<object>> onItemsChosen { add => itemsChosen += value; remove => itemsChosen -= value; }
        public event Action<IEnumerable<object>> onSelectionChange { add => selectionChanged += value; remove => selectionChanged -= value; }
        public event Action<IEnumerable<int>> onSelectedIndicesChange { add => selectedIndicesChanged += value; remove => selectedIndicesChanged -= value; }

        public IList itemsSource
        {
            get => _itemsSource;
            set
            {
                _itemsSource = value;
                _selected.Clear();
                itemsSourceChanged?.Invoke();
                LayOutLater();
            }
        }

        public Func<VisualElement> makeItem
        {
            get => _makeItem;
            set { _makeItem = value; LayOutLater(); }
        }

        public Action<VisualElement, int> bindItem
        {
            get => _bindItem;
            set { _bindItem = value; RefreshItems(); }
        }

        public Action<VisualElement, int> unbindItem { get; set; }
        public Action<VisualElement> destroyItem { get; set; }

        public float fixedItemHeight
        {
            get => _fixedItemHeight;
            set
            {
                _fixedItemHeight = value;
                foreach (var item in _items) item.style.height = value;
            }
        }

        public int itemHeight { get => (int)fixedItemHeight; set => fixedItemHeight = value; }
        public CollectionVirtualizationMethod virtualizationMethod { get; set; }
        /// <summary>
        /// Changing selectionType here leaves the current selection as it is until the next
        /// selection call. Unity's setter clears the selection when set to None and keeps only the
        /// last index when set to Single.
        /// </summary>
        public SelectionType selectionType { get; set; } = SelectionType.Single;
        public bool reorderable { get; set; }
        /// <summary>
        /// This flag is only stored here and changes nothing; Unity's showBorder adds or removes
        /// the list's border USS class.
        /// </summary>
        public bool showBorder { get; set; }
        /// <summary>
        /// This flag is only stored here and no footer is ever made; Unity's builds a footer with
        /// add and remove buttons under the list.
        /// </summary>
        public bool showAddRemoveFooter { get; set; }
        /// <summary>As Unity's: on, the list's scroll view sits in a Foldout headed by headerTitle.</summary>
        public bool showFoldoutHeader
        {
            get => scrollView.parent is Foldout;
            set
            {
                if (value == showFoldoutHeader) return;
                if (value)
                {
                    var foldout = new Foldout { name = "unity-list-view__foldout-header", text = headerTitle };
                    hierarchy.Add(foldout);
                    foldout.Add(scrollView);
                }
                else
                {
                    var foldout = scrollView.parent;
                    hierarchy.Add(scrollView);
                    foldout.RemoveFromHierarchy();
                }
            }
        }
        public bool showBoundCollectionSize { get; set; } = true;
        public bool showAlternatingRowBackgrounds { get; set; }
        public bool horizontalScrollingEnabled { get; set; }
        /// <summary>
        /// Setting headerTitle here only stores it: the foldout takes the title once, when
        /// showFoldoutHeader turns on. Unity's updates the text of a foldout that is already shown.
        /// </summary>
        public string headerTitle { get; set; }

        public int selectedIndex
        {
            get => _selected.Count == 0 ? -1 : _selected[0];
            set => SetSelection(value);
        }

        public IEnumerable<int> selectedIndices => _selected.ToArray();
        public object selectedItem => selectedIndex >= 0 && _itemsSource != null && selectedIndex < _itemsSource.Count ? _itemsSource[selectedIndex] : null;
        public IEnumerable<object> selectedItems => _selected.Where(i => _itemsSource != null && i < _itemsSource.Count).Select(i => _itemsSource[i]).ToArray();

        /// <summary>Drops all item elements and makes and binds one per item of itemsSource.</summary>
        public void Rebuild()
        {
            _layOut = false;
            foreach (var item in _items)
            {
                Unbind(item);
                destroyItem?.Invoke(item);
                item.RemoveFromHierarchy();
            }
            _items.Clear();
            if (_itemsSource == null || _makeItem == null) return;
            for (int i = 0; i < _itemsSource.Count; i++)
            {
                var item = _makeItem();
                if (item == null) continue;
                item.AddToClassList(itemUssClassName);
                if (virtualizationMethod == CollectionVirtualizationMethod.FixedHeight && !item.style.height.IsSet) item.style.height = _fixedItemHeight;
                _items.Add(item);
                scrollView.Add(item);
                Bind(item, i);
            }
            UpdateSelectionClasses();
        }

        /// <summary>Binds every item again; makes the elements again when the item count changed.</summary>
        public void RefreshItems()
        {
            if (_itemsSource == null || _makeItem == null || _items.Count != _itemsSource.Count)
            {
                Rebuild();
                return;
            }
            for (int i = 0; i < _items.Count; i++)
            {
                Unbind(_items[i]);
                Bind(_items[i], i);
            }
            UpdateSelectionClasses();
        }

        public void RefreshItem(int index)
        {
            if (index < 0 || index >= _items.Count) return;
            Unbind(_items[index]);
            Bind(_items[index], index);
        }

        private void LayOutLater()
        {
            _layOut = true;
            schedule.Execute(() => { if (_layOut) Rebuild(); });
        }

        [Obsolete("Use RefreshItems or Rebuild.")]
        public void Refresh() => RefreshItems();

        private void Bind(VisualElement item, int index) => _bindItem?.Invoke(item, index);

        private void Unbind(VisualElement item)
        {
            var index = _items.IndexOf(item);
            if (index >= 0 && _itemsSource != null && index < _itemsSource.Count) unbindItem?.Invoke(item, index);
        }

        public VisualElement GetRootElementForIndex(int index) => index >= 0 && index < _items.Count ? _items[index] : null;
        public VisualElement GetRootElementForId(int id) => GetRootElementForIndex(id);

        public void ScrollToItem(int index)
        {
            var item = GetRootElementForIndex(index < 0 ? _items.Count - 1 : index);
            if (item != null) scrollView.ScrollTo(item);
        }

        public void SetSelection(int index) => SetSelection(index < 0 ? Array.Empty<int>() : new[] { index });
        public void SetSelection(IEnumerable<int> indices) => SetSelectionInternal(indices, true);
        public void SetSelectionWithoutNotify(IEnumerable<int> indices) => SetSelectionInternal(indices, false);
        public void ClearSelection() => SetSelection(-1);

        public void AddToSelection(int index)
        {
            if (selectionType == SelectionType.Multiple) SetSelection(_selected.Append(index).Distinct().ToArray());
            else SetSelection(index);
        }

        public void RemoveFromSelection(int index) => SetSelection(_selected.Where(i => i != index).ToArray());

        private void SetSelectionInternal(IEnumerable<int> indices, bool notify)
        {
            var count = _itemsSource?.Count ?? 0;
            var next = (indices ?? Array.Empty<int>()).Where(i => i >= 0 && i < count).Distinct().ToList();
            if (selectionType == SelectionType.None) next.Clear();
            if (selectionType == SelectionType.Single && next.Count > 1) next = new List<int> { next[next.Count - 1] };
            if (next.SequenceEqual(_selected)) return;
            _selected.Clear();
            _selected.AddRange(next);
            UpdateSelectionClasses();
            if (!notify) return;
            selectedIndicesChanged?.Invoke(selectedIndices);
            selectionChanged?.Invoke(selectedItems);
        }

        private void UpdateSelectionClasses()
        {
            for (int i = 0; i < _items.Count; i++) _items[i].EnableInClassList(itemSelectedVariantUssClassName, _selected.Contains(i));
        }

        private void ChooseSelected()
        {
            if (_selected.Count > 0) itemsChosen?.Invoke(selectedItems);
        }

        private void OnPointerDown(PointerDownEvent evt)
        {
            int index = ItemAt(evt.target);
            _pressed = enabledInHierarchy ? index : -1;
            if (_pressed < 0) return;
            // In Multiple mode a plain press here toggles the item in or out of the selection,
            // with no modifier key needed. Unity's plain press replaces the selection; only a
            // press with Ctrl/Cmd or Shift held adds items to it or removes them.
            if (selectionType == SelectionType.Multiple && _selected.Contains(index) && evt.clickCount < 2) RemoveFromSelection(index);
            else if (selectionType == SelectionType.Multiple) AddToSelection(index);
            else SetSelection(index);
            if (evt.clickCount >= 2) ChooseSelected();
        }

        /// <summary>A press released on another item of a reorderable list drops the pressed item at that item's place.</summary>
        private void OnPointerUp(PointerUpEvent evt)
        {
            int from = _pressed, to = ItemAt(evt.target);
            _pressed = -1;
            if (!reorderable || from < 0 || to < 0 || to == from) return;
            object item = _itemsSource[from];
            _itemsSource.RemoveAt(from);
            _itemsSource.Insert(to, item);
            SetSelectionWithoutNotify(new[] { to });
            RefreshItems();
            itemIndexChanged?.Invoke(from, to);
        }

        /// <summary>The index of the item element holding the event's target, or -1.</summary>
        private int ItemAt(IEventHandler target)
        {
            for (var e = target as VisualElement; e != null && e != this; e = e.hierarchy.parent)
            {
                int index = _items.IndexOf(e);
                if (index >= 0) return index;
            }
            return -1;
        }
    }
}
