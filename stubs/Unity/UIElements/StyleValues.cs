// Stand-in for Unity's UnityEngine.UIElements style values (UIElementsModule): Length, StyleLength,
// StyleFloat, StyleInt, StyleColor, StyleEnum<T>, StyleBackground, Background, Translate, Scale,
// TransformOrigin, TimeValue. Each keeps its value or its keyword.
using System;
using System.Collections.Generic;

namespace UnityEngine.UIElements
{
    public struct Length : IEquatable<Length>
    {
        public float value;
        public LengthUnit unit;
        public Length(float value) : this(value, LengthUnit.Pixel) { }
        public Length(float value, LengthUnit unit) { this.value = value; this.unit = unit; }
        public static Length Percent(float value) => new Length(value, LengthUnit.Percent);
        public static implicit operator Length(float value) => new Length(value);
        public bool Equals(Length other) => value == other.value && unit == other.unit;
        public override bool Equals(object obj) => obj is Length l && Equals(l);
        public override int GetHashCode() => HashCode.Combine(value, unit);
        public static bool operator ==(Length a, Length b) => a.Equals(b);
        public static bool operator !=(Length a, Length b) => !a.Equals(b);
        public override string ToString() => unit == LengthUnit.Percent ? value + "%" : value + "px";
        /// <summary>Pixels of this length against a reference size (for percents).</summary>
        internal float Resolve(float reference) => unit == LengthUnit.Percent ? reference * value / 100f : value;
    }

    public struct StyleLength : IEquatable<StyleLength>
    {
        public Length value;
        public StyleKeyword keyword;
        public StyleLength(float v) { value = new Length(v); keyword = StyleKeyword.Undefined; }
        public StyleLength(Length v) { value = v; keyword = StyleKeyword.Undefined; }
        public StyleLength(StyleKeyword k) { value = default; keyword = k; }
        public static implicit operator StyleLength(float v) => new StyleLength(v);
        public static implicit operator StyleLength(Length v) => new StyleLength(v);
        public static implicit operator StyleLength(StyleKeyword k) => new StyleLength(k);
        public bool Equals(StyleLength o) => keyword == o.keyword && value == o.value;
        public override bool Equals(object obj) => obj is StyleLength s && Equals(s);
        public override int GetHashCode() => HashCode.Combine(value, keyword);
        public static bool operator ==(StyleLength a, StyleLength b) => a.Equals(b);
        public static bool operator !=(StyleLength a, StyleLength b) => !a.Equals(b);
        public override string ToString() => keyword == StyleKeyword.Undefined ? value.ToString() : keyword.ToString();
        internal bool IsSet => keyword == StyleKeyword.Undefined;
    }

    public struct StyleFloat : IEquatable<StyleFloat>
    {
        public float value;
        public StyleKeyword keyword;
        public StyleFloat(float v) { value = v; keyword = StyleKeyword.Undefined; }
        public StyleFloat(StyleKeyword k) { value = 0; keyword = k; }
        public static implicit operator StyleFloat(float v) => new StyleFloat(v);
        public static implicit operator StyleFloat(StyleKeyword k) => new StyleFloat(k);
        public bool Equals(StyleFloat o) => keyword == o.keyword && value == o.value;
        public override bool Equals(object obj) => obj is StyleFloat s && Equals(s);
        public override int GetHashCode() => HashCode.Combine(value, keyword);
        public static bool operator ==(StyleFloat a, StyleFloat b) => a.Equals(b);
        public static bool operator !=(StyleFloat a, StyleFloat b) => !a.Equals(b);
        public override string ToString() => keyword == StyleKeyword.Undefined ? value.ToString() : keyword.ToString();
    }

    /// <summary>
    /// Has no ToString override, and neither do StyleColor and StyleBackground below, so these
    /// print their type name. Unity's style values print their value or keyword.
    /// </summary>
    public struct StyleInt : IEquatable<StyleInt>
    {
        public int value;
        public StyleKeyword keyword;
        public StyleInt(int v) { value = v; keyword = StyleKeyword.Undefined; }
        public StyleInt(StyleKeyword k) { value = 0; keyword = k; }
        public static implicit operator StyleInt(int v) => new StyleInt(v);
        public static implicit operator StyleInt(StyleKeyword k) => new StyleInt(k);
        public bool Equals(StyleInt o) => keyword == o.keyword && value == o.value;
        public override bool Equals(object obj) => obj is StyleInt s && Equals(s);
        public override int GetHashCode() => HashCode.Combine(value, keyword);
        public static bool operator ==(StyleInt a, StyleInt b) => a.Equals(b);
        public static bool operator !=(StyleInt a, StyleInt b) => !a.Equals(b);
    }

    public struct StyleColor : IEquatable<StyleColor>
    {
        public Color value;
        public StyleKeyword keyword;
        public StyleColor(Color v) { value = v; keyword = StyleKeyword.Undefined; }
        public StyleColor(StyleKeyword k) { value = default; keyword = k; }
        public static implicit operator StyleColor(Color v) => new StyleColor(v);
        public static implicit operator StyleColor(StyleKeyword k) => new StyleColor(k);
        public bool Equals(StyleColor o) => keyword == o.keyword && value.Equals(o.value);
        public override bool Equals(object obj) => obj is StyleColor s && Equals(s);
        public override int GetHashCode() => HashCode.Combine(value, keyword);
        public static bool operator ==(StyleColor a, StyleColor b) => a.Equals(b);
        public static bool operator !=(StyleColor a, StyleColor b) => !a.Equals(b);
    }

    public struct StyleEnum<T> : IEquatable<StyleEnum<T>> where T : struct, IConvertible
    {
        public T value;
        public StyleKeyword keyword;
        public StyleEnum(T v) { value = v; keyword = StyleKeyword.Undefined; }
        public StyleEnum(StyleKeyword k) { value = default; keyword = k; }
        public static implicit operator StyleEnum<T>(T v) => new StyleEnum<T>(v);
        public static implicit operator StyleEnum<T>(StyleKeyword k) => new StyleEnum<T>(k);
        public bool Equals(StyleEnum<T> o) => keyword == o.keyword && EqualityComparer<T>.Default.Equals(value, o.value);
        public override bool Equals(object obj) => obj is StyleEnum<T> s && Equals(s);
        public override int GetHashCode() => HashCode.Combine(value, keyword);
        public static bool operator ==(StyleEnum<T> a, StyleEnum<T> b) => a.Equals(b);
        public static bool operator !=(StyleEnum<T> a, StyleEnum<T> b) => !a.Equals(b);
        public override string ToString() => keyword == StyleKeyword.Undefined ? value.ToString() : keyword.ToString();
    }

    /// <summary>A background picture: a texture, a sprite or a render texture.</summary>
    public struct Background : IEquatable<Background>
    {
        public Texture2D texture;
        public Sprite sprite;
        public RenderTexture renderTexture;
        public VectorImage vectorImage;
        public static Background FromTexture2D(Texture2D t) => new Background { texture = t };
        public static Background FromSprite(Sprite s) => new Background { sprite = s };
        public static Background FromRenderTexture(RenderTexture t) => new Background { renderTexture = t };
        public static implicit operator Background(Texture2D t) => FromTexture2D(t);
        public bool Equals(Background o) => Equals(texture, o.texture) && Equals(sprite, o.sprite)
            && Equals(renderTexture, o.renderTexture) && Equals(vectorImage, o.vectorImage);
        public override bool Equals(object obj) => obj is Background b && Equals(b);
        public override int GetHashCode() => HashCode.Combine(texture, sprite, renderTexture, vectorImage);
        public static bool operator ==(Background a, Background b) => a.Equals(b);
        public static bool operator !=(Background a, Background b) => !a.Equals(b);
    }

    /// <summary>Stand-in for Unity's VectorImage asset: holds nothing to draw.</summary>
    public class VectorImage : Object
    {
    }

    public struct StyleBackground : IEquatable<StyleBackground>
    {
        public Background value;
        public StyleKeyword keyword;
        public StyleBackground(Background v) { value = v; keyword = StyleKeyword.Undefined; }
        public StyleBackground(Texture2D v) : this(Background.FromTexture2D(v)) { }
        public StyleBackground(Sprite v) : this(Background.FromSprite(v)) { }
        public StyleBackground(VectorImage v) : this(new Background { vectorImage = v }) { }
        public StyleBackground(StyleKeyword k) { value = default; keyword = k; }
        public static implicit operator StyleBackground(Background v) => new StyleBackground(v);
        public static implicit operator StyleBackground(Texture2D v) => new StyleBackground(v);
        public static implicit operator StyleBackground(StyleKeyword k) => new StyleBackground(k);
        public bool Equals(StyleBackground o) => keyword == o.keyword && value == o.value;
        public override bool Equals(object obj) => obj is StyleBackground s && Equals(s);
        public override int GetHashCode() => HashCode.Combine(value, keyword);
        public static bool operator ==(StyleBackground a, StyleBackground b) => a.Equals(b);
        public static bool operator !=(StyleBackground a, StyleBackground b) => !a.Equals(b);
    }

    public struct Translate : IEquatable<Translate>
    {
        public Length x;
        public Length y;
        public float z;
        public Translate(Length x, Length y, float z) { this.x = x; this.y = y; this.z = z; }
        public Translate(Length x, Length y) : this(x, y, 0) { }
        public bool Equals(Translate o) => x == o.x && y == o.y && z == o.z;
        public override bool Equals(object obj) => obj is Translate t && Equals(t);
        public override int GetHashCode() => HashCode.Combine(x, y, z);
        public static bool operator ==(Translate a, Translate b) => a.Equals(b);
        public static bool operator !=(Translate a, Translate b) => !a.Equals(b);
    }

    /// <summary>
    /// Lacks the IEquatable interface and the == and != operators that Unity's StyleTranslate has,
    /// so comparing two values needs Equals, which falls back to ValueType's field-by-field
    /// comparison. StyleScale and StyleTransformOrigin below are the same.
    /// </summary>
    public struct StyleTranslate
    {
        public Translate value;
        public StyleKeyword keyword;
        public StyleTranslate(Translate v) { value = v; keyword = StyleKeyword.Undefined; }
        public StyleTranslate(StyleKeyword k) { value = default; keyword = k; }
        public static implicit operator StyleTranslate(Translate v) => new StyleTranslate(v);
        public static implicit operator StyleTranslate(StyleKeyword k) => new StyleTranslate(k);
    }

    public struct Scale
    {
        public Vector3 value;
        public Scale(Vector3 v) { value = v; }
        public Scale(Vector2 v) { value = new Vector3(v.x, v.y, 1); }
        public static Scale None() => new Scale(new Vector3(1, 1, 1));
    }

    public struct StyleScale
    {
        public Scale value;
        public StyleKeyword keyword;
        public StyleScale(Scale v) { value = v; keyword = StyleKeyword.Undefined; }
        public StyleScale(StyleKeyword k) { value = Scale.None(); keyword = k; }
        public static implicit operator StyleScale(Scale v) => new StyleScale(v);
        public static implicit operator StyleScale(StyleKeyword k) => new StyleScale(k);
    }

    public struct TransformOrigin
    {
        public Length x;
        public Length y;
        public float z;
        public TransformOrigin(Length x, Length y, float z) { this.x = x; this.y = y; this.z = z; }
        public static TransformOrigin Initial() => new TransformOrigin(Length.Percent(50), Length.Percent(50), 0);
    }

    public struct StyleTransformOrigin
    {
        public TransformOrigin value;
        public StyleKeyword keyword;
        public StyleTransformOrigin(TransformOrigin v) { value = v; keyword = StyleKeyword.Undefined; }
        public StyleTransformOrigin(StyleKeyword k) { value = TransformOrigin.Initial(); keyword = k; }
        public static implicit operator StyleTransformOrigin(TransformOrigin v) => new StyleTransformOrigin(v);
        public static implicit operator StyleTransformOrigin(StyleKeyword k) => new StyleTransformOrigin(k);
    }

    public struct TimeValue
    {
        public float value;
        public TimeUnit unit;
        public TimeValue(float value, TimeUnit unit = TimeUnit.Second) { this.value = value; this.unit = unit; }
    }
}
