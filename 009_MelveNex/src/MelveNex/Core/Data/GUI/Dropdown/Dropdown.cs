using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UIElements;

namespace MelveNex.Core.Data.GUI.Dropdown
{
    /// <summary>
    /// Shows a DropdownMenu as a column of rows inside a host element, under the rectangle it is
    /// opened at. A slash in an action name makes a submenu ("Developer/Consoles/Lunar Console"):
    /// clicking a parent row opens the next column beside it, clicking a leaf row runs the action
    /// and closes the menu. A press outside the columns closes it too.
    /// </summary>
    public class Dropdown
    {
        public const string ussClassName = "welvenix-dropdown";
        public const string menuClassname = ussClassName + "__menu";
        public const string itemClassname = ussClassName + "__item";
        public const string itemTextClassname = ussClassName + "__item-text";
        public const string itemIconClassname = ussClassName + "__item-icon";
        public const string separatorClassname = ussClassName + "__separator";

        readonly VisualElement _host;
        readonly Func<VisualElement> _makeItem;
        readonly Action<VisualElement, DropdownMenuItem, string[], int> _bindItem;
        readonly Func<VisualElement> _makeSeparator;

        /// <summary>
        /// Full-size layer over the host that holds the open columns; null while closed.
        /// </summary>
        VisualElement _layer;

        /// <summary>
        /// The layer holding the open columns, or null while the menu is closed.
        /// </summary>
        public VisualElement Layer => _layer;

        /// <param name="visualElement">Element the menu is shown in.</param>
        /// <param name="itemFunc">Makes one row; by default a label.</param>
        /// <param name="bindFunc">Fills a row from the item, its path and the row's level in it;
        /// by default writes the path segment into the row's first label.</param>
        /// <param name="separatorFunc">Makes a separator row; by default an empty element.</param>
        public Dropdown(VisualElement visualElement, Func<VisualElement> itemFunc = null,
            Action<VisualElement, DropdownMenuItem, string[], int> bindFunc = null,
            Func<VisualElement> separatorFunc = null)
        {
            _host = visualElement;
            _makeItem = itemFunc ?? (() => new Label().WithClass(itemTextClassname));
            _bindItem = bindFunc ?? ((ve, item, path, level) =>
            {
                var label = ve as Label ?? ve.Q<Label>();
                if (label != null) label.text = path[level];
            });
            _makeSeparator = separatorFunc ?? (() => new VisualElement());
        }

        /// <summary>
        /// Shows the menu's top level under the given rectangle (in panel coordinates), replacing
        /// any menu this dropdown shows already.
        /// </summary>
        public void Open(DropdownMenu menu, Rect position)
        {
            Close();
            if (_host == null || menu == null) return;
            menu.PrepareForDisplay(null);

            _layer = new VisualElement { name = "dropdown-layer" }.WithClass(ussClassName);
            _layer.style.position = Position.Absolute;
            _layer.style.left = 0;
            _layer.style.top = 0;
            _layer.style.right = 0;
            _layer.style.bottom = 0;
            _layer.RegisterCallback<PointerDownEvent>(evt =>
            {
                if (evt.target == _layer) Close();
            });
            _host.Add(_layer);

            var hostBound = _host.worldBound;
            ShowLevel(menu, new string[0], new Vector2(position.xMin - hostBound.xMin, position.yMax - hostBound.yMin));
        }

        void Close()
        {
            _layer?.RemoveFromHierarchy();
            _layer = null;
        }

        /// <summary>
        /// Adds the column of the items under the given path prefix, dropping the columns of
        /// deeper levels that were open.
        /// </summary>
        void ShowLevel(DropdownMenu menu, string[] prefix, Vector2 localPosition)
        {
            while (_layer.childCount > prefix.Length)
            {
                _layer.RemoveAt(_layer.childCount - 1);
            }

            var column = new VisualElement { name = "dropdown-menu-" + prefix.Length }.WithClass(menuClassname);
            column.style.position = Position.Absolute;
            column.style.left = localPosition.x;
            column.style.top = localPosition.y;
            _layer.Add(column);

            var prefixPath = string.Join("/", prefix);
            var submenusShown = new HashSet<string>();
            foreach (var item in menu.MenuItems())
            {
                if (item is DropdownMenuSeparator separator)
                {
                    if ((separator.subMenuPath ?? string.Empty).TrimEnd('/') == prefixPath && column.childCount > 0)
                    {
                        column.Add(_makeSeparator().WithClass(separatorClassname));
                    }
                    continue;
                }

                if (!(item is DropdownMenuAction action)
                    || (action.status & DropdownMenuAction.Status.Hidden) != 0)
                {
                    continue;
                }

                var path = action.name.Split('/');
                if (path.Length <= prefix.Length || !path.Take(prefix.Length).SequenceEqual(prefix))
                {
                    continue;
                }

                var level = prefix.Length;
                var isLeaf = path.Length == level + 1;
                var rowPath = path.Take(level + 1).ToArray();
                if (!isLeaf && !submenusShown.Add(path[level]))
                {
                    continue;
                }

                var row = _makeItem().WithClass(itemClassname).WithName(string.Join("/", rowPath));
                _bindItem(row, item, path, level);
                column.Add(row);

                if (isLeaf)
                {
                    row.SetEnabled((action.status & DropdownMenuAction.Status.Disabled) == 0);
                    row.RegisterCallback<ClickEvent>(_ =>
                    {
                        Close();
                        action.Execute();
                    });
                }
                else
                {
                    row.RegisterCallback<ClickEvent>(_ =>
                    {
                        if (_layer == null) return;
                        var rowBound = row.worldBound;
                        var layerBound = _layer.worldBound;
                        ShowLevel(menu, rowPath, new Vector2(rowBound.xMax - layerBound.xMin, rowBound.yMin - layerBound.yMin));
                    });
                }
            }
        }
    }
}
