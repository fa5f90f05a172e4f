/*
 * Fixed web addresses held as const strings. Each value is copied into the code that uses it when
 * that code is compiled, so changing one needs those callers rebuilt.
 */
namespace MelveNex.Core.Data
{
    public static class ExternalPublicLinks
    {
        public const string Roadmap = "https://knowledge.example/roadmap";
        public const string Docs = "https://knowledge.example/documentation";
        public const string YouTube = "https://www.youtube.com/@ExampleChannel";
        public const string WebPortal = "https://portal.example";
        public const string Downloads = "https://downloads.example/app";
    }
}
