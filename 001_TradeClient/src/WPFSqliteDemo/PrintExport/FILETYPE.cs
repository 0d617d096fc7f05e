using System.Data.OleDb;
using System.Windows.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using NPOI.HSSF.Util;
using NPOI.HPSF;
using NPOI.POIFS.FileSystem;
using NPOI.SS.Util;

namespace WPFSqliteDemo.PrintExport
{
    /// <summary>
    /// 导出类型
    /// </summary>
    public enum FILETYPE { EXCEL, XPS, RTF };
}
