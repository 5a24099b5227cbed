/*
 * Business helpers behind the sorting form. Warehouse, size, customer, right and option lookups
 * each read a whole table through Generic.GetTableData on every call and filter it in memory. Size
 * columns are named S1 to Sn, where n comes from the MaxSizeCount option, and IsSizeColumn gates
 * both column setup and cancel painting. Cancel painting keeps per-view settings in a weak table
 * so that one handler per GridView always reads the latest ones. The condition helpers flatten a
 * DataSet into one string table and rebuild it, language texts load lazily from an embedded
 * resource, and the goods picture window is one shared form.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid;
using Torvoza.Common;
using Torvoza.Core;
using Torvoza.Fgs.Agent;

namespace Torvoza.Eip
{
    /// <summary>
    /// 信用信息插件接口
    /// </summary>
    public interface ICredit
    {
        /// <summary>
        /// 取渠道信用信息（ItemName/ItemValue 行）
        /// </summary>
        DataSet GetCreditInformation(string customerID);
    }

    /// <summary>
    /// 业务通用方法
    /// </summary>
    public static class BusinessCommon
    {
        /// <summary>
        /// Maps each GridView to a three-slot array holding the cancel table, the horizontal flag
        /// and the excluded columns; the entry lives only as long as the view.
        /// </summary>
        private static readonly ConditionalWeakTable<GridView, object[]> cancelMarks = new ConditionalWeakTable<GridView, object[]>();

        /// <summary>
        /// 取仓库列表（Warehouse_No, Warehouse_Na）
        /// </summary>
        public static DataTable GetWarehouseList(string userNo, bool isAll)
        {
            return Generic.GetTableData("Warehouse", "Warehouse_No,Warehouse_Na", "").Tables[0];
        }

        /// <summary>
        /// 是否尺码列（S1..S最大尺码数）
        /// </summary>
        public static bool IsSizeColumn(string fieldName)
        {
            int index;
            // The name must be "S" followed by digits only, since NumberStyles.None rejects signs
            // and spaces: "S3" passes when MaxSizeCount is at least 3, while "S0", "S+1" and
            // "Size" fail. Each call reads MaxSizeCount again from the Options table.
            if (string.IsNullOrEmpty(fieldName) || fieldName[0] != 'S') return false;
            if (!int.TryParse(fieldName.Substring(1), NumberStyles.None, CultureInfo.InvariantCulture, out index)) return false;
            return index >= 1 && index <= CacheManager.MaxSizeCount;
        }

        /// <summary>
        /// 尺码合计表达式
        /// </summary>
        public static string GetSizeTotalExpression(int maxSizeCount)
        {
            // For 3 this gives "IsNull(S1,0) + IsNull(S2,0) + IsNull(S3,0)", so empty sizes count
            // as 0 in a DataColumn expression; 0 gives "".
            return string.Join(" + ", Enumerable.Range(1, maxSizeCount).Select(i => "IsNull(S" + i + ",0)"));
        }

        /// <summary>
        /// 取尺码类别的尺码名称（按尺码序号）
        /// </summary>
        public static string[] GetSizeList(string sizeClass)
        {
            DataTable table = Generic.GetTableData("SizeClass", "Size_Class,SizeNo,SizeName", "").Tables[0];
            // Names are filtered by exact class and ordered numerically by SizeNo, so size 10
            // comes after size 9.
            return table.Rows.Cast<DataRow>()
                .Where(r => ConvertService.ConvertToString(r["Size_Class"]) == sizeClass)
                .OrderBy(r => ConvertService.ConvertToInt(r["SizeNo"]))
                .Select(r => ConvertService.ConvertToString(r["SizeName"])).ToArray();
        }

        /// <summary>
        /// 设置尺码列标题，超出尺码列表的列标题为空
        /// </summary>
        public static void SetGridViewSizeFieldCaption(GridView view, string[] sizeList, int maxSizeCount, bool hideBlank, bool readOnlyBlank)
        {
            for (int i = 1; i <= maxSizeCount; i++)
            {
                // Columns S1 up to maxSizeCount must exist in the view; with sizes {"XS","M","L"}
                // and a maximum of 5, S4 and S5 get a blank caption.
                view.Columns["S" + i].Caption = i <= sizeList.Length ? sizeList[i - 1] : " ";
            }
        }

        /// <summary>
        /// 尺码明细表格设置
        /// </summary>
        public static void SizeDetailGridSetting(GridView view)
        {
            foreach (GridColumn column in view.Columns)
            {
                // Only size columns are changed; each is shown at a fixed width of 45.
                if (!IsSizeColumn(column.FieldName)) continue;
                column.Visible = true;
                column.Width = 45;
            }
        }

        /// <summary>
        /// 标记已取消的货品尺码单元格（横向时尺码由行的 FieldName 给出，渠道列为排除列以外的列）
        /// </summary>
        public static void GridViewDrawCellByGoodsSizeCancel(GridView view, DataTable cancelTable, bool isHorizontal, List<string> excludeColumns, object backColor)
        {
            object[] mark;
            // Only the first call for a view attaches the RowCellStyle handler; later calls just
            // refill the same array, so the handler is never doubled and always sees the newest
            // settings.
            if (!cancelMarks.TryGetValue(view, out mark))
            {
                mark = new object[3];
                cancelMarks.Add(view, mark);
                view.RowCellStyle += (sender, e) => DrawCancelCell(view, mark, e);
            }
            mark[0] = cancelTable;
            mark[1] = isHorizontal;
            mark[2] = excludeColumns;
        }

        private static void DrawCancelCell(GridView view, object[] mark, RowCellStyleEventArgs e)
        {
            DataRow row = view.GetDataRow(e.RowHandle);
            string fieldName = e.Column.FieldName;
            // In horizontal layout each row stands for one size, named in its FieldName cell, and
            // every column outside the excluded list is checked. In vertical layout only the size
            // columns are checked, and the column name is the size.
            if ((bool)mark[1])
            {
                if (((List<string>)mark[2]).Contains(fieldName)) return;
                fieldName = ConvertService.ConvertToString(row["FieldName"]);
            }
            else if (!IsSizeColumn(fieldName)) return;
            // A cell counts as cancelled when some cancel row has the same size field and the same
            // trimmed Goods_No, ColorID and Long; the whole cancel table is scanned for every
            // painted cell.
            bool isCancel = ((DataTable)mark[0]).Rows.Cast<DataRow>().Any(r => ConvertService.ConvertToString(r["FieldName"]) == fieldName
                && new[] { "Goods_No", "ColorID", "Long" }.All(k => ConvertService.ConvertToString(r[k]).Trim() == ConvertService.ConvertToString(row[k]).Trim()));
            if (isCancel) e.Appearance.BackColor = Color.LightGray;
        }

        /// <summary>
        /// 新建过滤条件数据集，Tables[0] 为 Filter(FieldName, Data)
        /// </summary>
        public static DataSet GetFilterDataSet()
        {
            DataSet result = new DataSet();
            DataTable table = result.Tables.Add("Filter");
            table.Columns.Add("FieldName", typeof(string));
            table.Columns.Add("Data", typeof(object));
            return result;
        }

        /// <summary>
        /// 添加过滤条件
        /// </summary>
        public static void AddFilter(string fieldName, object value, DataTable table)
        {
            // Values are positional and follow GetFilterDataSet's column order: field name, then
            // data.
            table.Rows.Add(fieldName, value);
        }

        /// <summary>
        /// 条件数据集转为一张表（TableName, ColumnName, RowIndex, Value；RowIndex -1 记录列）
        /// </summary>
        public static DataTable GetConditionDataSetToTable(DataSet ds, bool withColumns)
        {
            DataTable result = new DataTable("Condition");
            result.Columns.Add("TableName", typeof(string));
            result.Columns.Add("ColumnName", typeof(string));
            result.Columns.Add("RowIndex", typeof(int));
            result.Columns.Add("Value", typeof(string));
            foreach (DataTable table in ds.Tables)
            {
                foreach (DataColumn column in table.Columns)
                {
                    // A RowIndex of -1 records the column itself, so a table with no rows still
                    // comes back with its columns. Table T with column A holding "x" and DBNull
                    // yields (T,A,-1,null), (T,A,0,"x") and (T,A,1,null).
                    result.Rows.Add(table.TableName, column.ColumnName, -1, null);
                    for (int i = 0; i < table.Rows.Count; i++)
                    {
                        object value = table.Rows[i][column];
                        // Every value is stored as text, so the original column types are lost.
                        result.Rows.Add(table.TableName, column.ColumnName, i, value == DBNull.Value ? null : ConvertService.ConvertToString(value));
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// 条件表还原为条件数据集，表为 null 时为空数据集
        /// </summary>
        public static DataSet GetConditionTableToDataSet(DataTable table)
        {
            DataSet result = new DataSet();
            if (table == null) return result;
            foreach (DataRow row in table.Rows)
            {
                string tableName = ConvertService.ConvertToString(row["TableName"]);
                string columnName = ConvertService.ConvertToString(row["ColumnName"]);
                // The -1 column markers convert back to -1.
                int index = ConvertService.ConvertToInt(row["RowIndex"]);
                // Tables and columns are created the first time they are named, and every rebuilt
                // column is a string column.
                DataTable target = result.Tables.Contains(tableName) ? result.Tables[tableName] : result.Tables.Add(tableName);
                if (!target.Columns.Contains(columnName)) target.Columns.Add(columnName, typeof(string));
                while (target.Rows.Count <= index) target.Rows.Add(target.NewRow());
                if (index >= 0) target.Rows[index][columnName] = row["Value"];
            }
            return result;
        }

        /// <summary>
        /// 记录操作日志
        /// </summary>
        public static void RecordOperateLogData(int operateType, string fileName, string moduleName, string operateName, string billID, string remark)
        {
            // The host must set GlobalObject.UserID first, because the log records that user.
            Generic.RecordOperateLog(GlobalObject.UserID, operateType, fileName, moduleName, operateName, billID, remark);
        }

        /// <summary>
        /// 提示信息
        /// </summary>
        public static void ShowMessage(string text, string caption)
        {
            XtraMessageBox.Show(text, LanguageManager.GetLanguage("Common", "Message"), MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        /// <summary>
        /// 从程序目录下的插件程序集打开窗体，插件未安装时提示
        /// </summary>
        public static void OpenFormByCheckPlugin(string formTypeName, string dllName, Type[] types, object[] args, Form mdiParent, bool isModal)
        {
            // The plugin is looked up only in the program directory.
            string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, dllName);
            if (!File.Exists(path))
            {
                ShowMessage(string.Format(LanguageManager.GetLanguage("Common", "PluginNotInstalled"), dllName), "");
                return;
            }
            // Passing true makes GetType throw when the assembly lacks the named type.
            Type formType = Assembly.LoadFrom(path).GetType(formTypeName, true);
            // The constructor is chosen by the types array and called with args, so both must
            // match one of the form's constructors.
            Form form = (Form)formType.GetConstructor(types).Invoke(args);
            if (mdiParent != null) form.MdiParent = mdiParent;
            form.Show();
        }

        /// <summary>
        /// 批量取渠道的结算方式与税率（表名 AccountingData）
        /// </summary>
        public static DataTable GetAccountingDataByBatchForSorting(string billType, string warehouseNo, DataTable customers, string orderType)
        {
            DataTable result = new DataTable("AccountingData");
            result.Columns.Add("Customer_ID", typeof(string));
            result.Columns.Add("Method", typeof(string));
            result.Columns.Add("TaxRate", typeof(decimal));
            // IDs are trimmed on both sides, so " C01" and "C01" match, and the result keeps only
            // customers present in both tables, with trimmed IDs and an empty tax rate stored as
            // 0.
            HashSet<string> ids = new HashSet<string>(customers.Rows.Cast<DataRow>().Select(r => ConvertService.ConvertToString(r["Customer_ID"]).Trim()));
            foreach (DataRow row in Generic.GetTableData("Customer", "Customer_ID,Method,TaxRate", "").Tables[0].Rows)
            {
                string id = ConvertService.ConvertToString(row["Customer_ID"]).Trim();
                if (ids.Contains(id)) result.Rows.Add(id, row["Method"], ConvertService.ConvertToDecimal(row["TaxRate"]));
            }
            return result;
        }

        /// <summary>
        /// 结算方式是否免信用检查（寄售、买断）
        /// </summary>
        public static bool IsCheck(string customerType)
        {
            string type = ConvertService.ConvertToString(customerType).Trim();
            // The type text is trimmed and must equal one of the two listed settlement types
            // exactly.
            return type == "寄售" || type == "买断";
        }
    }

    /// <summary>
    /// 多语言
    /// </summary>
    public static class LanguageManager
    {
        /// <summary>
        /// Filled on the first lookup and then kept for the life of the process.
        /// </summary>
        private static Dictionary<string, string> texts;

        /// <summary>
        /// 取界面文字（原文）
        /// </summary>
        public static string GetLanguage(string moduleName, string formName, string text)
        {
            return text;
        }

        /// <summary>
        /// 按节和键取资源文字，无则为键
        /// </summary>
        public static string GetLanguage(string section, string key)
        {
            if (texts == null)
            {
                Dictionary<string, string> loaded = new Dictionary<string, string>();
                using (Stream stream = typeof(LanguageManager).Assembly.GetManifestResourceStream("Torvoza.Eip.Language.txt"))
                using (StreamReader reader = new StreamReader(stream))
                {
                    string line;
                    while ((line = reader.ReadLine()) != null)
                    {
                        int split = line.IndexOf('=');
                        // Each line is "section/key=text", split at the first '='. Lines with no
                        // '=' or that start with '=' are skipped, and a later duplicate key
                        // overwrites the earlier one; "Common/Message=Info" answers
                        // GetLanguage("Common","Message").
                        if (split > 0) loaded[line.Substring(0, split).Trim()] = line.Substring(split + 1).Trim();
                    }
                }
                // The cache is set only after the whole resource has been read, so a failed read
                // leaves it null and the next call tries again.
                texts = loaded;
            }
            string value;
            // A missing entry returns the key itself, so the screen shows the key rather than an
            // empty string.
            return texts.TryGetValue(section + "/" + key, out value) ? value : key;
        }

        /// <summary>
        /// 设置表格列标题
        /// </summary>
        public static void GridViewSetCaption(GridView view, string formName, string[] fields, string[] captions)
        {
            for (int i = 0; i < fields.Length; i++)
            {
                GridColumn column = view.Columns[fields[i]];
                // Fields and captions pair by index, and a field the view does not contain is
                // skipped.
                if (column != null) column.Caption = captions[i];
            }
        }
    }

    /// <summary>
    /// 权限管理
    /// </summary>
    public static class AccessRightManager
    {
        /// <summary>
        /// 登录用户是否有该权限
        /// </summary>
        public static bool IsHaveRight(string rightName)
        {
            // The whole UserRight table is read on every call, and both the user number and the
            // right name must match exactly.
            return Generic.GetTableData("UserRight", "UserNo,RightName", "").Tables[0].Rows.Cast<DataRow>()
                .Any(r => ConvertService.ConvertToString(r["UserNo"]) == GlobalObject.UserID && ConvertService.ConvertToString(r["RightName"]) == rightName);
        }
    }

    /// <summary>
    /// 系统参数
    /// </summary>
    public static class CacheManager
    {
        /// <summary>
        /// 最大尺码数
        /// </summary>
        public static int MaxSizeCount
        {
            // Read again on each access; a missing or non-numeric option gives 0, and then
            // IsSizeColumn rejects every column.
            get { return ConvertService.ConvertToInt(GetOption("MaxSizeCount")); }
        }

        /// <summary>
        /// 取系统参数值，无则为 ""
        /// </summary>
        public static string GetOption(string name)
        {
            // The first option row with exactly this name wins.
            DataRow row = Generic.GetTableData("Options", "Name,Data", "").Tables[0].Rows.Cast<DataRow>()
                .FirstOrDefault(r => ConvertService.ConvertToString(r["Name"]) == name);
            return row == null ? "" : ConvertService.ConvertToString(row["Data"]);
        }
    }

    /// <summary>
    /// 业务控件通用方法
    /// </summary>
    public static class BusinessControlComm
    {
        /// <summary>
        /// One picture window shared by every grid, created on first use and rebuilt after the user
        /// closes it.
        /// </summary>
        private static Form pictureForm;
        private static PictureBox pictureBox;

        /// <summary>
        /// 显示焦点行货品颜色的大图；onlyRefresh 为真时只刷新已打开的大图
        /// </summary>
        public static void ShowPicture(bool onlyRefresh, GridView view)
        {
            // A window that has been closed is disposed, so it counts as not open and a new one is
            // built.
            bool isOpen = pictureForm != null && !pictureForm.IsDisposed;
            // A refresh-only call does nothing until a window has been opened.
            if (onlyRefresh && !isOpen) return;
            if (!isOpen)
            {
                pictureForm = new Form { Name = "GoodsPictureForm", Size = new Size(600, 600), StartPosition = FormStartPosition.CenterScreen };
                pictureBox = new PictureBox { Dock = DockStyle.Fill, SizeMode = PictureBoxSizeMode.Zoom };
                pictureForm.Controls.Add(pictureBox);
            }
            string goodsNo = ConvertService.ConvertToString(view.GetFocusedRowCellValue("Goods_No"));
            string colorID = ConvertService.ConvertToString(view.GetFocusedRowCellValue("ColorID")).Trim();
            GoodsPicture.PictureData data = GoodsPicture.GetGoodsPictureData(goodsNo, colorID, false);
            pictureForm.Text = goodsNo + " " + colorID;
            // No picture data gives an empty address, and GetPictureFromWebUrl then returns null,
            // so the box is cleared.
            pictureBox.Image = GenericCommon.GetPictureFromWebUrl(data == null ? "" : data.Url);
            // A refresh updates the open window in place without showing or activating it.
            if (onlyRefresh) return;
            pictureForm.Show();
            pictureForm.Activate();
        }
    }
}
