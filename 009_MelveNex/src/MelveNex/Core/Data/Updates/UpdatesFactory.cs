/*
 * Turns edits to content state and to annotation blocks into Update history entries, with one
 * static method per kind of edit. State methods read the content id and name through the state's
 * ThisContent and call Update.CreateUpdateForState with the State content type, a field label and
 * the new value as text. Block methods pass the block id plus the id of its owning annotation to
 * CreateUpdateForBlocks or, for adding and removing, to CreateUpdateForAnnotations. Values are
 * read when a method runs, so each entry reflects whatever the object holds at that moment. The
 * only shared data is the read-only colour palette, used to name mesh colours.
 */
using System.Collections.Generic;
using System.Globalization;
using MelveNex.Core.Data.MelveNexContent;
using MelveNex.Core.Data.MelveNexContent.Annotations;
using MelveNex.Core.Data.MelveNexContent.Blocks;
using MelveNex.Core.Data.State;
using UnityEngine;

namespace MelveNex.Core.Data.Updates
{
    public static class UpdatesFactory
    {
        /// <summary>
        /// Reference palette for naming mesh colours, with channels as fractions of 255 to match
        /// Unity's 0..1 Color range. Matching uses RGB only; entries with zero alpha are never matched.
        /// </summary>
        private static readonly Dictionary<string, Color> KnownColors = new Dictionary<string, Color>
        {
			{"AliceBlue", new Color (240f / 255f, 248f / 255f, 255f / 255f)},
			{"AntiqueWhite", new Color (250f / 255f, 235f / 255f, 215f / 255f)},
			{"Aqua", new Color (0f / 255f, 255f / 255f, 255f / 255f)},
			{"Aquamarine", new Color (127f / 255f, 255f / 255f, 212f / 255f)},
			{"Azure", new Color (240f / 255f, 255f / 255f, 255f / 255f)},
			{"Beige", new Color (245f / 255f, 245f / 255f, 220f / 255f)},
			{"Bisque", new Color (255f / 255f, 228f / 255f, 196f / 255f)},
			{"Black", new Color (0f / 255f, 0f / 255f, 0f / 255f)},
			{"BlanchedAlmond", new Color (255f / 255f, 235f / 255f, 205f / 255f)},
			{"Blue", new Color (0f / 255f, 0f / 255f, 255f / 255f)},
			{"BlueViolet", new Color (138f / 255f, 43f / 255f, 226f / 255f)},
			{"Brown", new Color (165f / 255f, 42f / 255f, 42f / 255f)},
			{"BurlyWood", new Color (222f / 255f, 184f / 255f, 135f / 255f)},
			{"CadetBlue", new Color (95f / 255f, 158f / 255f, 160f / 255f)},
			{"Chartreuse", new Color (127f / 255f, 255f / 255f, 0f / 255f)},
			{"Chocolate", new Color (210f / 255f, 105f / 255f, 30f / 255f)},
			{"Coral", new Color (255f / 255f, 127f / 255f, 80f / 255f)},
			{"CornflowerBlue", new Color (100f / 255f, 149f / 255f, 237f / 255f)},
			{"Cornsilk", new Color (255f / 255f, 248f / 255f, 220f / 255f)},
			{"Crimson", new Color (220f / 255f, 20f / 255f, 60f / 255f)},
			{"Cyan", new Color (0f / 255f, 255f / 255f, 255f / 255f)},
			{"DarkBlue", new Color (0f / 255f, 0f / 255f, 139f / 255f)},
			{"DarkCyan", new Color (0f / 255f, 139f / 255f, 139f / 255f)},
			{"DarkGoldenrod", new Color (184f / 255f, 134f / 255f, 11f / 255f)},
			{"DarkGray", new Color (169f / 255f, 169f / 255f, 169f / 255f)},
			{"DarkGreen", new Color (0f / 255f, 100f / 255f, 0f / 255f)},
			{"DarkKhaki", new Color (189f / 255f, 183f / 255f, 107f / 255f)},
			{"DarkMagenta", new Color (139f / 255f, 0f / 255f, 139f / 255f)},
			{"DarkOliveGreen", new Color (85f / 255f, 107f / 255f, 47f / 255f)},
			{"DarkOrange", new Color (255f / 255f, 140f / 255f, 0f / 255f)},
			{"DarkOrchid", new Color (153f / 255f, 50f / 255f, 204f / 255f)},
			{"DarkRed", new Color (139f / 255f, 0f / 255f, 0f / 255f)},
			{"DarkSalmon", new Color (233f / 255f, 150f / 255f, 122f / 255f)},
			{"DarkSeaGreen", new Color (143f / 255f, 188f / 255f, 143f / 255f)},
			{"DarkSlateBlue", new Color (72f / 255f, 61f / 255f, 139f / 255f)},
			{"DarkSlateGray", new Color (47f / 255f, 79f / 255f, 79f / 255f)},
			{"DarkTurquoise", new Color (0f / 255f, 206f / 255f, 209f / 255f)},
			{"DarkViolet", new Color (148f / 255f, 0f / 255f, 211f / 255f)},
			{"DeepPink", new Color (255f / 255f, 20f / 255f, 147f / 255f)},
			{"DeepSkyBlue", new Color (0f / 255f, 191f / 255f, 255f / 255f)},
			{"DimGray", new Color (105f / 255f, 105f / 255f, 105f / 255f)},
			{"DodgerBlue", new Color (30f / 255f, 144f / 255f, 255f / 255f)},
			{"Firebrick", new Color (178f / 255f, 34f / 255f, 34f / 255f)},
			{"FloralWhite", new Color (255f / 255f, 250f / 255f, 240f / 255f)},
			{"ForestGreen", new Color (34f / 255f, 139f / 255f, 34f / 255f)},
			{"Fuchsia", new Color (255f / 255f, 0f / 255f, 255f / 255f)},
			{"Gainsboro", new Color (220f / 255f, 220f / 255f, 220f / 255f)},
			{"GhostWhite", new Color (248f / 255f, 248f / 255f, 255f / 255f)},
			{"Gold", new Color (255f / 255f, 215f / 255f, 0f / 255f)},
			{"Goldenrod", new Color (218f / 255f, 165f / 255f, 32f / 255f)},
			{"Gray", new Color (128f / 255f, 128f / 255f, 128f / 255f)},
			{"Green", new Color (0f / 255f, 128f / 255f, 0f / 255f)},
			{"GreenYellow", new Color (173f / 255f, 255f / 255f, 47f / 255f)},
			{"Honeydew", new Color (240f / 255f, 255f / 255f, 240f / 255f)},
			{"HotPink", new Color (255f / 255f, 105f / 255f, 180f / 255f)},
			{"IndianRed", new Color (205f / 255f, 92f / 255f, 92f / 255f)},
			{"Indigo", new Color (75f / 255f, 0f / 255f, 130f / 255f)},
			{"Ivory", new Color (255f / 255f, 255f / 255f, 240f / 255f)},
			{"Khaki", new Color (240f / 255f, 230f / 255f, 140f / 255f)},
			{"Lavender", new Color (230f / 255f, 230f / 255f, 250f / 255f)},
			{"LavenderBlush", new Color (255f / 255f, 240f / 255f, 245f / 255f)},
			{"LawnGreen", new Color (124f / 255f, 252f / 255f, 0f / 255f)},
			{"LemonChiffon", new Color (255f / 255f, 250f / 255f, 205f / 255f)},
			{"LightBlue", new Color (173f / 255f, 216f / 255f, 230f / 255f)},
			{"LightCoral", new Color (240f / 255f, 128f / 255f, 128f / 255f)},
			{"LightCyan", new Color (224f / 255f, 255f / 255f, 255f / 255f)},
			{"LightGoldenrodYellow", new Color (250f / 255f, 250f / 255f, 210f / 255f)},
			{"LightGreen", new Color (144f / 255f, 238f / 255f, 144f / 255f)},
			{"LightGray", new Color (211f / 255f, 211f / 255f, 211f / 255f)},
			{"LightPink", new Color (255f / 255f, 182f / 255f, 193f / 255f)},
			{"LightSalmon", new Color (255f / 255f, 160f / 255f, 122f / 255f)},
			{"LightSeaGreen", new Color (32f / 255f, 178f / 255f, 170f / 255f)},
			{"LightSkyBlue", new Color (135f / 255f, 206f / 255f, 250f / 255f)},
			{"LightSlateGray", new Color (119f / 255f, 136f / 255f, 153f / 255f)},
			{"LightSteelBlue", new Color (176f / 255f, 196f / 255f, 222f / 255f)},
			{"LightYellow", new Color (255f / 255f, 255f / 255f, 224f / 255f)},
			{"Lime", new Color (0f / 255f, 255f / 255f, 0f / 255f)},
			{"LimeGreen", new Color (50f / 255f, 205f / 255f, 50f / 255f)},
			{"Linen", new Color (250f / 255f, 240f / 255f, 230f / 255f)},
			{"Magenta", new Color (255f / 255f, 0f / 255f, 255f / 255f)},
			{"Maroon", new Color (128f / 255f, 0f / 255f, 0f / 255f)},
			{"MediumAquamarine", new Color (102f / 255f, 205f / 255f, 170f / 255f)},
			{"MediumBlue", new Color (0f / 255f, 0f / 255f, 205f / 255f)},
			{"MediumOrchid", new Color (186f / 255f, 85f / 255f, 211f / 255f)},
			{"MediumPurple", new Color (147f / 255f, 112f / 255f, 219f / 255f)},
			{"MediumSeaGreen", new Color (60f / 255f, 179f / 255f, 113f / 255f)},
			{"MediumSlateBlue", new Color (123f / 255f, 104f / 255f, 238f / 255f)},
			{"MediumSpringGreen", new Color (0f / 255f, 250f / 255f, 154f / 255f)},
			{"MediumTurquoise", new Color (72f / 255f, 209f / 255f, 204f / 255f)},
			{"MediumVioletRed", new Color (199f / 255f, 21f / 255f, 133f / 255f)},
			{"MidnightBlue", new Color (25f / 255f, 25f / 255f, 112f / 255f)},
			{"MintCream", new Color (245f / 255f, 255f / 255f, 250f / 255f)},
			{"MistyRose", new Color (255f / 255f, 228f / 255f, 225f / 255f)},
			{"Moccasin", new Color (255f / 255f, 228f / 255f, 181f / 255f)},
			{"NavajoWhite", new Color (255f / 255f, 222f / 255f, 173f / 255f)},
			{"Navy", new Color (0f / 255f, 0f / 255f, 128f / 255f)},
			{"OldLace", new Color (253f / 255f, 245f / 255f, 230f / 255f)},
			{"Olive", new Color (128f / 255f, 128f / 255f, 0f / 255f)},
			{"OliveDrab", new Color (107f / 255f, 142f / 255f, 35f / 255f)},
			{"Orange", new Color (255f / 255f, 165f / 255f, 0f / 255f)},
			{"OrangeRed", new Color (255f / 255f, 69f / 255f, 0f / 255f)},
			{"Orchid", new Color (218f / 255f, 112f / 255f, 214f / 255f)},
			{"PaleGoldenrod", new Color (238f / 255f, 232f / 255f, 170f / 255f)},
			{"PaleGreen", new Color (152f / 255f, 251f / 255f, 152f / 255f)},
			{"PaleTurquoise", new Color (175f / 255f, 238f / 255f, 238f / 255f)},
			{"PaleVioletRed", new Color (219f / 255f, 112f / 255f, 147f / 255f)},
			{"PapayaWhip", new Color (255f / 255f, 239f / 255f, 213f / 255f)},
			{"PeachPuff", new Color (255f / 255f, 218f / 255f, 185f / 255f)},
			{"Peru", new Color (205f / 255f, 133f / 255f, 63f / 255f)},
			{"Pink", new Color (255f / 255f, 192f / 255f, 203f / 255f)},
			{"Plum", new Color (221f / 255f, 160f / 255f, 221f / 255f)},
			{"PowderBlue", new Color (176f / 255f, 224f / 255f, 230f / 255f)},
			{"Purple", new Color (128f / 255f, 0f / 255f, 128f / 255f)},
			{"Red", new Color (255f / 255f, 0f / 255f, 0f / 255f)},
			{"RosyBrown", new Color (188f / 255f, 143f / 255f, 143f / 255f)},
			{"RoyalBlue", new Color (65f / 255f, 105f / 255f, 225f / 255f)},
			{"SaddleBrown", new Color (139f / 255f, 69f / 255f, 19f / 255f)},
			{"Salmon", new Color (250f / 255f, 128f / 255f, 114f / 255f)},
			{"SandyBrown", new Color (244f / 255f, 164f / 255f, 96f / 255f)},
			{"SeaGreen", new Color (46f / 255f, 139f / 255f, 87f / 255f)},
			{"SeaShell", new Color (255f / 255f, 245f / 255f, 238f / 255f)},
			{"Sienna", new Color (160f / 255f, 82f / 255f, 45f / 255f)},
			{"Silver", new Color (192f / 255f, 192f / 255f, 192f / 255f)},
			{"SkyBlue", new Color (135f / 255f, 206f / 255f, 235f / 255f)},
			{"SlateBlue", new Color (106f / 255f, 90f / 255f, 205f / 255f)},
			{"SlateGray", new Color (112f / 255f, 128f / 255f, 144f / 255f)},
			{"Snow", new Color (255f / 255f, 250f / 255f, 250f / 255f)},
			{"SpringGreen", new Color (0f / 255f, 255f / 255f, 127f / 255f)},
			{"SteelBlue", new Color (70f / 255f, 130f / 255f, 180f / 255f)},
			{"Tan", new Color (210f / 255f, 180f / 255f, 140f / 255f)},
			{"Teal", new Color (0f / 255f, 128f / 255f, 128f / 255f)},
			{"Thistle", new Color (216f / 255f, 191f / 255f, 216f / 255f)},
			{"Tomato", new Color (255f / 255f, 99f / 255f, 71f / 255f)},
			{"Transparent", new Color (255f / 255f, 255f / 255f, 255f / 255f, 0f / 255f)},
			{"Turquoise", new Color (64f / 255f, 224f / 255f, 208f / 255f)},
			{"Violet", new Color (238f / 255f, 130f / 255f, 238f / 255f)},
			{"Wheat", new Color (245f / 255f, 222f / 255f, 179f / 255f)},
			{"White", new Color (255f / 255f, 255f / 255f, 255f / 255f)},
			{"WhiteSmoke", new Color (245f / 255f, 245f / 255f, 245f / 255f)},
			{"Yellow", new Color (255f / 255f, 255f / 255f, 0f / 255f)},
			{"YellowGreen", new Color (154f / 255f, 205f / 255f, 50f / 255f)},
		};

        /// <summary>
        /// Logs the content's active flag as True or False. The value is read through
        /// ThisContent.BaseState rather than from the argument itself, so it reports whichever
        /// state object the content holds at call time.
        /// </summary>
        public static Update CreateUpdateIsActive(BaseState baseState)
        {
            MelveNexContentBase thisContent = baseState.ThisContent;
            return Update.CreateUpdateForState
                (UpdatesContentType.State, ActionType.Modify, thisContent.MelveNexContentId, "Is active", thisContent.BaseState.IsActive.ToString(CultureInfo.InvariantCulture)
                , entryName: thisContent.Name);
        }
        /// <summary>
        /// Records a rename: the new name is both the value and the entry name, so the entry keeps
        /// no trace of the previous name.
        /// </summary>
        public static Update CreateUpdateContentNameChanged(BaseState baseState)
        {
            MelveNexContentBase thisContent = baseState.ThisContent;
            return Update.CreateUpdateForState
                (UpdatesContentType.State, ActionType.Modify, thisContent.MelveNexContentId, "Name", thisContent.Name
                , entryName: thisContent.Name);
        }
        /// <summary>
        /// Packs local position, rotation and scale into one value string, each prefixed by p, r or
        /// s and formatted by the Unity type's own ToString. The rotation therefore prints as its
        /// four quaternion components, not as Euler angles.
        /// </summary>
        public static Update CreateUpdateTransformContent(BaseState baseState)
        {
            MelveNexContentBase thisContent = baseState.ThisContent;
            return Update.CreateUpdateForState
                (UpdatesContentType.State, ActionType.Modify, thisContent.MelveNexContentId, "Transform",
                $"p{thisContent.Transform.localPosition}, r{thisContent.Transform.localRotation}, s{thisContent.Transform.localScale}"
                , entryName: thisContent.Name);
        }
        /// <summary>
        /// The stored value is not numeric: it is the nearest palette name wrapped in a rich-text
        /// colour tag, built by RGBColorToClosestHumanReadableColor below.
        /// </summary>
        public static Update CreateUpdateColorToMesh(StaticMeshState staticMeshState)
        {
            MelveNexContentBase thisContent = staticMeshState.ThisContent;
            return Update.CreateUpdateForState
                (UpdatesContentType.State, ActionType.Modify, thisContent.MelveNexContentId, "Mesh color", RGBColorToClosestHumanReadableColor(staticMeshState.Color)
                , entryName: thisContent.Name);
        }
        /// <summary>
        /// Mesh reversal, and translucency in the next method, are logged through bool.ToString,
        /// giving True or False.
        /// </summary>
        public static Update CreateUpdateInvertMesh(StaticMeshState staticMeshState)
        {
            MelveNexContentBase thisContent = staticMeshState.ThisContent;
            return Update.CreateUpdateForState
                (UpdatesContentType.State, ActionType.Modify, thisContent.MelveNexContentId, "Mesh reversed", staticMeshState.MeshReversed.ToString(),
                entryName: thisContent.Name);
        }

        /// <summary>
        /// The translucency flag is read from the mesh state itself, while the content id and name
        /// come from its ThisContent.
        /// </summary>
        public static Update CreateUpdateIsTranslucent(StaticMeshState staticMeshState)
        {
            MelveNexContentBase thisContent = staticMeshState.ThisContent;
            return Update.CreateUpdateForState
                (UpdatesContentType.State, ActionType.Modify, thisContent.MelveNexContentId, "Mesh translucent", staticMeshState.IsTranslucent.ToString(),
                entryName: thisContent.Name);
        }
        /// <summary>
        /// The enum value is logged by name through ToString, or as a plain number if it holds a
        /// value the enum does not define.
        /// </summary>
        public static Update CreateUpdateObject3DType(Object3DState object3DState)
        {
            MelveNexContentBase thisContent = object3DState.ThisContent;
            return Update.CreateUpdateForState
                (UpdatesContentType.State, ActionType.Modify, thisContent.MelveNexContentId, "Object3D type", object3DState.Object3DType.ToString()
                , entryName: thisContent.Name);
        }
        /// <summary>
        /// Adding a block goes through CreateUpdateForAnnotations with the Add action, the block's
        /// id, the id of the annotation that owns it and the block name. No field label or value is
        /// passed. block.Annotation must be set, or reading its id throws.
        /// </summary>
        public static Update CreateUpdateAddBlock(AnnotationBaseBlock block)
        {
            return Update.CreateUpdateForAnnotations
                (UpdatesContentType.AnnotationBlock, ActionType.Add, block.MelveNexContentId, block.Annotation.MelveNexContentId
                , block.Name);
        }
        /// <summary>
        /// Same shape as the add entry but with the Delete action, so block.Annotation must still
        /// be reachable from the block when this runs.
        /// </summary>
        public static Update CreateUpdateRemoveBlock(AnnotationBaseBlock block)
        {
            return Update.CreateUpdateForAnnotations
                (UpdatesContentType.AnnotationBlock, ActionType.Delete, block.MelveNexContentId, block.Annotation.MelveNexContentId
                , block.Name);
        }
        /// <summary>
        /// Order is shown one-based: a block at Order 0 is logged as position 1, and one at Order 2
        /// as position 3. The label ends in "to: " so that label and value read as one phrase.
        /// </summary>
        public static Update CreateUpdateMoveBlock(AnnotationBaseBlock block)
        {
            return Update.CreateUpdateForBlocks
                (UpdatesContentType.AnnotationBlock, ActionType.Modify, block.MelveNexContentId, block.Annotation.MelveNexContentId
                , "Block position to: ", $"{block.Order + 1}"
                , entryName: block.Name);
        }
        /// <summary>
        /// Note text is cut to its last 10 characters behind a leading ellipsis. The 21-character
        /// text "Hello wonderful world" becomes "...rful world", while text of 10 characters or
        /// fewer passes through whole.
        /// </summary>
        public static Update CreateUpdateBlockNoteText(AnnotationNoteBlock blockNote)
        {
            // Text.Length is read before anything else, so a null Text throws here.
            var textEdit = blockNote.Text.Length > 10 ? "..." + blockNote.Text.Substring(blockNote.Text.Length - 10) : blockNote.Text;
            return Update.CreateUpdateForBlocks
                (UpdatesContentType.AnnotationBlock, ActionType.Modify, blockNote.MelveNexContentId, blockNote.Annotation.MelveNexContentId
                , "Text", $"{textEdit}"
                , entryName: blockNote.Name);
        }
        /// <summary>
        /// The view-block entries here and in the next three methods (capture, sharing link,
        /// summon, visible) carry only a label. They record that the event happened, not any
        /// resulting value.
        /// </summary>
        public static Update CreateUpdateBlockViewCaptured(AnnotationViewBlock annotationViewBlock)
        {
            return Update.CreateUpdateForBlocks
                (UpdatesContentType.AnnotationBlock, ActionType.Modify, annotationViewBlock.MelveNexContentId, annotationViewBlock.Annotation.MelveNexContentId,
                "View Capture"
                , entryName: annotationViewBlock.Name);
        }
        /// <summary>
        /// Only the "View Sharing Link" label is stored; the link itself is not part of the entry.
        /// </summary>
        public static Update CreateUpdateBlockViewSharingLink(AnnotationViewBlock annotationViewBlock)
        {
            return Update.CreateUpdateForBlocks
                (UpdatesContentType.AnnotationBlock, ActionType.Modify, annotationViewBlock.MelveNexContentId, annotationViewBlock.Annotation.MelveNexContentId, "View Sharing Link"
                , entryName: annotationViewBlock.Name);
        }
        /// <summary>
        /// Logs the summon request by label alone, with the view block's and its annotation's ids.
        /// </summary>
        public static Update CreateUpdateBlockViewToBeSummoned(AnnotationViewBlock annotationViewBlock)
        {
            return Update.CreateUpdateForBlocks
                (UpdatesContentType.AnnotationBlock, ActionType.Modify, annotationViewBlock.MelveNexContentId
                , annotationViewBlock.Annotation.MelveNexContentId, "View Summon"
                , entryName: annotationViewBlock.Name);
        }
        /// <summary>
        /// Unlike the clip block's visibility entry further down, this one logs no True or False
        /// value.
        /// </summary>
        public static Update CreateUpdateBlockViewVisible(AnnotationViewBlock annotationViewBlock)
        {
            return Update.CreateUpdateForBlocks
                (UpdatesContentType.AnnotationBlock, ActionType.Modify, annotationViewBlock.MelveNexContentId
                , annotationViewBlock.Annotation.MelveNexContentId, "View Visible"
                , entryName: annotationViewBlock.Name);
        }
        /// <summary>
        /// Clip enabled and clip visible flags, here and in the next method, are logged as True or
        /// False through bool.ToString.
        /// </summary>
        public static Update CreateUpdateBlockClipEnabled(AnnotationClipBlock annotationClipBlock)
        {
            return Update.CreateUpdateForBlocks
                (UpdatesContentType.AnnotationBlock, ActionType.Modify, annotationClipBlock.MelveNexContentId, annotationClipBlock.Annotation.MelveNexContentId, "Enabled", annotationClipBlock.IsEnabled.ToString()
                , entryName: annotationClipBlock.Name);
        }
        /// <summary>
        /// Reads IsVisible at call time, so calling this before the flag is changed would log the
        /// old value.
        /// </summary>
        public static Update CreateUpdateBlockClipIsVisible(AnnotationClipBlock annotationClipBlock)
        {
            return Update.CreateUpdateForBlocks
                (UpdatesContentType.AnnotationBlock, ActionType.Modify, annotationClipBlock.MelveNexContentId, annotationClipBlock.Annotation.MelveNexContentId, "Visible", annotationClipBlock.IsVisible.ToString()
                , entryName: annotationClipBlock.Name);
        }
        /// <summary>
        /// Unlike CreateUpdateTransformContent, a clip transform change is logged without any
        /// position, rotation or scale values.
        /// </summary>
        public static Update CreateUpdateBlockClipTransform(AnnotationClipBlock annotationClipBlock)
        {
            return Update.CreateUpdateForBlocks
                (UpdatesContentType.AnnotationBlock, ActionType.Modify, annotationClipBlock.MelveNexContentId, annotationClipBlock.Annotation.MelveNexContentId, "Transform"
                , entryName: annotationClipBlock.Name);
        }
        /// <summary>
        /// As with content renames, the value and the entry name are both the current block name.
        /// </summary>
        public static Update CreateUpdateBlockName(AnnotationBaseBlock baseBlock)
        {
            return Update.CreateUpdateForBlocks(UpdatesContentType.AnnotationBlock, ActionType.Modify, baseBlock.MelveNexContentId, baseBlock.Annotation.MelveNexContentId,
                "Name", baseBlock.Name, entryName: baseBlock.Name);
        }
        /// <summary>
        /// Only the "Callout" label is stored; no details of the callout change are passed.
        /// </summary>
        public static Update CreateUpdateCalloutBlock(AnnotationCalloutBlock calloutBlock)
        {
            return Update.CreateUpdateForBlocks(UpdatesContentType.AnnotationBlock, ActionType.Modify, calloutBlock.MelveNexContentId, calloutBlock.Annotation.MelveNexContentId
                , "Callout"
                , entryName: calloutBlock.Name);
        }
        /// <summary>
        /// Selected by parameter type: callers holding an AnnotationSketchBlock reach it through
        /// the plain name CreateUpdate. It logs only a "Sketch" label.
        /// </summary>
        public static Update CreateUpdate(AnnotationSketchBlock block)
        {
            return Update.CreateUpdateForBlocks(UpdatesContentType.AnnotationBlock, ActionType.Modify, block.MelveNexContentId, block.Annotation.MelveNexContentId, "Sketch"
                , entryName: block.Name);
        }
        /// <summary>
        /// The invariant culture fixes the decimal separator, so 1.5 is logged as "1.5" even on
        /// locales that would write "1,5".
        /// </summary>
        public static Update CreateUpdateVerticalExaggeration(SpaceState spaceState)
        {
            var thisContent = spaceState.ThisContent;
            return Update.CreateUpdateForState
                (UpdatesContentType.State, ActionType.Modify, thisContent.MelveNexContentId, "vertical exaggeration", spaceState.VerticalExaggeration.ToString(CultureInfo.InvariantCulture)
                , entryName: thisContent.Name);
        }
        /// <summary>
        /// The address string goes in unchanged, so a null address is passed on as null.
        /// </summary>
        public static Update CreateUpdateThumbnailAddress(SpaceState spaceState)
        {
            var thisContent = spaceState.ThisContent;
            return Update.CreateUpdateForState
                (UpdatesContentType.State, ActionType.Modify, thisContent.MelveNexContentId, "thumbnail address", spaceState.ThumbnailAddress
                , entryName: thisContent.Name);
        }
        /// <summary>
        /// The project box flag comes from IsBoxActive and is logged as True or False.
        /// </summary>
        public static Update CreateUpdateProjectBox(SpaceState spaceState)
        {
            var thisContent = spaceState.ThisContent;
            return Update.CreateUpdateForState
                (UpdatesContentType.State, ActionType.Modify, thisContent.MelveNexContentId, "project box", spaceState.IsBoxActive.ToString()
                , entryName: thisContent.Name);
        }
        /// <summary>
        /// The only state entry built with the Add action. Its value is the version id of the
        /// content's BaseState as text, again read from the content rather than from the argument.
        /// </summary>
        public static Update CreateUpdateForStateCommit(BaseState state)
        {
            MelveNexContentBase content = state.ThisContent;
            return Update.CreateUpdateForState(UpdatesContentType.State, ActionType.Add, content.MelveNexContentId,
                "State commit", content.BaseState.VersionId.ToString(),
                entryName: content.Name);
        }
        /// <summary>
        /// Finds the opaque palette entry nearest to the colour by straight-line distance in RGB,
        /// ignoring alpha on both sides. For example, a colour of 255, 128, 0 (as fractions of 255)
        /// lies 0.047 from DarkOrange and 0.145 from Orange, so the result is
        /// "&lt;color=#FF8000&gt;DarkOrange&lt;/color&gt;".
        /// </summary>
        private static string RGBColorToClosestHumanReadableColor(Color color)
        {
            // Euclidean distance over r, g and b only. The square root does not change which entry
            // is nearest; it only puts distances on a scale from 0 to about 1.73.
            float ColorDistance(Color color1, Color color2)
            {
                var rDiff = Mathf.Pow(color1.r - color2.r, 2);
                var gDiff = Mathf.Pow(color1.g - color2.g, 2);
                var bDiff = Mathf.Pow(color1.b - color2.b, 2);
                return Mathf.Sqrt(rDiff + gDiff + bDiff);
            }

            // Starting at float.MaxValue lets the first finite distance win the first comparison.
            // "Unknown" survives only when no comparison succeeds, as with a NaN channel, where
            // every less-than test is false.
            var closestColorDistance = float.MaxValue;
            var closestColorName = "Unknown";
            foreach (var knownColor in KnownColors)
            {
                // Skips zero-alpha entries, so "Transparent", whose RGB equals White, can never be
                // returned, and pure white input is named White.
                if (knownColor.Value.a == 0f) continue;
                var colorDistance = ColorDistance(color, knownColor.Value);
                // Strict less-than keeps the earlier entry on ties. This matters for the palette's
                // duplicate RGB pairs, Aqua/Cyan and Fuchsia/Magenta: the name returned is
                // whichever one the dictionary enumerates first.
                if (colorDistance < closestColorDistance)
                {
                    closestColorName = knownColor.Key;
                    closestColorDistance = colorDistance;
                }
            }

            // The hex inside the tag comes from the input colour, not from the matched entry, so
            // rich-text displays show the real colour beside its approximate name. ToHtmlStringRGB
            // drops alpha and writes six hex digits.
            closestColorName = "<color=#" + ColorUtility.ToHtmlStringRGB(color) + ">" + closestColorName + "</color>";
            return closestColorName;
        }
    }
}
