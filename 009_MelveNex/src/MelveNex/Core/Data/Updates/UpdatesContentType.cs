namespace MelveNex.Core.Data.Updates
{
    public enum UpdatesContentType // Multiple checks rely on Content being 0 and State being 1
    {
        /// <summary>
        /// Keep Content first and State second so their values stay 0 and 1.
        /// </summary>
        Content,
        State,
        Annotation,
        AnnotationBlock,
        Probe,
        ProbeBlock,
        Spaces,
        GeoModel,
        /// <summary>A new content's own state (Object3DAPI's create update), pushed as a state is.</summary>
        MelveNexContent = State,
        MelveNex = Content,
        Block = AnnotationBlock,
        Object3D = 8,
        Volume = 9,
        Version = 10,
        Text = 11,
        Comment = 12,
        Info = 13,
    }
}
