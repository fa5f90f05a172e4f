namespace MelveNex.Core.Data.MelveNexContent
{
    /// <summary>
    /// A content's place in the breadcrumb trail: the content itself and the content above it
    /// (its space, or the content an annotation is attached to).
    /// </summary>
    public class Breadcrumbs
    {
        public readonly MelveNexContentBase ThisBreadcrumb;
        public MelveNexContentBase ParentBreadcrumb;

        public Breadcrumbs(MelveNexContentBase thisBreadcrumb)
        {
            ThisBreadcrumb = thisBreadcrumb;
        }
    }
}
