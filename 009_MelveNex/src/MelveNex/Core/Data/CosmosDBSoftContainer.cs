/*
 * Nine container names numbered 0 to 8 in order; a member inserted mid-list shifts the number of
 * every member after it.
 */
namespace MelveNex.Core.Data
{
    public enum CosmosDBSoftContainer
    {
        State,
        Annotations,
        Probes,
        ContentMeta,
        Anchors,
        AnnotationsBlock,
        ProbesBlock,
        UpdatesPages,
        UpdatesMeta
    }
}
