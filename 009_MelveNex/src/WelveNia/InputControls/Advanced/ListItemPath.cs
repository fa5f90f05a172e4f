/*
 * Makes a list row holding a single-line text field and an Open button that fills the field with
 * file paths returned by OpenExplorerAction. The constructor builds the parts and redirects
 * contentContainer into the content of the ListElement4. UxmlTraits.Init copies the row labels,
 * icon, indent, field label and file type onto those parts and then calls PostInit. PostInit
 * initializes each part and attaches the Open button's handler, so calling it a second time
 * attaches a second handler. value reads and writes the text field directly.
 */
using System;
using MelveNex.Core.Data.GUI;
using WelveNia.Container.Lists;
using WelveNia.InputControls.Buttons;
using WelveNia.InputControls.TextFields;
using UnityEngine;
using UnityEngine.Scripting;
using UnityEngine.UIElements;

namespace WelveNia.InputControls.Advanced
{
    public class ListItemPath : WelveNixVisualElementContainer
    {
        /// <summary>
        /// Static and shared by every row; it must be assigned before any Open button is clicked,
        /// because the handler calls it directly.
        /// </summary>
        public static Func<FileExplorerType, System.Threading.Tasks.Task<string[]>> OpenExplorerAction;

        public readonly ListElement4 ListElement;


        public readonly TextFieldSingleLine TextFieldSingleLine;


        private bool _isOpen;
        readonly IconButtonWithLabel _openExplorer;

        IconButtonWithLabel _removeControl;


        public override VisualElement contentContainer { get; }


        public string value
        {
            get => TextFieldSingleLine.TextFieldElement.value;
            set => TextFieldSingleLine.TextFieldElement.value = value;
        }

              /// <summary>
              /// Passed to OpenExplorerAction on each click; the file-type attribute sets it.
              /// </summary>
              public FileExplorerType FileType=FileExplorerType.all;

        [Preserve]
        public new class UxmlFactory : UxmlFactory<ListItemPath, UxmlTraits>
        {
        }

        [Preserve]
        public new class UxmlTraits : MelveNex.Core.GUI.WelveNia.WelveNixUxmlTraits
        {
            readonly UxmlBoolAttributeDescription _isOpen = new UxmlBoolAttributeDescription {name = "is-open",defaultValue = false};

            readonly UxmlStringAttributeDescription _iconAddress = new UxmlStringAttributeDescription {name = "IconAddress", defaultValue = ""};
            readonly UxmlStringAttributeDescription _labelText1 = new UxmlStringAttributeDescription {name = "Label1", defaultValue = ""};
            readonly UxmlStringAttributeDescription _labelText2 = new UxmlStringAttributeDescription {name = "Label2", defaultValue = ""};
            readonly UxmlStringAttributeDescription _labelText3 = new UxmlStringAttributeDescription {name = "label-meta1", defaultValue = ""};
            readonly UxmlStringAttributeDescription _labelText4 = new UxmlStringAttributeDescription {name = "label-meta2", defaultValue = ""};
            readonly UxmlIntAttributeDescription _indentLevel = new UxmlIntAttributeDescription { name ="indent-level",defaultValue = 0};
            readonly UxmlStringAttributeDescription _textFieldLabel = new UxmlStringAttributeDescription { name ="text-field-label",defaultValue = ""};
            readonly UxmlEnumAttributeDescription<FileExplorerType> _fileType = new UxmlEnumAttributeDescription<FileExplorerType>(){ name ="file-type",defaultValue = FileExplorerType.all};

            
            public override void Init(VisualElement ve, IUxmlAttributes bag, CreationContext cc)
            {
                var ele = ve as ListItemPath;
                base.Init(ve, bag, cc);
                GrabWelveNixValuesFromUxml(ele,bag, cc);
                ele._isOpen = _isOpen.GetValueFromBag(bag, cc);
                // These go into ListElement's own fields, which take effect when ele.PostInit
                // calls ListElement.PostInit.
                ele.ListElement._iconAddress =_iconAddress.GetValueFromBag(bag,cc);
                ele.ListElement._label1Text = _labelText1.GetValueFromBag(bag, cc);
                ele.ListElement._label2Text = _labelText2.GetValueFromBag(bag, cc);
                ele.ListElement._labelMeta1Text = _labelText3.GetValueFromBag(bag, cc);
                ele.ListElement._labelMeta2Text = _labelText4.GetValueFromBag(bag, cc);
                ele.ListElement.IndentLevel = _indentLevel.GetValueFromBag(bag, cc);
                ele.TextFieldSingleLine.Label = _textFieldLabel.GetValueFromBag(bag,cc);
                ele.FileType = _fileType.GetValueFromBag(bag, cc);
                ele.PostInit();
            }
        }


       

        public ListItemPath()
        {
            ListElement = new ListElement4();
            _openExplorer = new IconButtonWithLabel
            {
                IconAddress = "icons-white/folder.png",
                LabelText = "Open",
                name = "open-file-explorer"
            };
            TextFieldSingleLine = new TextFieldSingleLine();
            TextFieldSingleLine.AddToClassList("tn-input-fields-large");
            // The field and the Open button are laid out in a row, because m_Container is set to a
            // row direction.
            ListElement.contentContainer.Add(TextFieldSingleLine);
            ListElement.contentContainer.Add(_openExplorer);
            hierarchy.Add(ListElement);
            // After this, Add on ListItemPath places children after the field and the Open button.
            contentContainer = ListElement.contentContainer;
            ListElement.m_Container.style.flexDirection = FlexDirection.Row;
        }


        /// <summary>
        /// Each call creates a new button and overwrites _removeControl; a click detaches
        /// ListElement from its parent.
        /// </summary>
        public IconButtonWithLabel AddRemoveButton()
        {
            _removeControl = new IconButtonWithLabel
                { IconAddress = "icons-white/minus-circle.png", LabelText = "Remove" };
            ListElement.contentContainer.Add(_removeControl);
            _removeControl.Button.clicked += ListElement.RemoveFromHierarchy; 
            _removeControl.PostInit();
            return _removeControl;
        }


        public void PostInit()
        {
            ListElement.PostInit();
            _openExplorer.PostInit();
            TextFieldSingleLine.PostInit();
            _openExplorer.Button.clicked += async () =>
            {
                var x = await OpenExplorerAction.Invoke(FileType);
                
                // A null result leaves the field unchanged, and an empty array does too, because
                // both later steps are skipped.
                if (x is null)
                    return;

                
                // Paths are joined with semicolons: a result of "a.png" and "b.png" gives
                // "a.png;b.png", and the field is rewritten at each step.
                if(x.Length>0)
                    value = x[0];
                
                for (var i = 1; i < x.Length; i++)
                {
                     value = value + ";" + x[i];
                }
                
            };
        }
    }
}
