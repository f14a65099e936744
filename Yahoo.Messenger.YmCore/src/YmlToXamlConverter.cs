/*
 * Translates between a small tag markup and WPF rich text in both directions. Convert scans the
 * markup with one regex and keeps three on/off flags for bold, italic and underline as tags pass;
 * it puts Runs and LineBreaks into a single Paragraph. ConvertBack and FilterDocumentContent both
 * walk flow content through AppendInlines, which writes each run's formatting as its own balanced
 * set of tags, so tags never span runs. FilterDocumentContent turns a document into markup and
 * back through Convert, so anything the markup cannot express is lost.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Data;
using System.Windows.Documents;

namespace Yahoo.Messenger.YmCore
{
    /// <summary>
    /// Converts between message markup and rich text. The markup is the message text with
    /// &lt;b&gt;, &lt;i&gt; and &lt;u&gt; around bold, italic and underlined runs, '&amp;', '&lt;'
    /// and '&gt;' of the text escaped as entities, and a line feed between paragraphs.
    /// Convert turns markup into a Paragraph; ConvertBack turns a FlowDocument into markup.
    /// </summary>
    public class YmlToXamlConverter : IValueConverter
    {
        /// <summary>
        /// Each match is one of three things: a b, i or u tag (group 1 holds the slash of a closing
        /// tag, group 2 the letter), a stretch of text without '&lt;', or a lone '&lt;' that starts
        /// no known tag and is kept as text. For "a&lt;x&gt;b" the matches are "a", "&lt;" and
        /// "x&gt;b".
        /// </summary>
        private static readonly Regex TagOrText = new Regex(@"<(/?)([biu])>|[^<]+|<", RegexOptions.IgnoreCase);

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string yml = value as string;
            Paragraph paragraph = new Paragraph();
            if (yml == null)
            {
                return paragraph;
            }

            bool bold = false, italic = false, underline = false;
            foreach (Match m in TagOrText.Matches(yml))
            {
                // Tags only flip flags, so nesting is not counted: in "<b><b>x</b>y" the one
                // closing tag turns bold off and y comes out plain.
                if (m.Groups[2].Success)
                {
                    bool on = m.Groups[1].Value.Length == 0;
                    switch (char.ToLowerInvariant(m.Groups[2].Value[0]))
                    {
                        case 'b': bold = on; break;
                        case 'i': italic = on; break;
                        case 'u': underline = on; break;
                    }
                    continue;
                }

                // Line feeds inside a text match become LineBreaks between the pieces. "a\n\nb"
                // splits into "a", "" and "b", which gives a, break, break, b; the empty piece
                // adds no Run.
                string[] lines = Unescape(m.Value).Split('\n');
                for (int i = 0; i < lines.Length; i++)
                {
                    if (i > 0)
                    {
                        paragraph.Inlines.Add(new LineBreak());
                    }
                    if (lines[i].Length == 0)
                    {
                        continue;
                    }
                    Run run = new Run(lines[i]);
                    if (bold)
                    {
                        run.FontWeight = FontWeights.Bold;
                    }
                    if (italic)
                    {
                        run.FontStyle = FontStyles.Italic;
                    }
                    if (underline)
                    {
                        run.TextDecorations = TextDecorations.Underline;
                    }
                    paragraph.Inlines.Add(run);
                }
            }
            return paragraph;
        }

        /// <summary>
        /// Only Paragraph blocks contribute, joined by one line feed: two paragraphs "a" and "b"
        /// give "a\nb". Any other input value yields an empty string.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            FlowDocument document = value as FlowDocument;
            if (document == null)
            {
                return string.Empty;
            }

            StringBuilder yml = new StringBuilder();
            foreach (Block block in document.Blocks)
            {
                Paragraph paragraph = block as Paragraph;
                if (paragraph == null)
                {
                    continue;
                }
                if (yml.Length > 0)
                {
                    yml.Append('\n');
                }
                AppendInlines(yml, paragraph.Inlines);
            }
            return yml.ToString();
        }

        /// <summary>
        /// Keeps only what the markup can carry: paragraphs of text, line breaks and bold, italic
        /// and underline. Other blocks become their text, other formatting is dropped.
        /// </summary>
        public static void FilterDocumentContent(FlowDocument document)
        {
            if (document == null)
            {
                return;
            }

            // All blocks are read into markup lines before any is replaced, because the Blocks
            // collection cannot be changed while foreach enumerates it.
            List<string> lines = new List<string>();
            foreach (Block block in document.Blocks)
            {
                StringBuilder line = new StringBuilder();
                if (block is Paragraph)
                {
                    AppendInlines(line, (block as Paragraph).Inlines);
                }
                else
                {
                    // A list, table or other non-paragraph block keeps only its plain text,
                    // escaped so that it parses back as text and not as tags.
                    line.Append(Escape(new TextRange(block.ContentStart, block.ContentEnd).Text));
                }
                lines.Add(line.ToString());
            }

            document.Blocks.Clear();
            foreach (string line in lines)
            {
                // Each line goes back through Convert. A line feed that came from a LineBreak
                // returns as a LineBreak inside the same paragraph, not as a new paragraph.
                document.Blocks.Add((Paragraph)new YmlToXamlConverter().Convert(line, typeof(Paragraph), null, CultureInfo.CurrentCulture));
            }
        }

        /// <summary>
        /// Spans are opened; each run carries the formatting it shows, inherited or its own.
        /// </summary>
        private static void AppendInlines(StringBuilder yml, InlineCollection inlines)
        {
            // Spans are recursed into rather than tagged, so a Span contributes only through its
            // leaves. FontWeight and FontStyle are read from each leaf, and underline comes from
            // IsUnderlined. Tags open in the order b, i, u and close in reverse, which keeps them
            // balanced.
            foreach (Inline inline in inlines)
            {
                if (inline is LineBreak)
                {
                    yml.Append('\n');
                    continue;
                }
                if (inline is Span)
                {
                    AppendInlines(yml, (inline as Span).Inlines);
                    continue;
                }

                // Leaves other than Run contribute the text of their content range. A leaf with no
                // text writes nothing, not even empty tags.
                string text = Escape(inline is Run ? (inline as Run).Text : new TextRange(inline.ContentStart, inline.ContentEnd).Text);
                if (text.Length == 0)
                {
                    continue;
                }
                // Bold (700) or any heavier weight counts as bold, so SemiBold (600) is written
                // plain and ExtraBold (800) as bold.
                bool bold = inline.FontWeight.ToOpenTypeWeight() >= FontWeights.Bold.ToOpenTypeWeight();
                bool italic = inline.FontStyle == FontStyles.Italic;
                bool underline = IsUnderlined(inline);
                yml.Append(bold ? "<b>" : "").Append(italic ? "<i>" : "").Append(underline ? "<u>" : "");
                yml.Append(text);
                yml.Append(underline ? "</u>" : "").Append(italic ? "</i>" : "").Append(bold ? "</b>" : "");
            }
        }

        /// <summary>
        /// Walks up from the inline through each enclosing Inline, so underline set on a Span
        /// reaches the runs inside it. Any non-empty decoration collection counts as underline, a
        /// strikethrough included.
        /// </summary>
        private static bool IsUnderlined(Inline inline)
        {
            for (Inline i = inline; i != null; i = i.Parent as Inline)
            {
                if (i.TextDecorations != null && i.TextDecorations.Count > 0)
                {
                    return true;
                }
            }
            return false;
        }

        private static string Escape(string text)
        {
            // The '&' is escaped first so that the entities added for '<' and '>' are not escaped
            // again. Carriage returns are dropped so that only line feeds separate lines.
            return text.Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;").Replace("\r", "");
        }

        private static string Unescape(string text)
        {
            // "&amp;" is replaced last, so "&amp;lt;" becomes the text "&lt;" and not "<".
            return text.Replace("&lt;", "<").Replace("&gt;", ">").Replace("&amp;", "&");
        }
    }
}
