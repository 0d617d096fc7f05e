/*
 * Wraps another DocumentPaginator and decorates each page it returns. The wrapped page is shrunk
 * slightly in height, a title line with a rule is drawn at the top of the content box, and a page
 * number is drawn near its bottom. Page count, page size and source pass straight through to the
 * wrapped paginator, and setting PageSize resizes the wrapped one.
 */
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows;

namespace WPFSqliteDemo.PrintExport
{
    public class PaginatorHeaderFooter : DocumentPaginator
    {
        private readonly DocumentPaginator m_paginator;
        private string systemName = "";

        public PaginatorHeaderFooter(DocumentPaginator paginator, string systemName)
        {
            m_paginator = paginator;
            this.systemName = systemName;
        }

        public override DocumentPage GetPage(int pageNumber)
        {
            var page = m_paginator.GetPage(pageNumber);

            ContainerVisual newPage = new ContainerVisual();
            DrawingVisual title = new DrawingVisual();
            using (DrawingContext ctx = title.RenderOpen())
            {
                FormattedText text = new FormattedText(systemName, System.Globalization.CultureInfo.CurrentCulture, FlowDirection.LeftToRight, new Typeface("Courier New"), 14, Brushes.Black);
                ctx.DrawText(text, new Point(page.ContentBox.Left, page.ContentBox.Top));
                // The rule is drawn 18 units below the top of the content box, just beneath the
                // size-14 title text.
                ctx.DrawLine(new Pen(Brushes.Black, 1), new Point(page.ContentBox.Left, page.ContentBox.Top + 18),
                        new Point(page.ContentBox.Right, page.ContentBox.Top + 18));
            }

            DrawingVisual footer = new DrawingVisual();
            using (DrawingContext ctx = footer.RenderOpen())
            {
                // pageNumber is zero-based, so the first page shows 第1页.
                FormattedText text = new FormattedText("第" + (pageNumber + 1) + "页", System.Globalization.CultureInfo.CurrentCulture, FlowDirection.RightToLeft, new Typeface("Courier New"), 14, Brushes.Black);
                ctx.DrawText(text, new Point(page.Size.Width / 2, page.ContentBox.Bottom - 5));
            }

            ContainerVisual child = new ContainerVisual();
            child.Children.Add(page.Visual);
            // Scales the page to 95% of its height and shifts it down by 2.5% of the content
            // height, which frees bands for the title and footer. With a content height of 1000,
            // y' = 0.95y + 25, so y=0 moves to 25 and y=1000 to 975.
            child.Transform = new MatrixTransform(1, 0, 0, 0.95, 0, 0.025 * page.ContentBox.Height);

            newPage.Children.Add(child);
            newPage.Children.Add(title);
            newPage.Children.Add(footer);
            return new DocumentPage(newPage, page.Size, page.BleedBox, page.ContentBox);
        }

        public override bool IsPageCountValid
        {
            get { return m_paginator.IsPageCountValid; }
        }

        public override int PageCount
        {
            get { return m_paginator.PageCount; }
        }

        public override Size PageSize
        {
            get { return m_paginator.PageSize; }
            set { m_paginator.PageSize = value; }
        }

        public override IDocumentPaginatorSource Source
        {
            get { return m_paginator.Source; }
        }
    }
}
