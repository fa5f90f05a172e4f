// Stand-in for LogicUI's FancyTextRendering (LogicUI.FancyTextRendering.Markdown,
// MarkdownRenderingSettings): turns markdown into Unity rich text, parsing it with the NuGet
// package Markdig. Headings become bold text sized in em and raised 0.7em (as the program's Liquidpedia
// reads them), emphasis <b>/<i>, code a monospace <mark>, links <link="url"><u>text</u></link> (their
// urls gathered in order), list items bullets or numbers.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Markdig;
using Markdig.Syntax;
using Markdig.Syntax.Inlines;

namespace LogicUI.FancyTextRendering
{
    public class MarkdownRenderingSettings
    {
        /// <summary>Sizes of heading levels 1 to 6, as a fraction of the body size.</summary>
        public float[] HeaderSizes = { 2f, 1.7f, 1.5f, 1.3f, 1.2f, 1.1f };
        public string BulletCharacter = "•";
        public string LinkColor = "#4DA6FF";
        public bool RenderLinks = true;
    }

    public static class Markdown
    {
        public static string MarkdownToRichText(string source, MarkdownRenderingSettings settings = null)
        {
            List<string> links = null;
            return MarkdownToRichText(source, settings, ref links);
        }

        public static string MarkdownToRichText(string source, MarkdownRenderingSettings settings, ref List<string> hyperlinks)
        {
            settings ??= new MarkdownRenderingSettings();
            hyperlinks ??= new List<string>();
            if (string.IsNullOrEmpty(source))
                return string.Empty;

            MarkdownDocument document = Markdig.Markdown.Parse(source, new MarkdownPipelineBuilder().UseEmphasisExtras().Build());
            var builder = new StringBuilder();
            var writer = new Writer(settings, hyperlinks, builder);
            foreach (Block block in document)
                writer.Block(block, 0);
            return builder.ToString().TrimEnd('\n');
        }

        sealed class Writer
        {
            readonly MarkdownRenderingSettings _settings;
            readonly List<string> _links;
            readonly StringBuilder _out;

            public Writer(MarkdownRenderingSettings settings, List<string> links, StringBuilder output)
            {
                _settings = settings;
                _links = links;
                _out = output;
            }

            public void Block(Block block, int depth)
            {
                switch (block)
                {
                    case HeadingBlock heading:
                        float size = _settings.HeaderSizes[System.Math.Clamp(heading.Level, 1, 6) - 1];
                        _out.Append("<voffset=0.7em><b><size=").Append(size.ToString(CultureInfo.InvariantCulture)).Append("em>");
                        Inlines(heading.Inline);
                        _out.Append("</size></b></voffset>\n");
                        break;
                    case ParagraphBlock paragraph:
                        Inlines(paragraph.Inline);
                        _out.Append('\n');
                        if (depth == 0)
                            _out.Append('\n');
                        break;
                    case ListBlock list:
                        int number = int.TryParse(list.OrderedStart, out int start) ? start : 1;
                        foreach (Block item in list)
                        {
                            _out.Append(new string(' ', depth * 4));
                            _out.Append(list.IsOrdered ? number++ + "." : _settings.BulletCharacter).Append(' ');
                            foreach (Block child in (ContainerBlock)item)
                                Block(child, depth + 1);
                        }
                        if (depth == 0)
                            _out.Append('\n');
                        break;
                    case QuoteBlock quote:
                        _out.Append("<i>");
                        foreach (Block child in quote)
                            Block(child, depth + 1);
                        _out.Append("</i>\n");
                        break;
                    case CodeBlock code:
                        _out.Append("<mark=#00000020><font=\"Mono\">");
                        _out.Append(string.Join("\n", code.Lines.Lines.Take(code.Lines.Count).Select(l => l.ToString())));
                        _out.Append("</font></mark>\n\n");
                        break;
                    case ThematicBreakBlock:
                        _out.Append("\n――――――\n\n");
                        break;
                    case ContainerBlock container:
                        foreach (Block child in container)
                            Block(child, depth);
                        break;
                }
            }

            void Inlines(ContainerInline container)
            {
                if (container == null)
                    return;
                foreach (Inline inline in container)
                    Inline(inline);
            }

            void Inline(Inline inline)
            {
                switch (inline)
                {
                    case LiteralInline literal:
                        _out.Append(literal.Content.ToString());
                        break;
                    case CodeInline code:
                        _out.Append("<mark=#00000020><font=\"Mono\">").Append(code.Content).Append("</font></mark>");
                        break;
                    case LineBreakInline:
                        _out.Append('\n');
                        break;
                    case LinkInline link when !link.IsImage:
                        _links.Add(link.Url);
                        if (_settings.RenderLinks)
                            _out.Append("<link=\"").Append(link.Url).Append("\"><color=").Append(_settings.LinkColor).Append("><u>");
                        Inlines(link);
                        if (_settings.RenderLinks)
                            _out.Append("</u></color></link>");
                        break;
                    case LinkInline:
                        break;
                    case AutolinkInline autolink:
                        _links.Add(autolink.Url);
                        _out.Append("<link=\"").Append(autolink.Url).Append("\"><color=").Append(_settings.LinkColor).Append("><u>")
                            .Append(autolink.Url).Append("</u></color></link>");
                        break;
                    case EmphasisInline emphasis:
                        string tag = emphasis.DelimiterChar == '~' ? "s" : emphasis.DelimiterCount >= 2 ? "b" : "i";
                        _out.Append('<').Append(tag).Append('>');
                        Inlines(emphasis);
                        _out.Append("</").Append(tag).Append('>');
                        break;
                    case ContainerInline container:
                        Inlines(container);
                        break;
                    case HtmlInline html:
                        _out.Append(html.Tag);
                        break;
                }
            }
        }
    }
}
