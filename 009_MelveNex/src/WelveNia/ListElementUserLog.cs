/*
 * Builds one row of a user log list: a small round image, then a date label, then a message label,
 * laid out horizontally. The image and labels are public fields, so callers fill in the picture
 * and texts after construction. The parameterless constructor lets the nested UxmlFactory create
 * it from UXML.
 */
using UnityEngine;
using UnityEngine.Scripting;
using UnityEngine.UIElements;
#pragma warning disable CS1591
namespace WelveNia
    {
    public class ListElementUserLog : WelveNixVisualElement
        {
        [Preserve]
        public new class UxmlFactory : UxmlFactory<ListElementUserLog, ListElementUserLog.UxmlTraits> { }


        [Preserve]
        public new class UxmlTraits : MelveNex.Core.GUI.WelveNia.WelveNixUxmlTraits
            {
            public override void Init(VisualElement ve, IUxmlAttributes bag, CreationContext cc)
                {
                base.Init(ve, bag, cc);
                }
            }
        public VisualElement image;
        public Label labelMessage;
        public Label labelDate;
        public ListElementUserLog()
            {
            // This fixed 20 by 20 box with side margins sets the image size, because the image
            // inside only fills it by percent.
            var verticalCropping1 = new VisualElement()
                {
                name = "crop",
                style =
                {
                width = 20,
                height =20,
                marginLeft=10,
                marginRight=15,
                }
                };
            // Percent radii scale with the image's own size. At 120 percent each corner gets 24 px
            // on the 20 px box, which is more than half of each side.
            image = new VisualElement()
                {
                name = "user-image",
                style =
                {
                width = new StyleLength(new Length(100f, LengthUnit.Percent)),
                height =new StyleLength(new Length(100f, LengthUnit.Percent)),
                borderTopLeftRadius =new StyleLength(new Length( 120 ,LengthUnit.Percent)),
                borderTopRightRadius = new StyleLength(new Length( 120, LengthUnit.Percent)),
                borderBottomLeftRadius =new StyleLength(new Length( 120 ,LengthUnit.Percent)),
                borderBottomRightRadius = new StyleLength(new Length( 120, LengthUnit.Percent)),
                }
                };
            // No wrapping plus a 20 px max height keep a long message on a single line.
            labelMessage = new Label() { enableRichText = true };
            labelMessage.style.whiteSpace = WhiteSpace.NoWrap;
            labelMessage.style.maxHeight = 20;
            labelMessage.AddToClassList("tn-input-fields-inactive");
            labelMessage.AddToClassList("tn-input-fields");

            labelDate = new Label() { enableRichText = true };
            // A minimum width stops a short date from narrowing its column, so messages in
            // different rows start at the same offset.
            labelDate.style.minWidth = 75;
            labelDate.AddToClassList("tn-input-fields-inactive");
            labelDate.AddToClassList("tn-input-fields");

            verticalCropping1.Add(image);
            // Without this, the row could squeeze the crop box when the labels need room, and the
            // image would shrink.
            verticalCropping1.style.flexShrink = 0;
            // The order of Add sets the left-to-right order: image, then date, then message.
            Add(verticalCropping1);
            Add(labelDate);
            Add(labelMessage);

            // The row lays its children out horizontally and centres them vertically. flexShrink 0
            // and a 30 px minimum height keep each row from being compressed inside a crowded
            // list.
            style.flexDirection = FlexDirection.Row;
            style.alignItems = Align.Center;
            style.flexShrink = 0;
            style.minHeight = 30;
            }
        }
    }
#pragma warning restore CS1591
