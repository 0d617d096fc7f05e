/*
 * Turns WPF DataGrids into a printable FlowDocument, then exports that document either to an .xls
 * workbook through NPOI or to an XPS file. FlowDocumentShowMulDataGrid writes two tables for each
 * named grid: a one-cell title table whose Tag carries the grid's column count, then a bordered
 * table whose first row holds the column headers. DataGridToExcel reads those tables back. A
 * tagged one-cell row becomes a merged bold title row, the first row of any other table becomes a
 * grey header, and the remaining rows become plain data rows. Both file exporters first ask for a
 * target path through a save dialog and stop when none is chosen.
 */
using NPOI.HSSF.UserModel;
using NPOI.HSSF.Util;
using NPOI.POIFS.FileSystem;
using NPOI.SS.UserModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Text;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows;
using System.Windows.Threading;
using Microsoft.Win32;
using System.Windows.Xps.Packaging;
using System.Data;
using System.IO.Packaging;
using System.Windows.Xps.Serialization;
using System.Windows.Resources;
using NPOI.SS.Util;
using Table = System.Windows.Documents.Table;

namespace WPFSqliteDemo.PrintExport
{
    public class DataExportToFile
    {
        /// <summary>
        /// Returns the generated cell container at the given row and column, or null when the row
        /// cannot be produced. If the cell has no container yet, it scrolls the cell into view and
        /// asks the generator once more. That second lookup can still return null, which the caller
        /// turns into an empty cell.
        /// </summary>
        private static DataGridCell GetCell(DataGrid dataGrid, int rowIndex, int columnIndex)
        {
            DataGridRow row = GetRow(dataGrid, rowIndex);
            if (row != null)
            {
                DataGridCellsPresenter presenter = GetVisualChild<DataGridCellsPresenter>(row);
                DataGridCell cell = (DataGridCell)presenter.ItemContainerGenerator.ContainerFromIndex(columnIndex);
                if (cell == null)
                {
                    dataGrid.ScrollIntoView(row, dataGrid.Columns[columnIndex]);
                    cell = (DataGridCell)presenter.ItemContainerGenerator.ContainerFromIndex(columnIndex);
                }
                return cell;
            }
            return null;
        }
        /// <summary>
        /// Rows under UI virtualization have no container until they are displayed, so a miss
        /// scrolls the item into view and retries. As a side effect, this moves the grid's visible
        /// scroll position.
        /// </summary>
        private static DataGridRow GetRow(DataGrid dataGrid, int rowIndex)
        {
            DataGridRow row = (DataGridRow)dataGrid.ItemContainerGenerator.ContainerFromIndex(rowIndex);
            if (row == null)
            {
                // may be virtualized, bring into view and try again
                dataGrid.ScrollIntoView(dataGrid.Items[rowIndex]);
                // Forces layout to run at once so the container exists before the retry. Without
                // it, the second lookup would run before the row was generated.
                dataGrid.UpdateLayout();
                row = (DataGridRow)dataGrid.ItemContainerGenerator.ContainerFromIndex(rowIndex);
            }
            return row;
        }
        /// <summary>
        /// Depth-first search of the visual tree. Each child is tested, then its own subtree is
        /// searched before the next sibling, and the first match ends the search. Returns null when
        /// no descendant is of type T.
        /// </summary>
        private static T GetVisualChild<T>(Visual parent) where T : Visual
        {
            T child = default(T);
            int numVisuals = VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < numVisuals; i++)
            {
                Visual v = (Visual)VisualTreeHelper.GetChild(parent, i);
                child = v as T;
                if (child == null)
                {
                    child = GetVisualChild<T>(v);
                }
                if (child != null)
                {
                    break;
                }
            }
            return child;
        }

        /// <summary>
        /// Shows a Windows Forms save dialog and returns the chosen path, or an empty string when
        /// the user cancels or the dialog throws. The suggested name is fileName followed by a
        /// 14-digit local time stamp in yyyyMMddHHmmss form. A FILETYPE other than EXCEL, XPS or
        /// RTF leaves the filter empty.
        /// </summary>
        private static string GetFileUrl(string fileName, FILETYPE type)
        {
            string fileUrl="";
            try
            {
                System.Windows.Forms.SaveFileDialog saveDialog = new System.Windows.Forms.SaveFileDialog();
                string filter = "";
                switch (type)
                {
                    case FILETYPE.EXCEL:
                        filter = "EXCEL文件|*.xls";
                        break;
                    case FILETYPE.XPS:
                        filter = "XPS文件|*.xps";
                        break;
                    case FILETYPE.RTF:
                        filter = "RTF文件|*.rtf";
                        break;
                }
                saveDialog.Filter = filter;
                saveDialog.FilterIndex = 1;
                saveDialog.RestoreDirectory = true;
                saveDialog.FileName = fileName + DateTime.Now.ToString("yyyyMMddHHmmss");
                if (saveDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    fileUrl = saveDialog.FileName;
                }
            }
            catch
            {
                MessageBox.Show("导出失败，请重新导出!");
                return "";
            }
            return fileUrl;
        }

        /// <summary>
        /// 在流文档中显示数据
        /// </summary>
        public static void FlowDocumentShowMulDataGrid(FlowDocument flowDoc, Dictionary<string, DataGrid> dataGridDic, Style borderedTable, Style borderedCell)
        {
            // Each entry adds two blocks to the document, a title table and then a data table, in
            // the dictionary's enumeration order. The entry's key becomes the title text.
            foreach (KeyValuePair<string, DataGrid> item in dataGridDic)
            {
                DataGrid dataGrid = item.Value;
                // Tag records the grid's column count, which DataGridToExcel parses to span the
                // title across that many columns. Name is left unset, so the exported title is
                // left-aligned.
                Table tablepages = new Table() { TextAlignment = TextAlignment.Left, FontSize = 20, FontWeight = FontWeights.Black, Margin = new Thickness(10, 5, 0, 0), Tag = dataGrid.Columns.Count };
                TableRowGroup rowTitle = new TableRowGroup();
                TableRow trTitle = new TableRow();
                TableCell cellTitle = new TableCell(new Paragraph(new Run(item.Key)));
                trTitle.Cells.Add(cellTitle);
                rowTitle.Rows.Add(trTitle);
                tablepages.RowGroups.Add(rowTitle);
                flowDoc.Blocks.Add(tablepages);

                Table table = new Table() { Style = borderedTable };
                TableRowGroup rowGroup = new TableRowGroup() { Name = "tableRowGroup" };
                TableRow headerRow = new TableRow() { FontWeight = FontWeights.Bold, Background = Brushes.LightGray };
                foreach (DataGridColumn dataGridColumn in dataGrid.Columns)
                {
                    // Each column must be a DataGridTextColumn; any other column type throws
                    // InvalidCastException at this cast.
                    TableCell cell = new TableCell(new Paragraph(new Run(((DataGridTextColumn)dataGridColumn).Header.ToString()))) { Style = borderedCell };
                    headerRow.Cells.Add(cell);
                }
                rowGroup.Rows.Add(headerRow);

                // Values come from the generated cell containers, not from the bound data, so
                // reading a row may scroll it into view. A cell whose content is not a TextBlock,
                // or that never gets a container, is written as empty text, so every row keeps the
                // full column count.
                for (int i = 0; i < dataGrid.Items.Count; i++)
                {
                    TableRow dataRow = new TableRow();
                    for (int j = 0; j < dataGrid.Columns.Count; j++)
                    {
                        DataGridCell dgCell = GetCell(dataGrid, i, j);
                        if (dgCell != null)
                        {
                            TextBlock content = dgCell.Content as TextBlock;
                            TableCell cell = new TableCell(new Paragraph(new Run(content == null ? "" : content.Text))) { Style = borderedCell };
                            dataRow.Cells.Add(cell);
                        }
                        else
                        {
                            TableCell cell = new TableCell(new Paragraph(new Run(""))) { Style = borderedCell };
                            dataRow.Cells.Add(cell);
                        }
                    }
                    rowGroup.Rows.Add(dataRow);
                }

                table.RowGroups.Add(rowGroup);
                flowDoc.Blocks.Add(table);
            }
        }

        /// <summary>
        /// 转换为excel
        /// </summary>
        public static void DataGridToExcel(FlowDocument dtSource, string strFileName)
        {
            // An empty path means the dialog was cancelled or failed, so nothing is written and no
            // message is shown.
            string fileUrl=GetFileUrl(strFileName, FILETYPE.EXCEL);
            if (string.IsNullOrEmpty(fileUrl))
            {
                return;
            }

            // Builds the whole workbook in memory first, then copies its bytes into the file;
            // FileMode.Create truncates any existing file at that path.
            using (MemoryStream ms = DataGridToExcel(dtSource))
            {
                using (FileStream fs = new FileStream(fileUrl, FileMode.Create, FileAccess.Write))
                {
                    byte[] data = ms.ToArray();
                    fs.Write(data, 0, data.Length);
                    fs.Flush();
                }
            }

            MessageBox.Show("导出成功");
        }

        /// <summary>
        /// 将FlowDocument的数据转换为EXCEL列表格式
        /// </summary>
        public static MemoryStream DataGridToExcel(FlowDocument flowDoc)
        {
            HSSFWorkbook workbook = new HSSFWorkbook();
            HSSFSheet sheet = (HSSFSheet)workbook.CreateSheet();
            int sheetRowCount = 0;// sheet表数据的行数
            foreach (Block block in flowDoc.Blocks)
            {
                if (block is Table)
                {

                    Table flowTable = block as Table;
                    int colSpan = 0;//需要合并的列数
                    bool titleAlign = false; //标题对齐方式,true居中,false左对齐

                    // A Tag that parses as an int marks a title table, whose single cell is merged
                    // across that many columns. A non-numeric Tag falls back to 0, which means no
                    // merge. A non-empty Name centres the title; otherwise it is left-aligned.
                    if (flowTable.Tag != null)
                    {
                        try
                        {
                            colSpan = int.Parse(flowTable.Tag.ToString());
                            titleAlign = !string.IsNullOrEmpty(flowTable.Name);
                        }
                        catch
                        {
                            colSpan = 0;
                        }
                    }

                    // Only the first row group of each table is read.
                    TableRowGroup flowGroup = flowTable.RowGroups[0];

                    ///计算该表格的列宽
                    int[] cellMaxLenth = new int[flowGroup.Rows[0].Cells.Count];
                    // Width pass. For each column it keeps the longest text across all rows,
                    // header included, measured in GBK bytes, where a Chinese character counts 2
                    // and an ASCII character counts 1; "价格" gives 4. The array is sized by the
                    // first row's cell count, so no later row may have more cells than the first.
                    for (int tableRowIndex = 0; tableRowIndex < flowGroup.Rows.Count; tableRowIndex++)
                    {
                        TableRow row = flowGroup.Rows[tableRowIndex];
                        for (int i = 0; i < row.Cells.Count; i++)
                        {
                            string titleStr = ((row.Cells[i].Blocks.FirstBlock as Paragraph).Inlines.FirstInline as Run).Text;
                            int len = Encoding.GetEncoding(936).GetBytes(titleStr).Length;//按GBK编码的字节数计算显示宽度
                            if (len > cellMaxLenth[i])
                            {
                                cellMaxLenth[i] = len;
                            }
                        }
                    }

                    //首次导出列名title是否生成一次
                    int firstOutTitleTime = 0;
                    // Each row takes one of three branches: merged title, header (the first row of
                    // each table), or data.
                    foreach (TableRow tRow in flowGroup.Rows)
                    {
                        // Incremented before use, so the first row written goes to index 1 and row
                        // 0 stays empty. The counter carries over between tables, so they stack
                        // down the same sheet.
                        sheetRowCount++;
                        //当为合并行且只有一列时
                        if (tRow.Cells.Count == 1 && colSpan > 0 && sheetRowCount <= 65535)
                        {
                            // The title branch also requires the index to be within the .xls limit
                            // of 65536 rows (0 to 65535). For a Tag of 5, the merge covers columns
                            // 0 to 4 of the current row.
                            sheet.AddMergedRegion(new CellRangeAddress(sheetRowCount, sheetRowCount, 0, colSpan - 1));
                            TableCell tableCell = tRow.Cells.ElementAt(0);
                            HSSFCellStyle headStyle = (HSSFCellStyle)workbook.CreateCellStyle();
                            HSSFFont font = (HSSFFont)workbook.CreateFont();
                            font.FontHeightInPoints = 15;
                            font.Boldweight = 700;
                            headStyle.SetFont(font);
                            if (titleAlign)
                            {
                                headStyle.Alignment = NPOI.SS.UserModel.HorizontalAlignment.Center;
                            }
                            else
                            {
                                headStyle.Alignment = NPOI.SS.UserModel.HorizontalAlignment.Left;
                            }
                            headStyle.VerticalAlignment = NPOI.SS.UserModel.VerticalAlignment.Center;
                            HSSFRow rowHead = (HSSFRow)sheet.CreateRow(sheetRowCount);
                            // Row heights are in twips, or 1/20 of a point: 800 here is 40 pt, the
                            // header's 500 is 25 pt, and the data rows' 400 is 20 pt.
                            rowHead.Height = 800;
                            string headTitle = ((tableCell.Blocks.FirstBlock as Paragraph).Inlines.FirstInline as Run).Text;
                            rowHead.CreateCell(0).SetCellValue(headTitle);
                            rowHead.GetCell(0).CellStyle = headStyle;
                            // Leaves the row loop once the title is written, so any further rows
                            // in a titled table are not exported.
                            break;
                        }
                        else if (firstOutTitleTime == 0 || sheetRowCount > 65535)
                        {
                            //超过65535行时,sheet表数据已经达到最大值了. 必须新起一个sheet
                            if (sheetRowCount > 65535)
                            {
                                // Once the index passes 65535, a new sheet is created and writing
                                // resumes at index 1 of that sheet.
                                sheet = (HSSFSheet)workbook.CreateSheet();
                                sheetRowCount = 1;//从第2行开始
                            }

                            //创建title表头列
                            HSSFRow rowTitle = (HSSFRow)sheet.CreateRow(sheetRowCount);
                            rowTitle.Height = 500;

                            //表头中每个cell的样式
                            HSSFCellStyle cellTitleStyle = (HSSFCellStyle)workbook.CreateCellStyle();
                            HSSFFont dataFont = (HSSFFont)workbook.CreateFont();
                            dataFont.FontHeightInPoints = 10;
                            dataFont.Boldweight = 700;
                            dataFont.Color = HSSFColor.Red.Index;
                            cellTitleStyle.SetFont(dataFont);

                            cellTitleStyle.Alignment = NPOI.SS.UserModel.HorizontalAlignment.Center;
                            cellTitleStyle.VerticalAlignment = NPOI.SS.UserModel.VerticalAlignment.Center;
                            cellTitleStyle.FillPattern = NPOI.SS.UserModel.FillPattern.SolidForeground;
                            // 设置单元格的背景颜色为浅灰色
                            cellTitleStyle.FillForegroundColor = cellTitleStyle.FillBackgroundColor = HSSFColor.Grey25Percent.Index;

                            for (int i = 0; i < tRow.Cells.Count; i++)
                            {
                                string titleStr = ((tRow.Cells[i].Blocks.FirstBlock as Paragraph).Inlines.FirstInline as Run).Text;
                                rowTitle.CreateCell(i).SetCellValue(titleStr);
                                rowTitle.GetCell(i).CellStyle = cellTitleStyle;

                                //设置column的宽
                                int width = (int)Math.Max((cellMaxLenth[i] + 1) * 256, sheet.GetColumnWidth(i));
                                // Column width is in 1/256 of a character, so a longest text of 4
                                // bytes gives (4+1)*256 = 1280. Math.Max keeps any wider setting
                                // left on the same column by an earlier table.
                                sheet.SetColumnWidth(i, width);
                            }
                            firstOutTitleTime = 1;//重置为1,下载中页不会生成重复的title表头列
                        }
                        else
                        {
                            HSSFRow rowData = (HSSFRow)sheet.CreateRow(sheetRowCount);
                            rowData.Height = 400;
                            for (int i = 0; i < tRow.Cells.Count; i++)
                            {
                                // Each cell is read as the first Run of its first Paragraph, which
                                // is the shape FlowDocumentShowMulDataGrid builds. A cell shaped
                                // differently makes an "as" cast yield null, and the following
                                // member access throws.
                                string cellStr = ((tRow.Cells[i].Blocks.FirstBlock as Paragraph).Inlines.FirstInline as Run).Text;
                                rowData.CreateCell(i).SetCellValue(cellStr);
                            }
                        }
                    }
                }
            }

            using (MemoryStream ms = new MemoryStream())
            {
                workbook.Write(ms);
                ms.Flush();
                // Rewinds the stream so a reader starts from the first byte of the workbook.
                ms.Position = 0;
                return ms;
            }
        }

        /// <summary>
        /// 将FlowDocument的数据转换为XPS文件
        /// </summary>
        public static void FlowDocumentToXPS(FlowDocument flowDoc, string sysname, string filename)
        {
            // An empty path or a null document ends the call without writing anything.
            string fileUrl=GetFileUrl(filename, FILETYPE.XPS);
            if (string.IsNullOrEmpty(fileUrl))
                return;

            if (flowDoc == null)
                return;
            // Opens a package at the chosen path with ".xps" appended, creating the file or
            // replacing an existing one.
            using (Package package = System.IO.Packaging.Package.Open(fileUrl + ".xps", FileMode.Create))
            {
                using (XpsDocument doc = new XpsDocument(package, CompressionOption.Maximum))
                {
                    XpsSerializationManager xpsWriter = new XpsSerializationManager(new XpsPackagingPolicy(doc), false);
                    // Wraps the document's paginator so each saved page gets the sysname header
                    // and a page-number footer; SaveAsXaml pulls the pages through this wrapper.
                    PaginatorHeaderFooter headerFooter = new PaginatorHeaderFooter(((IDocumentPaginatorSource)flowDoc).DocumentPaginator, sysname);
                    xpsWriter.SaveAsXaml(headerFooter);
                    MessageBox.Show("导出XPS成功");
                }
            }
        }
    }
}
