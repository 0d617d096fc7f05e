/*
 * Builds a per-user summary report window: the user picks a date range, the window sends one
 * request, and the response fills six data grids. Those grids are then laid out into one shared
 * FlowDocument under a title and date header. The document is turned into an in-memory XPS package
 * for the preview viewer, and the same document is handed to the Excel export. The document, its
 * two table styles and the running column maximum live in fields and are reused by every query.
 * Each query clears the document first.
 */
using DRAROVEX.CustomControl;
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Xps;
using System.Windows.Xps.Packaging;
using System.Windows.Media;
using TradeClient.Controllers;
using TradeClient.DataCenter;
using TradeClient.Model;
using TradeClient.UserInterface.CustomViews;
using TradeClient.Utils;
using WPFSqliteDemo.PrintExport;
using TradeClient.Properties;
using System.IO.Packaging;

namespace TradeClient.UserInterface.SelectFunction
{
    /// <summary>
    /// UserChartSumWindow.xaml 的交互逻辑
    /// </summary>
    public partial class UserChartSumWindow : CBHeaderWindow
    {
        //FlowDocument
        private readonly FlowDocument m_doc;

        //节点样式
        private Style borderedTable = new Style();
        private Style borderedCell = new Style();

        /// <summary>
        /// Starts at 1 and is never reset, so it only grows: it holds the widest column count of
        /// any grid seen by any query since the window opened.
        /// </summary>
        private int MaxCollumCout = 1;

        private string TitleName = "用户报表汇总";

        public UserChartSumWindow()
        {
            InitializeComponent();

            m_doc = new FlowDocument();
            // The page is 950 wide and the padding takes 50 on each side, leaving 850. Two
            // 450-wide columns would need 900 plus a gap, so the text flows in a single column.
            m_doc.ColumnWidth = 450;
            m_doc.PageWidth = 950;
            m_doc.FontSize = 14;
            m_doc.FontFamily = new FontFamily("宋体");
            // Display mode snaps glyphs to pixels, so the text in the preview is sharper than with
            // the default Ideal mode.
            TextOptions.SetTextFormattingMode(m_doc, TextFormattingMode.Display);
            m_doc.PagePadding = new Thickness(50);

            //节点样式
            InitStyle();
        }
        /// <summary>
        /// Runs once, from the constructor. A second call would add the same resource keys again,
        /// and ResourceDictionary.Add throws on a duplicate key.
        /// </summary>
        private void InitStyle()
        {
            //带边框的表
            borderedTable.TargetType = typeof(Table);
            // The value must be a double, because CellSpacing is a double property; a boxed int
            // would fail when the style is applied. With zero spacing, neighbouring cells' 0.5
            // borders meet, giving one thin grid line.
            borderedTable.Setters.Add(new Setter() { Property = Table.CellSpacingProperty, Value = 0.0 });
            borderedTable.Setters.Add(new Setter() { Property = Block.BorderThicknessProperty, Value = new Thickness(1) });
            borderedTable.Setters.Add(new Setter() { Property = Block.BorderBrushProperty, Value = Brushes.Black });
            borderedTable.Setters.Add(new Setter() { Property = Block.MarginProperty, Value = new Thickness(0, 10, 0, 0) });


            //带边框的单元格
            borderedCell.TargetType = typeof(TableCell);
            borderedCell.Setters.Add(new Setter() { Property = Block.BorderThicknessProperty, Value = new Thickness(0.5) });
            borderedCell.Setters.Add(new Setter() { Property = Block.BorderBrushProperty, Value = Brushes.Black });
            borderedCell.Setters.Add(new Setter() { Property = Block.PaddingProperty, Value = new Thickness(3) });

            // The styles are registered under these keys and are also passed directly as objects
            // to the table builder in PrintPreviewDataGrid.
            m_doc.Resources.Add("BorderedTable", borderedTable);
            m_doc.Resources.Add("BorderedCell", borderedCell);
        }

        #region 窗体事件

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Both ends default to the previous day, so querying without editing the fields covers
            // exactly one day.
            StartDate.Text = DateTime.Now.AddDays(-1).ToString("yyyy-MM-dd");
            EndDate.Text = DateTime.Now.AddDays(-1).ToString("yyyy-MM-dd");
        }
        private void Query_Click(object sender, RoutedEventArgs e)
        {
            string beginTime = StartDate.Text.Trim();
            string endTime = EndDate.Text.Trim();
            // An empty or whitespace-only field stops the query before the busy indicator is
            // shown, so there is nothing to undo.
            if (string.IsNullOrEmpty(beginTime) || string.IsNullOrEmpty(endTime))
            {
                IPRApp.SharedInstance.ShowAlert("开始日期和截止日期不能为空");
                return;
            }
            // Compares the two strings rather than parsed dates. For two values both in yyyy-MM-dd
            // form, text order matches calendar order. Any other typed format is compared as plain
            // text.
            if (beginTime.CompareTo(endTime) > 0)
            {
                IPRApp.SharedInstance.ShowAlert("开始日期不能大于截止日期!");
                return;
            }
            IPRUtil.RequestWaitLoading(busyCtrl, "正在加载...");
            ChartCondition condition = new ChartCondition();
            condition.Deal_num = AppDataCenter.SharedInstance.TraderId;
            condition.BeginTime = beginTime;
            condition.EndTime = endTime;
            DBServiceControl dbServerControl = new DBServiceControl();
            //获取用户报表 回调处理
            dbServerControl.resultSelectUserChartSumHandler = (string jsonString) =>
            {
                //解析result
                try
                {
                    MyJsonData result = MyJsonMapper.ToObject(jsonString);
                    //资金账户报表
                    ChildDataGrid1.ItemsSource = IPRUtil.JsonToObject<List<OnlineBuyInitWare>>(result["TagMoneys"].ToJson(), new List<OnlineBuyInitWare>());

                    //申购明细表
                    ChildDataGrid2.ItemsSource = IPRUtil.JsonToObject<List<OnlineBuyInitWare>>(result["ShareWares"].ToJson(), new List<OnlineBuyInitWare>());
                    //申购配号表
                    ChildDataGrid3.ItemsSource = IPRUtil.JsonToObject<List<OnlineBuyInitWare>>(result["Phs"].ToJson(), new List<OnlineBuyInitWare>());
                    //中签结果表
                    ChildDataGrid4.ItemsSource = IPRUtil.JsonToObject<List<OnlineBuyInitWare>>(result["Bsums"].ToJson(), new List<OnlineBuyInitWare>());

                    //交易明细表
                    List<OnlineBuyInitWare> contacts = IPRUtil.JsonToObject<List<OnlineBuyInitWare>>(result["Contacts"].ToJson(), new List<OnlineBuyInitWare>());
                    // If contacts is null, no total row is added and grid 5 is bound to null.
                    if (contacts != null)  //统计  累加 没有key的为 null 
                    {
                        //临时对象
                        OnlineBuyInitWare dataAccountWare = new OnlineBuyInitWare();
                        // Marks the extra row as the totals row; it is appended last, after every
                        // real row.
                        dataAccountWare.isStatistic = true;
                        long Brokerage = 0;
                        uint ContNum = 0;
                        long DealMoney = 0;
                        foreach (var item in contacts)
                        {
                            // Example: contract counts 3 and 5 sum to 8.
                            ContNum = ContNum + item.M_nContNum;
                            // Each amount is shown with two decimals; it is scaled by 1000 as a
                            // decimal, exactly, so the totals add as integers.
                            Brokerage = Brokerage + (long)(decimal.Parse(item.M_nBrokerage) * 1000);
                            DealMoney = DealMoney + (long)(decimal.Parse(item.M_nDealMoney) * 1000);
                        }
                        dataAccountWare.M_nBrokerage = Brokerage.ToString();
                        dataAccountWare.M_nContNum = ContNum;
                        dataAccountWare.M_nDealMoney = DealMoney.ToString();
                        contacts.Add(dataAccountWare);
                    }
                    ChildDataGrid5.ItemsSource = contacts;

                    //持有汇总表
                    ChildDataGrid8.ItemsSource = IPRUtil.JsonToObject<List<OnlineBuyInitWare>>(result["Traderwares"].ToJson(), new List<OnlineBuyInitWare>());
                    //预览 所有表再一张图上 需转换为字典 
                    Dictionary<string, DataGrid> dataGridDic = new Dictionary<string, DataGrid>();
                    // The keys are section titles and the values are the grids passed to the
                    // document builder; Add throws if a title is repeated.
                    dataGridDic.Add("资金账户报表", ChildDataGrid1);
                    dataGridDic.Add("申购明细表", ChildDataGrid2);
                    dataGridDic.Add("申购配号表", ChildDataGrid3);
                    dataGridDic.Add("中签结果表", ChildDataGrid4);
                    dataGridDic.Add("交易明细表", ChildDataGrid5);
                    dataGridDic.Add("持有汇总表", ChildDataGrid8);
                    PrintPreviewDataGrid(dataGridDic, TitleName, beginTime, endTime);

                    // The busy indicator is cleared on both paths, success and catch, so a failed
                    // parse never leaves the window stuck on loading.
                    IPRUtil.HandlerResultWaitLoading(busyCtrl);
                }
                catch
                {
                    IPRUtil.HandlerResultWaitLoading(busyCtrl);
                    IPRApp.SharedInstance.ShowAlert("查询结果异常");
                }
            };
            // The condition travels under the "UserChart" key, and the command id selects the
            // user-report-summary call.
            Dictionary<String, Object> parameters = new Dictionary<string, object>();
            parameters.Add("UserChart", condition);
            dbServerControl.AllHttpRequest(parameters, (int)CTPCMD.CMD_SelectUserChartSum);
        }
        #endregion

        #region 预览
        //添加所有表 到document 
        public void PrintPreviewDataGrid(Dictionary<string, DataGrid> dataGridDic, string titleName, string beginTime, string endTime)
        {
            // Clearing first stops repeated queries from stacking their reports in the document.
            m_doc.Blocks.Clear();
            foreach (DataGrid item in dataGridDic.Values)
            {
                // Takes the maximum column count across all six grids. It is written to the Tag of
                // both header tables, and nothing in this file reads it.
                MaxCollumCout = Math.Max(MaxCollumCout, item.Columns.Count);
            }
            InitTitleAndTime(titleName, beginTime, endTime, MaxCollumCout);
            DataExportToFile.FlowDocumentShowMulDataGrid(m_doc, dataGridDic, borderedTable, borderedCell);
            //延时加载
            this.Dispatcher.BeginInvoke(new Action(LoadXps), System.Windows.Threading.DispatcherPriority.ApplicationIdle);
        }
        private void InitTitleAndTime(string titleName, string beginTime, string endTime, int maxColCount)
        {
            //副标题空一行
            Paragraph paragraph = new Paragraph(new Run(""));
            // The empty run makes a blank paragraph, which leaves one empty line above the title.
            m_doc.Blocks.Add(paragraph);
            //标题居中
            var myTitle = new Table
            {
                TextAlignment = TextAlignment.Center,
                FontSize = 22,
                FontWeight = System.Windows.FontWeights.Black,
                Margin = new Thickness(0d, 5d, 0d, 0d),
                Tag = maxColCount,
                Name = "HeaderTitle"
            };
            var myTitleTableGroup = new TableRowGroup();
            var titleRow = new TableRow();
            // The title is a one-cell table, so the centred alignment applies across the table's
            // width.
            var titleCell = new TableCell(new Paragraph(new Run(titleName)));
            titleRow.Cells.Add(titleCell);

            myTitleTableGroup.Rows.Add(titleRow);
            myTitle.RowGroups.Add(myTitleTableGroup);
            m_doc.Blocks.Add(myTitle);
            //左边 日期控件
            var myTableTitle = new Table
            {
                TextAlignment = TextAlignment.Left,
                FontSize = 16,
                FontWeight = System.Windows.FontWeights.Black,
                Margin = new Thickness(0d, 10d, 0d, 0d),
                Tag = maxColCount,
            };
            var myTableTitleGroup = new TableRowGroup();

            // The four column widths add up to 500, which fits within the 850 of usable page
            // width.
            TableColumn col1 = new TableColumn() { Width = new GridLength(100) };
            TableColumn col2 = new TableColumn() { Width = new GridLength(150) };
            TableColumn col3 = new TableColumn() { Width = new GridLength(100) };
            TableColumn col4 = new TableColumn() { Width = new GridLength(150) };

            myTableTitle.Columns.Add(col1);
            myTableTitle.Columns.Add(col2);
            myTableTitle.Columns.Add(col3);
            myTableTitle.Columns.Add(col4);

            var myTableTitleRow = new TableRow();
            var myTableTitleCell1 = new TableCell(new Paragraph(new Run("开始日期:")));
            var myTableTitleCell2 = new TableCell(new Paragraph(new Run(beginTime)));
            var myTableTitleCell3 = new TableCell(new Paragraph(new Run("截止日期:")));
            var myTableTitleCell4 = new TableCell(new Paragraph(new Run(endTime)));

            myTableTitleRow.Cells.Add(myTableTitleCell1);
            myTableTitleRow.Cells.Add(myTableTitleCell2);
            myTableTitleRow.Cells.Add(myTableTitleCell3);
            myTableTitleRow.Cells.Add(myTableTitleCell4);
            myTableTitleGroup.Rows.Add(myTableTitleRow);
            myTableTitle.RowGroups.Add(myTableTitleGroup);
            m_doc.Blocks.Add(myTableTitle);
        }
        //加载 XPS
        public void LoadXps()
        {
            //预览
            var package = Package.Open(new MemoryStream(), FileMode.Create, FileAccess.ReadWrite);
            var packUri = new Uri("pack://InMemoryDocument.xps");
            // AddPackage throws if the URI is already registered. Removing it first lets the same
            // fixed URI be reused on every query.
            PackageStore.RemovePackage(packUri);
            PackageStore.AddPackage(packUri, package);
            var xpsDocument = new System.Windows.Xps.Packaging.XpsDocument(package, CompressionOption.Fast, packUri.AbsoluteUri);
            var writer = XpsDocument.CreateXpsDocumentWriter(xpsDocument);
            // The document is paginated through the header-and-footer wrapper, with the
            // application name from resources.
            writer.Write(new PaginatorHeaderFooter(((IDocumentPaginatorSource)m_doc).DocumentPaginator, TradeClient.Properties.Resources.MyAppName));
            // The fixed document sequence is taken before the package is closed on the next line.
            docViewer.Document = xpsDocument.GetFixedDocumentSequence();
            xpsDocument.Close();
        }

        #endregion
        #region 导出到xls
        private void Export_Click(object sender, RoutedEventArgs e)
        {
            // Exports the document as the last query left it. Before any query, the document has
            // no blocks.
            WPFSqliteDemo.PrintExport.DataExportToFile.DataGridToExcel(m_doc, TitleName);
        }
        #endregion
    }
}
