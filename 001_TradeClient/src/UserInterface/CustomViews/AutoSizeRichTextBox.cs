/*
 * Resizes a RichTextBox to fit its content, kept within its MinWidth/MaxWidth and
 * MinHeight/MaxHeight. The size is recomputed when the control loads and after every text change.
 * Width comes from measuring a FormattedText that copies the document's text and per-run fonts.
 * Height comes from the screen positions of the document's first and last character.
 * GetRunsAndParagraphs supplies one element sequence that both GetText and GetFormattedText walk,
 * so their character offsets match.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Media;
using System.Windows.Documents;

namespace TradeClient.UserInterface.CustomViews
{
    class AutoSizeRichTextBox : RichTextBox
    {
        public AutoSizeRichTextBox()
        {            
            // Running on Loaded sizes the box for content that was already there before any text
            // change fires.
            this.Loaded += (sender, args) => { AdjustSizeByConent(); };
        }

        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            base.OnTextChanged(e);
            // The base handler runs first, so TextChanged subscribers see the event before the
            // size changes.
            AdjustSizeByConent();
        }

        public void AdjustSizeByConent()
        {           
            
            FormattedText formattedText = GetFormattedText(this.Document);          
            int padding = 20;
            // Width is the measured text width plus 20 of padding, clamped to the limits; e.g.
            // MinWidth 100, MaxWidth 400 and text 150 wide give 170.
            this.Width = Math.Min(this.MaxWidth, Math.Max(this.MinWidth, formattedText.WidthIncludingTrailingWhitespace + padding));           
            Rect startRect = this.Document.ContentStart.GetCharacterRect(LogicalDirection.Forward);
            Rect endRect = this.Document.ContentEnd.GetCharacterRect(LogicalDirection.Forward);
            // The height spans from the top of the first character's rectangle to the bottom of
            // the rectangle at the document end.
            double contentHeight = endRect.Bottom - startRect.Top;
            double emptyH = endRect.Height / 2;
            // Half the end rectangle's height is added as slack before clamping; e.g. start top 0,
            // end bottom 60 and end height 20 give 70.
            this.Height = Math.Min(this.MaxHeight, Math.Max(this.MinHeight, contentHeight + emptyH));
        }

        static private FormattedText GetFormattedText(FlowDocument doc)
        {
            var formattedText = new FormattedText(
                GetText(doc),
                System.Globalization.CultureInfo.CurrentCulture,
                doc.FlowDirection,
                new Typeface(doc.FontFamily, doc.FontStyle, doc.FontWeight, doc.FontStretch),
                doc.FontSize,
                doc.Foreground);

            // Offsets into the FormattedText string must advance exactly as GetText builds it, or
            // formatting lands on the wrong characters.
            int position = 0;
            foreach (var text in GetRunsAndParagraphs(doc))
            {
                var run = text as Run;
                if (run != null)
                {
                    var length = run.Text.Length;
                    // Each run's font, size, stretch, style, weight, brush and decorations cover
                    // only that run's character range.
                    formattedText.SetFontFamily(run.FontFamily, position, length);
                    formattedText.SetFontSize(run.FontSize, position, length);
                    formattedText.SetFontStretch(run.FontStretch, position, length);
                    formattedText.SetFontStyle(run.FontStyle, position, length);
                    formattedText.SetFontWeight(run.FontWeight, position, length);
                    formattedText.SetForegroundBrush(run.Foreground, position, length);
                    formattedText.SetTextDecorations(run.TextDecorations, position, length);
                    position += length;
                }
                else
                {
                    // Paragraph and LineBreak ends stand for one newline in the text, so the
                    // offset moves by the newline's length; e.g. runs "ab" and "cde" in one
                    // paragraph give "abcde" plus a newline, with the runs at 0 and 2.
                    position += Environment.NewLine.Length;
                }
            }

            return formattedText;
        }

        static private IEnumerable<TextElement> GetRunsAndParagraphs(FlowDocument doc)
        {
            // Walks every context position from start to end, stopping past ContentEnd or when no
            // next position exists.
            for (var position = doc.ContentStart; position != null && position.CompareTo(doc.ContentEnd) <= 0; position = position.GetNextContextPosition(LogicalDirection.Forward))
            {
                // Elements are yielded at their closing tag, so a run comes before the paragraph
                // that holds it; other element types such as spans are skipped, but their inner
                // runs still appear.
                if (position.GetPointerContext(LogicalDirection.Forward) == TextPointerContext.ElementEnd)
                {
                    var run = position.Parent as Run;
                    if (run != null)
                        yield return run;
                    else
                    {
                        var paragraph = position.Parent as Paragraph;
                        if (paragraph != null)
                            yield return paragraph;
                        else
                        {
                            var lineBreak = position.Parent as LineBreak;
                            if (lineBreak != null)
                                yield return lineBreak;
                        }
                    }
                }
            }
        }

        static private string GetText(FlowDocument doc)
        {
            var builder = new StringBuilder();
            foreach (var text in GetRunsAndParagraphs(doc))
            {
                var run = text as Run;
                // Each non-run element adds a newline, matching the offset step in
                // GetFormattedText.
                builder.Append(run == null ? Environment.NewLine : run.Text);
            }

            return builder.ToString();
        }
    }
}
