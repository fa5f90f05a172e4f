/*
 * Builds human-readable update records for changes to 3D content, and turns mesh colours into
 * colour names for those records. Each public method takes a state object and follows its
 * ThisContent link back to the content. It then passes Update.CreateAndSetPage the same fixed
 * fields (the content's Space, the Object3D type, the Update action, its id and its name) plus a
 * label and a value rendered as text. The methods differ only in how that value text is made:
 * invariant-culture formatting, a plain ToString, or a nearest-name lookup against the KnownColors
 * table.
 */
using System.Collections.Generic;
using System.Globalization;
using MelveNex.AppState;
using MelveNex.Core.Data.MelveNexContent;
using MelveNex.Core.Data.State;
using MelveNex.Core.Data.Updates;
using MelveNex.Modules.Annotations;
using UnityEngine;

namespace MelveNex.API.Content.Server
{
    /// <summary>
    /// The only field is the read-only colour table, so no call depends on an earlier one, and any
    /// caller in this assembly can use the methods in any order.
    /// </summary>
    internal static class UpdatesFactory
    {
        /// <summary>
        /// Records the active flag under the label "Is active", so a true flag is written as
        /// "True". The value is read through content.BaseState, the content's own state, rather
        /// than directly from the baseState argument.
        /// </summary>
        public static void CreateUpdateIsActive(BaseState baseState)
        {
            MelveNexContentBase content = baseState.ThisContent;

            Update.CreateAndSetPage(content.Space, UpdatesContentType.Object3D, ActionType.Update, content.MelveNexContentId,
                "Is active", content.BaseState.IsActive.ToString(CultureInfo.InvariantCulture), null, content.Name);
        }

        /// <summary>
        /// Records the content's world-space position (Unity Transform.position) under "Location".
        /// Rotation and scale are not included, and the vector's default ToString sets the number
        /// format.
        /// </summary>
        public static void CreateUpdateTransformContent(BaseState baseState)
        {
            MelveNexContentBase content = baseState.ThisContent;

            Update.CreateAndSetPage(content.Space, UpdatesContentType.Object3D, ActionType.Update, content.MelveNexContentId,
                "Location", content.Transform.position.ToString(), null, content.Name);
        }

        /// <summary>
        /// Records the mesh colour as a name rather than as numbers, so (0.98, 0.02, 0.02) is
        /// written as "Red", about 0.035 away. Different colours that share a nearest entry give
        /// the same text, so the exact colour cannot be recovered from the record.
        /// </summary>
        public static void CreateUpdateColorToMesh(StaticMeshState staticMeshState)
        {
            MelveNexContentBase content = staticMeshState.ThisContent;
            Update.CreateAndSetPage(content.Space, UpdatesContentType.Object3D, ActionType.Update,
                content.MelveNexContentId, "Mesh color",
                RGBColorToClosestHumanReadableColor(staticMeshState.Color), null, content.Name);
        }

        /// <summary>
        /// Invariant-culture formatting keeps a dot as the decimal separator, so an exaggeration of
        /// 1.5 is written "1.5" even where the device locale uses a comma. This label is
        /// lower-case, unlike "Is active" and "Location", so anything that matches labels must use
        /// this exact spelling.
        /// </summary>
        public static void CreateUpdateVerticalExaggeration(SpaceState spaceState)
        {
            MelveNexContentBase content = spaceState.ThisContent;
            Update.CreateAndSetPage(content.Space, UpdatesContentType.Object3D, ActionType.Update,
                content.MelveNexContentId, "vertical exaggeration",
                spaceState.VerticalExaggeration.ToString(CultureInfo.InvariantCulture), null, content.Name);
        }

        /// <summary>
        /// Records whether the project box is active under the label "project box". The value uses
        /// the parameterless ToString, so its format is that type's default.
        /// </summary>
        public static void CreateUpdateProjectBox(SpaceState spaceState)
        {
            MelveNexContentBase content = spaceState.ThisContent;
            Update.CreateAndSetPage(content.Space, UpdatesContentType.Object3D, ActionType.Update,
                content.MelveNexContentId, "project box",
                spaceState.IsBoxActive.ToString(), null, content.Name);
        }

        /// <summary>
        /// Name-to-colour table scanned by RGBColorToClosestHumanReadableColor, with channels as
        /// Unity 0–1 floats. Entries built with three arguments get alpha 1 from Unity's Color
        /// constructor, and Transparent is the only entry with alpha 0, which is why the alpha
        /// tie-break matters. The keys are the text that mesh-colour updates show, so renaming a
        /// key changes recorded output. A duplicate key makes the initializer throw when the class
        /// is first initialised.
        /// </summary>
        private static readonly Dictionary<string, Color> KnownColors = new Dictionary<string, Color>
        {
            {"AliceBlue", new Color(0.9411765f, 0.972549f, 1.0f)},
            {"AntiqueWhite", new Color(0.98039216f, 0.92156863f, 0.84313726f)},
            {"Aqua", new Color(0.0f, 1.0f, 1.0f)},
            {"Aquamarine", new Color(0.49803922f, 1.0f, 0.83137256f)},
            {"Azure", new Color(0.9411765f, 1.0f, 1.0f)},
            {"Beige", new Color(0.9607843f, 0.9607843f, 0.8627451f)},
            {"Bisque", new Color(1.0f, 0.89411765f, 0.76862746f)},
            {"Black", new Color(0.0f, 0.0f, 0.0f)},
            {"BlanchedAlmond", new Color(1.0f, 0.92156863f, 0.8039216f)},
            {"Blue", new Color(0.0f, 0.0f, 1.0f)},
            {"BlueViolet", new Color(0.5411765f, 0.16862746f, 0.8862745f)},
            {"Brown", new Color(0.64705884f, 0.16470589f, 0.16470589f)},
            {"BurlyWood", new Color(0.87058824f, 0.72156864f, 0.5294118f)},
            {"CadetBlue", new Color(0.37254903f, 0.61960787f, 0.627451f)},
            {"Chartreuse", new Color(0.49803922f, 1.0f, 0.0f)},
            {"Chocolate", new Color(0.8235294f, 0.4117647f, 0.11764706f)},
            {"Coral", new Color(1.0f, 0.49803922f, 0.3137255f)},
            {"CornflowerBlue", new Color(0.39215687f, 0.58431375f, 0.92941177f)},
            {"Cornsilk", new Color(1.0f, 0.972549f, 0.8627451f)},
            {"Crimson", new Color(0.8627451f, 0.078431375f, 0.23529412f)},
            {"Cyan", new Color(0.0f, 1.0f, 1.0f)},
            {"DarkBlue", new Color(0.0f, 0.0f, 0.54509807f)},
            {"DarkCyan", new Color(0.0f, 0.54509807f, 0.54509807f)},
            {"DarkGoldenrod", new Color(0.72156864f, 0.5254902f, 0.043137256f)},
            {"DarkGray", new Color(0.6627451f, 0.6627451f, 0.6627451f)},
            {"DarkGreen", new Color(0.0f, 0.39215687f, 0.0f)},
            {"DarkKhaki", new Color(0.7411765f, 0.7176471f, 0.41960785f)},
            {"DarkMagenta", new Color(0.54509807f, 0.0f, 0.54509807f)},
            {"DarkOliveGreen", new Color(0.33333334f, 0.41960785f, 0.18431373f)},
            {"DarkOrange", new Color(1.0f, 0.54901963f, 0.0f)},
            {"DarkOrchid", new Color(0.6f, 0.19607843f, 0.8f)},
            {"DarkRed", new Color(0.54509807f, 0.0f, 0.0f)},
            {"DarkSalmon", new Color(0.9137255f, 0.5882353f, 0.47843137f)},
            {"DarkSeaGreen", new Color(0.56078434f, 0.7372549f, 0.56078434f)},
            {"DarkSlateBlue", new Color(0.28235295f, 0.23921569f, 0.54509807f)},
            {"DarkSlateGray", new Color(0.18431373f, 0.30980393f, 0.30980393f)},
            {"DarkTurquoise", new Color(0.0f, 0.80784315f, 0.81960785f)},
            {"DarkViolet", new Color(0.5803922f, 0.0f, 0.827451f)},
            {"DeepPink", new Color(1.0f, 0.078431375f, 0.5764706f)},
            {"DeepSkyBlue", new Color(0.0f, 0.7490196f, 1.0f)},
            {"DimGray", new Color(0.4117647f, 0.4117647f, 0.4117647f)},
            {"DodgerBlue", new Color(0.11764706f, 0.5647059f, 1.0f)},
            {"Firebrick", new Color(0.69803923f, 0.13333334f, 0.13333334f)},
            {"FloralWhite", new Color(1.0f, 0.98039216f, 0.9411765f)},
            {"ForestGreen", new Color(0.13333334f, 0.54509807f, 0.13333334f)},
            {"Fuchsia", new Color(1.0f, 0.0f, 1.0f)},
            {"Gainsboro", new Color(0.8627451f, 0.8627451f, 0.8627451f)},
            {"GhostWhite", new Color(0.972549f, 0.972549f, 1.0f)},
            {"Gold", new Color(1.0f, 0.84313726f, 0.0f)},
            {"Goldenrod", new Color(0.85490197f, 0.64705884f, 0.1254902f)},
            {"Gray", new Color(0.5019608f, 0.5019608f, 0.5019608f)},
            {"Green", new Color(0.0f, 0.5019608f, 0.0f)},
            {"GreenYellow", new Color(0.6784314f, 1.0f, 0.18431373f)},
            {"Honeydew", new Color(0.9411765f, 1.0f, 0.9411765f)},
            {"HotPink", new Color(1.0f, 0.4117647f, 0.7058824f)},
            {"IndianRed", new Color(0.8039216f, 0.36078432f, 0.36078432f)},
            {"Indigo", new Color(0.29411766f, 0.0f, 0.50980395f)},
            {"Ivory", new Color(1.0f, 1.0f, 0.9411765f)},
            {"Khaki", new Color(0.9411765f, 0.9019608f, 0.54901963f)},
            {"Lavender", new Color(0.9019608f, 0.9019608f, 0.98039216f)},
            {"LavenderBlush", new Color(1.0f, 0.9411765f, 0.9607843f)},
            {"LawnGreen", new Color(0.4862745f, 0.9882353f, 0.0f)},
            {"LemonChiffon", new Color(1.0f, 0.98039216f, 0.8039216f)},
            {"LightBlue", new Color(0.6784314f, 0.84705883f, 0.9019608f)},
            {"LightCoral", new Color(0.9411765f, 0.5019608f, 0.5019608f)},
            {"LightCyan", new Color(0.8784314f, 1.0f, 1.0f)},
            {"LightGoldenrodYellow", new Color(0.98039216f, 0.98039216f, 0.8235294f)},
            {"LightGreen", new Color(0.5647059f, 0.93333334f, 0.5647059f)},
            {"LightGray", new Color(0.827451f, 0.827451f, 0.827451f)},
            {"LightPink", new Color(1.0f, 0.7137255f, 0.75686276f)},
            {"LightSalmon", new Color(1.0f, 0.627451f, 0.47843137f)},
            {"LightSeaGreen", new Color(0.1254902f, 0.69803923f, 0.6666667f)},
            {"LightSkyBlue", new Color(0.5294118f, 0.80784315f, 0.98039216f)},
            {"LightSlateGray", new Color(0.46666667f, 0.53333336f, 0.6f)},
            {"LightSteelBlue", new Color(0.6901961f, 0.76862746f, 0.87058824f)},
            {"LightYellow", new Color(1.0f, 1.0f, 0.8784314f)},
            {"Lime", new Color(0.0f, 1.0f, 0.0f)},
            {"LimeGreen", new Color(0.19607843f, 0.8039216f, 0.19607843f)},
            {"Linen", new Color(0.98039216f, 0.9411765f, 0.9019608f)},
            {"Magenta", new Color(1.0f, 0.0f, 1.0f)},
            {"Maroon", new Color(0.5019608f, 0.0f, 0.0f)},
            {"MediumAquamarine", new Color(0.4f, 0.8039216f, 0.6666667f)},
            {"MediumBlue", new Color(0.0f, 0.0f, 0.8039216f)},
            {"MediumOrchid", new Color(0.7294118f, 0.33333334f, 0.827451f)},
            {"MediumPurple", new Color(0.5764706f, 0.4392157f, 0.85882354f)},
            {"MediumSeaGreen", new Color(0.23529412f, 0.7019608f, 0.44313726f)},
            {"MediumSlateBlue", new Color(0.48235294f, 0.40784314f, 0.93333334f)},
            {"MediumSpringGreen", new Color(0.0f, 0.98039216f, 0.6039216f)},
            {"MediumTurquoise", new Color(0.28235295f, 0.81960785f, 0.8f)},
            {"MediumVioletRed", new Color(0.78039217f, 0.08235294f, 0.52156866f)},
            {"MidnightBlue", new Color(0.09803922f, 0.09803922f, 0.4392157f)},
            {"MintCream", new Color(0.9607843f, 1.0f, 0.98039216f)},
            {"MistyRose", new Color(1.0f, 0.89411765f, 0.88235295f)},
            {"Moccasin", new Color(1.0f, 0.89411765f, 0.70980394f)},
            {"NavajoWhite", new Color(1.0f, 0.87058824f, 0.6784314f)},
            {"Navy", new Color(0.0f, 0.0f, 0.5019608f)},
            {"OldLace", new Color(0.99215686f, 0.9607843f, 0.9019608f)},
            {"Olive", new Color(0.5019608f, 0.5019608f, 0.0f)},
            {"OliveDrab", new Color(0.41960785f, 0.5568628f, 0.13725491f)},
            {"Orange", new Color(1.0f, 0.64705884f, 0.0f)},
            {"OrangeRed", new Color(1.0f, 0.27058825f, 0.0f)},
            {"Orchid", new Color(0.85490197f, 0.4392157f, 0.8392157f)},
            {"PaleGoldenrod", new Color(0.93333334f, 0.9098039f, 0.6666667f)},
            {"PaleGreen", new Color(0.59607846f, 0.9843137f, 0.59607846f)},
            {"PaleTurquoise", new Color(0.6862745f, 0.93333334f, 0.93333334f)},
            {"PaleVioletRed", new Color(0.85882354f, 0.4392157f, 0.5764706f)},
            {"PapayaWhip", new Color(1.0f, 0.9372549f, 0.8352941f)},
            {"PeachPuff", new Color(1.0f, 0.85490197f, 0.7254902f)},
            {"Peru", new Color(0.8039216f, 0.52156866f, 0.24705882f)},
            {"Pink", new Color(1.0f, 0.7529412f, 0.79607844f)},
            {"Plum", new Color(0.8666667f, 0.627451f, 0.8666667f)},
            {"PowderBlue", new Color(0.6901961f, 0.8784314f, 0.9019608f)},
            {"Purple", new Color(0.5019608f, 0.0f, 0.5019608f)},
            {"Red", new Color(1.0f, 0.0f, 0.0f)},
            {"RosyBrown", new Color(0.7372549f, 0.56078434f, 0.56078434f)},
            {"RoyalBlue", new Color(0.25490198f, 0.4117647f, 0.88235295f)},
            {"SaddleBrown", new Color(0.54509807f, 0.27058825f, 0.07450981f)},
            {"Salmon", new Color(0.98039216f, 0.5019608f, 0.44705883f)},
            {"SandyBrown", new Color(0.95686275f, 0.6431373f, 0.3764706f)},
            {"SeaGreen", new Color(0.18039216f, 0.54509807f, 0.34117648f)},
            {"SeaShell", new Color(1.0f, 0.9607843f, 0.93333334f)},
            {"Sienna", new Color(0.627451f, 0.32156864f, 0.1764706f)},
            {"Silver", new Color(0.7529412f, 0.7529412f, 0.7529412f)},
            {"SkyBlue", new Color(0.5294118f, 0.80784315f, 0.92156863f)},
            {"SlateBlue", new Color(0.41568628f, 0.3529412f, 0.8039216f)},
            {"SlateGray", new Color(0.4392157f, 0.5019608f, 0.5647059f)},
            {"Snow", new Color(1.0f, 0.98039216f, 0.98039216f)},
            {"SpringGreen", new Color(0.0f, 1.0f, 0.49803922f)},
            {"SteelBlue", new Color(0.27450982f, 0.50980395f, 0.7058824f)},
            {"Tan", new Color(0.8235294f, 0.7058824f, 0.54901963f)},
            {"Teal", new Color(0.0f, 0.5019608f, 0.5019608f)},
            {"Thistle", new Color(0.84705883f, 0.7490196f, 0.84705883f)},
            {"Tomato", new Color(1.0f, 0.3882353f, 0.2784314f)},
            {"Transparent", new Color(1.0f, 1.0f, 1.0f, 0.0f)},
            {"Turquoise", new Color(0.2509804f, 0.8784314f, 0.8156863f)},
            {"Violet", new Color(0.93333334f, 0.50980395f, 0.93333334f)},
            {"Wheat", new Color(0.9607843f, 0.87058824f, 0.7019608f)},
            {"White", new Color(1.0f, 1.0f, 1.0f)},
            {"WhiteSmoke", new Color(0.9607843f, 0.9607843f, 0.9607843f)},
            {"Yellow", new Color(1.0f, 1.0f, 0.0f)},
            {"YellowGreen", new Color(0.6039216f, 0.8039216f, 0.19607843f)}
        };

        /// <summary>
        /// Maps a colour to the name of the nearest entry in KnownColors by straight-line RGB
        /// distance. Alpha only breaks exact ties, so opaque white gives "White", not "Transparent". Example:
        /// (0.6, 0, 0) is 0.4 from Red, about 0.098 from Maroon and about 0.055 from DarkRed, so it
        /// returns "DarkRed".
        /// </summary>
        private static string RGBColorToClosestHumanReadableColor(Color color)
        {
            // Plain Euclidean distance in RGB with alpha ignored. Black to White is √3 ≈ 1.732,
            // the largest value for in-range channels, and Red to DarkRed is 1 − 0.545 ≈ 0.455.
            float ColorDistance(Color color1, Color color2)
            {
                float r = Mathf.Pow(color1.r - color2.r, 2);
                float g = Mathf.Pow(color1.g - color2.g, 2);
                float b = Mathf.Pow(color1.b - color2.b, 2);

                return Mathf.Sqrt(r + g + b);
            }

            // Stays "Unknown" only if no distance ever compares below float.MaxValue. For example,
            // an input with a NaN channel makes every distance NaN, so both tests fail for every
            // entry.
            string result = "Unknown";

            // Starting at float.MaxValue lets the first finite distance win its comparison, so
            // from then on result names a real key in the table.
            float lowestDistance = float.MaxValue;
            // Worked tie case: input (1, 1, 1, 0.2) is at distance 0 from both White and
            // Transparent. Whichever comes first is taken, and the other replaces it only if its
            // alpha is closer, so the result is "Transparent" (0.2 away against 0.8) in either
            // order, while alpha 0.6 gives "White".
            foreach ((string key, Color value) in KnownColors)
            {
                float distance = ColorDistance(color, value);
                // Strict less-than keeps the earlier entry on a tie unless the later entry is closer
                // in alpha. Aqua and Cyan, and Fuchsia and Magenta, have identical RGB and alpha, so
                // the name returned for those colours depends on the dictionary's enumeration order.
                if (distance < lowestDistance ||
                    (distance == lowestDistance &&
                     Mathf.Abs(color.a - value.a) < Mathf.Abs(color.a - KnownColors[result].a)))
                {
                    // result and lowestDistance are updated together, so after the first match
                    // lowestDistance is always the distance of the entry that result names.
                    result = key;
                    lowestDistance = distance;
                }
            }

            // Every call scans the whole table, so cost grows with the number of entries. Only the
            // name is returned, not the distance, so callers cannot tell an exact match from a
            // distant one.
            return result;
        }
    }
}
