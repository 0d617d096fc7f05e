/*
 * A modal dialog that lists the drawings and technical indicators on the shared K-line control,
 * one check box per type labelled with a count. After the user presses OK, it removes every item
 * of each checked type and redraws the chart. ShowWinDialog must be used instead of a bare
 * ShowDialog, because it builds the check boxes from
 * AppDataCenter.SharedInstance.KLineCtrl.kLineView. ConfigVisual later reads those same two
 * check-box lists and the same view to decide what to delete.
 */
using System.Collections.Generic;
using System.Windows.Controls;
using BellaTix.Constant;
using TradeClient.DataCenter;
using System.Windows;
using BellaTix;
using System.Windows.Input;
using String = System.String;

namespace TradeClient.UserInterface.CustomViews
{
    /// <summary>
    /// DeleteSketchWindow.xaml 的交互逻辑
    /// </summary>
    public partial class DeleteSketchWindow : CBHeaderWindow
    {
        public DeleteSketchWindow()
        {
            InitializeComponent();

        }

        public class CCheckBox : CheckBox
        {
            public string name { get; set; }
            public int count { get; set; }

        }
        /// <summary>
        /// One check box per drawing type or per indicator type. Only the type field matching its
        /// list is meaningful. count accumulates one per matching record, and name holds the label
        /// text.
        /// </summary>
        public class KLineCheckBox : CheckBox
        {
            public INBKLineConstant.DrawLineType sketchtype { get; set; }
            public INBKLineConstant.TechType techtype { get; set; }
            public string name { get; set; }
            public int count { get; set; }

        }

        List<CCheckBox> SketchChecks = new List<CCheckBox>();

        /// <summary>
        /// Each list holds at most one box per type, because the GetCheckBoxWithType overloads add
        /// a box only when none of that type exists yet.
        /// </summary>
        List<KLineCheckBox> KlineSketchChecks = new List<KLineCheckBox>();
        List<KLineCheckBox> KlineTechChecks = new List<KLineCheckBox>();

        /// <summary>
        /// Find-or-create for drawings. For example, three trend-line records all receive the same
        /// box, which ends with count 3.
        /// </summary>
        KLineCheckBox GetCheckBoxWithType(INBKLineConstant.DrawLineType type)
        {
            foreach (KLineCheckBox box in KlineSketchChecks)
            {
                if (box.sketchtype == type)
                    return box;
            }
            KLineCheckBox ck = new KLineCheckBox();
            ck.sketchtype = type;
            ck.FocusVisualStyle = null;
            KlineSketchChecks.Add(ck);
            return ck;
        }

        /// <summary>
        /// The same find-or-create lookup for indicators, keyed on techtype in the separate
        /// indicator list.
        /// </summary>
        KLineCheckBox GetCheckBoxWithType(INBKLineConstant.TechType type)
        {
            foreach (KLineCheckBox box in KlineTechChecks)
            {
                if (box.techtype == type)
                    return box;
            }
            KLineCheckBox ck = new KLineCheckBox();
            ck.techtype = type;
            ck.FocusVisualStyle = null;
            KlineTechChecks.Add(ck);
            return ck;
        }

        public void ShowWinDialog()
        {
            // Without the K-line control, the method logs and returns, and the dialog is never
            // shown.
            if (AppDataCenter.SharedInstance.KLineCtrl == null)
            {
                Utils.CCLog.Info("K线控件还没有正常初始化");
                return;
            }
            List<INBKLineConstant.UserDrawRecord> drawrecords = AppDataCenter.SharedInstance.KLineCtrl.kLineView.DrawingsRecordList;
            // The first pass only counts and names. Labels are written in a second loop after
            // every record has been counted.
            if (drawrecords.Count > 0)
            {
                foreach (var record in drawrecords)
                {
                    var cbox = this.GetCheckBoxWithType(record.type);
                    // name is reassigned on every record, but a given type always maps to the same
                    // text, so only the count changes across repeats.
                    cbox.count++;
                    switch (record.type)
                    {
                        case INBKLineConstant.DrawLineType.TrendLine:
                            cbox.name = "趋势线";
                            break;
                        case INBKLineConstant.DrawLineType.HorizontalLine:
                            cbox.name = "横线";
                            break;
                        case INBKLineConstant.DrawLineType.VerticalLine:
                            cbox.name = "纵线";
                            break;
                        case INBKLineConstant.DrawLineType.ParallelLine:
                            cbox.name = "通道线";
                            break;
                        case INBKLineConstant.DrawLineType.GoldenRationLine:
                            cbox.name = "黄金分割线";
                            break;
                        case INBKLineConstant.DrawLineType.Signet:
                            cbox.name = "标签";
                            break;
                        case INBKLineConstant.DrawLineType.Fibonacci:
                            cbox.name = "斐波那契线";
                            break;
                        case INBKLineConstant.DrawLineType.Analyze_Area:
                            cbox.name = "分析区域";
                            break;
                        default:
                            cbox.name = "其他";
                            break;
                    }

                }
                // Builds each label as "name (count)个". For example, two horizontal lines give "横线
                // (2)个". Every box starts unchecked.
                foreach (var box in this.KlineSketchChecks)
                {
                    box.Content = String.Format("{0} ({1})个", box.name, box.count);
                    box.IsChecked = false;
                    this.RefGrid.Children.Add(box);
                }
            }
            else
            {
                // With no drawings, a "无" label takes the place of the check boxes.
                Label lb = new Label() { Content = "无" };
                this.RefGrid.Children.Add(lb);

            }

            var techRecords = AppDataCenter.SharedInstance.KLineCtrl.kLineView.TechRecordList;
            if (techRecords.Count > 0)
            {
                foreach (var record in techRecords)
                {
                    // Unlike the drawing section, indicator labels are rewritten on each record,
                    // so the last write carries the final count.
                    var cbox = this.GetCheckBoxWithType(record.Type);
                    cbox.count++;

                    switch (record.Type)
                    {
                        case INBKLineConstant.TechType.KDJTech:
                            cbox.name = "KDJ指标";
                            break;
                        case INBKLineConstant.TechType.RSITech:
                            cbox.name = "RSI指标";
                            break;
                        case INBKLineConstant.TechType.MACDTech:
                            cbox.name = "MACD指标";
                            break;
                        case INBKLineConstant.TechType.VolumeTech:
                            cbox.name = "成交量";
                            break;
                        case INBKLineConstant.TechType.BOLLTech:
                            cbox.name = "BOLL指标";
                            break;
                        case INBKLineConstant.TechType.WRTech:
                            cbox.name = "WR指标";
                            break;
                        case INBKLineConstant.TechType.PSYTech:
                            cbox.name = "PSY指标";
                            break;
                        case INBKLineConstant.TechType.BIASTech:
                            cbox.name = "BIAS指标";
                            break;
                        case INBKLineConstant.TechType.BRARTech:
                            cbox.name = "BRAR指标";
                            break;
                        case INBKLineConstant.TechType.CCITech:
                            cbox.name = "CCI指标";
                            break;
                        case INBKLineConstant.TechType.DMITech:
                            cbox.name = "DMI指标";
                            break;
                        case INBKLineConstant.TechType.CRTech:
                            cbox.name = "CR指标";
                            break;
                        case INBKLineConstant.TechType.DMATech:
                            cbox.name = "DMA指标";
                            break;
                        case INBKLineConstant.TechType.TRIXCTech:
                            cbox.name = "TRIX指标";
                            break;
                        default:
                            cbox.name = "其他指标";
                            break;
                    }
                    cbox.Content = String.Format("{0} ({1})个", cbox.name, cbox.count);
                    cbox.IsChecked = false;

                    // A repeated indicator type returns a box that is already in NormGrid.
                    // Checking Parent adds each box to the grid only once.
                    if (null == cbox.Parent)
                    {
                        this.NormGrid.Children.Add(cbox);
                    }
                }
            }
            else
            {
                Label lb = new Label() { Content = "无" };
                this.NormGrid.Children.Add(lb);

            }


            // Blocks until the window closes. The OK handler applies deletions before that point.
            this.ShowDialog();
        }


        /// <summary>
        /// Applies the user's choices to the shared K-line view. It is called only from the OK
        /// handler, after ShowWinDialog has already validated KLineCtrl.
        /// </summary>
        void ConfigVisual()
        {
            var ctrl = AppDataCenter.SharedInstance.KLineCtrl.kLineView;
            foreach (var cbox in this.KlineTechChecks)
            {
                if (cbox.IsChecked == true)
                {
                    // Scans the indicator records and calls DelateTechGrid with the type for each
                    // record whose type matches the checked box.
                    for (int i = 0; i < ctrl.TechRecordList.Count; i++)
                    {
                        var item = ctrl.TechRecordList[i];
                        if (cbox.techtype == item.Type)
                        {
                            ctrl.DelateTechGrid(item.Type);
                        }
                    }
                }
            }

            foreach (var cbox in this.KlineSketchChecks)
            {
                if (cbox.IsChecked == true)
                {
                    // Removing items while indexing forward skips the element that slides into the
                    // removed slot. For that reason the scan is repeated count times. For example,
                    // trend lines at indexes 0 and 1: the first pass removes index 0, the second
                    // line shifts to 0 while i moves to 1 and skips it, and the second pass
                    // removes it.
                    int recordCount = cbox.count;
                    for (int k = 0; k < recordCount; k++)
                    {
                        for (int i = 0; i < ctrl.DrawingsRecordList.Count; i++)
                        {
                            var item = ctrl.DrawingsRecordList[i];
                            if (cbox.sketchtype == item.type)
                            {
                                ctrl.DrawingsRecordList.Remove(item);
                            }

                        }
                    }
                }
            }
            // Redraws once after all removals, so the chart reflects every deletion together.
            ctrl.Draw();


        }

        /// <summary>
        /// Closes without calling ConfigVisual, so nothing is deleted.
        /// </summary>
        private void Button_Close_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Starts a window drag only when the event's sender is the window itself.
            if (sender == this)
            {
                DragMove();
            }
        }

        private void Button_OK_Click(object sender, RoutedEventArgs e)
        {
            // Deletions must run before Close, while the check-box states are still being read.
            this.ConfigVisual();
            this.Close();
        }

        private void Button_Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
