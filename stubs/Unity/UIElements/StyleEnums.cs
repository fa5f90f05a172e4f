// Stand-in for Unity's UnityEngine.UIElements style enums (UIElementsModule): the values the program sets.
namespace UnityEngine.UIElements
{
    public enum StyleKeyword { Undefined, Null, Auto, None, Initial }
    public enum LengthUnit { Pixel, Percent }
    public enum DisplayStyle { Flex, None }
    public enum Visibility { Visible, Hidden }
    public enum Position { Relative, Absolute }
    public enum FlexDirection { Column, ColumnReverse, Row, RowReverse }
    public enum Align { Auto, FlexStart, Center, FlexEnd, Stretch }
    public enum Justify { FlexStart, Center, FlexEnd, SpaceBetween, SpaceAround, SpaceEvenly }
    public enum Wrap { NoWrap, Wrap, WrapReverse }
    public enum Overflow { Visible, Hidden }
    public enum WhiteSpace { Normal, NoWrap }
    public enum TextOverflow { Clip, Ellipsis }
    public enum PickingMode { Position, Ignore }
    public enum SliderDirection { Horizontal, Vertical }
    public enum ScrollerVisibility { Auto, AlwaysVisible, Hidden }
    public enum ScrollViewMode { Vertical, Horizontal, VerticalAndHorizontal }
    public enum SelectionType { None, Single, Multiple }
    public enum CollectionVirtualizationMethod { FixedHeight, DynamicHeight }
    public enum MouseButton { LeftMouse = 0, RightMouse = 1, MiddleMouse = 2 }
    public enum TrickleDown { NoTrickleDown = 0, TrickleDown = 1 }
    /// <summary>
    /// Values follow listed order here (DefaultActionAtTarget 3, BubbleUp 4, DefaultAction 5);
    /// Unity numbers BubbleUp 3, DefaultAction 4 and DefaultActionAtTarget 5.
    /// </summary>
    public enum PropagationPhase { None, TrickleDown, AtTarget, DefaultActionAtTarget, BubbleUp, DefaultAction }
    public enum TimeUnit { Second, Millisecond }
}
