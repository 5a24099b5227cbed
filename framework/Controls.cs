/*
 * WinForms and DevExpress editors that let the user pick rows from DataTables. ListGrid builds the
 * plain DataGridView dialogs they share; each grid row keeps its source DataRow in Tag, and
 * filtering, checking and returning all read that Tag rather than the displayed text.
 * SelectControl opens SelectFormEx and keeps one chosen row. ButtonEditCheckedMultiSelect stores
 * its choices in a bool column that CheckedMultiSelectProperties adds to the data source.
 * ButtonEditOutputItemSelect lists child items under their groups and keeps the checked ones in a
 * separate table, and each dialog changes its editor's state only when closed with OK.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid;
using Torvoza.Core;

namespace Torvoza.Controls
{
    /// <summary>
    /// 窗体基类
    /// </summary>
    public class Form : System.Windows.Forms.Form
    {
        /// <summary>
        /// 新建窗体（屏幕居中）
        /// </summary>
        public Form()
        {
            // Every dialog built on this base opens centred, including the list dialogs created
            // below.
            StartPosition = FormStartPosition.CenterScreen;
        }
    }

    /// <summary>
    /// 表格控件
    /// </summary>
    public class DevGridControl : GridControl
    {
    }

    /// <summary>
    /// 列表对话框的公共部分：行表格（可带勾选列）、过滤、确定取消按钮
    /// </summary>
    internal static class ListGrid
    {
        /// <summary>
        /// 新建表格，勾选列在第 0 列
        /// </summary>
        public static DataGridView NewGrid(IEnumerable<string> captions, bool withCheck)
        {
            // Text columns are read-only and one full row is selected at a time, so CurrentRow is
            // the row that OK or a double-click returns.
            DataGridView grid = new DataGridView
            {
                Dock = DockStyle.Fill,
                AllowUserToAddRows = false,
                AllowUserToDeleteRows = false,
                RowHeadersVisible = false,
                SelectionMode = DataGridViewSelectionMode.FullRowSelect,
                MultiSelect = false,
                AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.AllCells
            };
            // The check column must be column 0 because AddRow inserts the check value at index 0
            // and CheckedRows reads Cells[0].
            if (withCheck) grid.Columns.Add(new DataGridViewCheckBoxColumn { Name = "Check", HeaderText = "", Width = 30 });
            foreach (string caption in captions)
            {
                grid.Columns.Add(new DataGridViewTextBoxColumn { HeaderText = caption, ReadOnly = true });
            }
            return grid;
        }

        /// <summary>
        /// 加一行，Tag 为数据行
        /// </summary>
        public static void AddRow(DataGridView grid, DataRow row, IEnumerable<object> values, bool? isChecked)
        {
            // Every value is shown as text, and null or DBNull shows as "".
            List<object> cells = values.Select(v => (object)ConvertService.ConvertToString(v)).ToList();
            // Pass isChecked exactly when the grid was created with a check column; otherwise the
            // cells shift one column against the headers.
            if (isChecked.HasValue) cells.Insert(0, isChecked.Value);
            // The source DataRow goes into Tag, and Filter, CheckedRows and ReturnRow cast Tag
            // back, so rows must be added through this method.
            grid.Rows[grid.Rows.Add(cells.ToArray())].Tag = row;
        }

        /// <summary>
        /// 已勾选的数据行
        /// </summary>
        public static List<DataRow> CheckedRows(DataGridView grid)
        {
            // EndEdit commits a checkbox that is still being edited, so the last click is counted.
            grid.EndEdit();
            // true.Equals keeps only cells whose value is the boolean true, so unchecked or null
            // cells drop out; use this only on grids that have a check column.
            return grid.Rows.Cast<DataGridViewRow>().Where(r => true.Equals(r.Cells[0].Value)).Select(r => (DataRow)r.Tag).ToList();
        }

        /// <summary>
        /// 按数据行的字段过滤显示行（包含文字，不分大小写）
        /// </summary>
        public static void Filter(DataGridView grid, string fieldName, string text)
        {
            // The current cell is cleared first so that the row holding it can be hidden.
            grid.CurrentCell = null;
            foreach (DataGridViewRow row in grid.Rows)
            {
                // The test runs on the bound row's field, not on the visible cells, and is a
                // case-insensitive substring match on the trimmed text: " ab " matches "XABC". An
                // empty filter shows every row, because IndexOf("") is 0.
                row.Visible = ConvertService.ConvertToString(((DataRow)row.Tag)[fieldName]).IndexOf(text.Trim(), StringComparison.OrdinalIgnoreCase) >= 0;
            }
            DataGridViewRow first = grid.Rows.Cast<DataGridViewRow>().FirstOrDefault(r => r.Visible);
            // The first visible row becomes current so OK returns it; when nothing is visible,
            // CurrentCell stays null and ReturnRow does nothing.
            if (first != null) grid.CurrentCell = first.Cells[0];
        }

        /// <summary>
        /// 过滤框，文字改变时过滤表格
        /// </summary>
        public static Control NewFilterBox(DataGridView grid, string caption, string fieldName, string text)
        {
            Panel panel = new Panel { Dock = DockStyle.Top, Height = 30 };
            TextBox box = new TextBox { Left = 90, Top = 4, Width = 200, Text = text };
            // The grid is refiltered on every keystroke.
            box.TextChanged += (sender, e) => Filter(grid, fieldName, box.Text);
            panel.Controls.Add(new Label { Text = caption, Left = 4, Top = 7, Width = 84 });
            panel.Controls.Add(box);
            return panel;
        }

        /// <summary>
        /// 窗体底部加确定、取消按钮；确定时调用 onOK
        /// </summary>
        public static void AddButtons(System.Windows.Forms.Form form, Action onOK)
        {
            FlowLayoutPanel panel = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 34, FlowDirection = FlowDirection.RightToLeft };
            // Cancel closes the dialog through its DialogResult, while OK only runs onOK, which
            // must set DialogResult itself or the dialog stays open.
            Button cancel = new Button { Text = "取消", DialogResult = DialogResult.Cancel };
            Button ok = new Button { Name = "OK", Text = "确定" };
            ok.Click += (sender, e) => onOK();
            panel.Controls.Add(cancel);
            // With right-to-left flow, Cancel sits at the right edge and OK to its left.
            panel.Controls.Add(ok);
            form.Controls.Add(panel);
            // CancelButton makes Esc act like Cancel.
            form.CancelButton = cancel;
        }

        /// <summary>
        /// 模态显示勾选列表，确定时返回勾选行，取消为 null
        /// </summary>
        public static List<DataRow> ShowCheckList(IWin32Window owner, string caption, DataGridView grid)
        {
            // Disposing the form also disposes the grid added to it, so the caller's grid cannot
            // be reused after this call.
            using (Form form = new Form { Text = caption, Size = new Size(480, 420) })
            {
                // result stays null unless OK is clicked, so Cancel, Esc or the close box return
                // null, while OK with nothing checked returns an empty list.
                List<DataRow> result = null;
                // The Fill grid is added before the bottom button panel so docking places the
                // panel first and the grid takes the remaining space.
                form.Controls.Add(grid);
                AddButtons(form, () =>
                {
                    result = CheckedRows(grid);
                    form.DialogResult = DialogResult.OK;
                });
                form.ShowDialog(owner);
                return result;
            }
        }
    }

    /// <summary>
    /// 单选控件：按钮打开列表选择数据源中的一行，显示 DisplayMember，Value 为 ValueMember
    /// </summary>
    public class SelectControl : ButtonEdit
    {
        private DataRow selectedRow;

        /// <summary>
        /// 新建单选控件
        /// </summary>
        public SelectControl()
        {
            // With the text editor disabled, the text changes only through SelectRow.
            Properties.TextEditStyle = TextEditStyles.DisableTextEditor;
            ButtonClick += (sender, e) => ShowSelect();
        }

        /// <summary>
        /// 数据源
        /// </summary>
        public DataTable DataSource { get; set; }

        /// <summary>
        /// 显示字段
        /// </summary>
        public string DisplayMember { get; set; }

        /// <summary>
        /// 值字段
        /// </summary>
        public string ValueMember { get; set; }

        /// <summary>
        /// 过滤字段的标题（FieldCaptionList 中的一项）
        /// </summary>
        public string FilterCaption { get; set; }

        /// <summary>
        /// 列表列标题
        /// </summary>
        public string[] FieldCaptionList { get; set; }

        /// <summary>
        /// 列表列字段
        /// </summary>
        public string[] FieldList { get; set; }

        /// <summary>
        /// 选中行的值，未选为 ""
        /// </summary>
        public string Value
        {
            // ValueMember is read from the chosen row at the time of the call.
            get { return selectedRow == null ? "" : ConvertService.ConvertToString(selectedRow[ValueMember]); }
        }

        /// <summary>
        /// 选中值为 value 的行
        /// </summary>
        public void SetValue(object value)
        {
            string text = ConvertService.ConvertToString(value);
            // DataSource must be set; the first row whose ValueMember text equals the value is
            // chosen, and no match clears both the selection and the text.
            SelectRow(DataSource.Rows.Cast<DataRow>().FirstOrDefault(r => ConvertService.ConvertToString(r[ValueMember]) == text));
        }

        private void SelectRow(DataRow row)
        {
            selectedRow = row;
            Text = row == null ? "" : ConvertService.ConvertToString(row[DisplayMember]);
        }

        private void ShowSelect()
        {
            using (SelectFormEx form = new SelectFormEx())
            {
                form.Text = FilterCaption;
                form.FilterTable = DataSource;
                form.FieldList = FieldList;
                form.FieldCaptionList = FieldCaptionList;
                // FilterCaption must appear in FieldCaptionList, and the field at the same index
                // is filtered: with captions {"Code","Name"}, fields {"No","Name"} and
                // FilterCaption "Name", the filter runs on field "Name".
                form.FilterFieldID = FieldList[Array.IndexOf(FieldCaptionList, FilterCaption)];
                form.FilterTagID = FilterCaption;
                // An empty initial filter shows all rows.
                form.FilterValueID = "";
                // Only OK replaces the selection; a cancelled dialog keeps the previous row.
                if (form.ShowDialog(FindForm()) == DialogResult.OK) SelectRow(form.DataRowReturn);
            }
        }
    }

    /// <summary>
    /// 选择列表窗体：列出 FilterTable，确定或双击后 DataRowReturn 为所选行
    /// </summary>
    public class SelectFormEx : Form
    {
        private DataGridView grid;

        /// <summary>
        /// 模块名称
        /// </summary>
        public string ModuleName { get; set; }

        /// <summary>
        /// 过滤字段
        /// </summary>
        public string FilterFieldID { get; set; }

        /// <summary>
        /// 过滤框标题
        /// </summary>
        public string FilterTagID { get; set; }

        /// <summary>
        /// 过滤框初始值
        /// </summary>
        public string FilterValueID { get; set; }

        /// <summary>
        /// 列表数据
        /// </summary>
        public DataTable FilterTable { get; set; }

        /// <summary>
        /// 列标题
        /// </summary>
        public string[] FieldCaptionList { get; set; }

        /// <summary>
        /// 列字段
        /// </summary>
        public string[] FieldList { get; set; }

        /// <summary>
        /// 所选行
        /// </summary>
        public DataRow DataRowReturn { get; private set; }

        /// <summary>
        /// 建立列表
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            // A title set by the caller takes priority over ModuleName.
            if (string.IsNullOrEmpty(Text)) Text = ModuleName;
            Size = new Size(640, 460);
            // The grid has no check column, so rows are added with isChecked null.
            grid = ListGrid.NewGrid(FieldCaptionList, false);
            foreach (DataRow row in FilterTable.Rows)
            {
                ListGrid.AddRow(grid, row, FieldList.Select(f => row[f]), null);
            }
            grid.CellDoubleClick += (sender, args) => ReturnRow();
            // The Fill grid goes in before the top filter box and the bottom buttons so that
            // docking lays those out first.
            Controls.Add(grid);
            Controls.Add(ListGrid.NewFilterBox(grid, FilterTagID, FilterFieldID, FilterValueID));
            // The initial filter value is applied once here, which also makes the first visible
            // row current.
            ListGrid.Filter(grid, FilterFieldID, FilterValueID);
            // OK and double-click share ReturnRow, so both return the current row.
            ListGrid.AddButtons(this, ReturnRow);
            base.OnLoad(e);
        }

        private void ReturnRow()
        {
            // With no current row, for example when every row is filtered out, OK leaves the
            // dialog open.
            if (grid.CurrentRow == null) return;
            DataRowReturn = (DataRow)grid.CurrentRow.Tag;
            DialogResult = DialogResult.OK;
        }
    }

    /// <summary>
    /// 表格查看窗体
    /// </summary>
    public class GridViewerForm : Form
    {
        /// <summary>
        /// 显示的数据
        /// </summary>
        public DataTable DataTable { get; private set; }

        /// <summary>
        /// 显示的字段（逗号分隔）
        /// </summary>
        public string FieldListStrings { get; set; }

        /// <summary>
        /// 字段标题（逗号分隔）
        /// </summary>
        public string FieldCaptionListStrings { get; set; }

        /// <summary>
        /// 新建表格查看窗体
        /// </summary>
        public GridViewerForm(DataTable table)
        {
            DataTable = table;
            Size = new Size(760, 420);
        }

        /// <summary>
        /// 按字段列表建立列
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            GridControl grid = new GridControl { Dock = DockStyle.Fill };
            GridView view = new GridView();
            grid.MainView = view;
            // Fields and captions pair by index, so the caption list needs at least as many
            // comma-separated entries as the field list.
            string[] fields = FieldListStrings.Split(',');
            string[] captions = FieldCaptionListStrings.Split(',');
            for (int i = 0; i < fields.Length; i++)
            {
                // Columns are defined before the table is bound, and editing is turned off for
                // each one.
                view.Columns.Add(new GridColumn { FieldName = fields[i], Caption = captions[i], OptionsColumn = { AllowEdit = false } });
            }
            grid.DataSource = DataTable;
            Controls.Add(grid);
            // OK only closes the viewer; nothing is returned.
            ListGrid.AddButtons(this, () => DialogResult = DialogResult.OK);
            base.OnLoad(e);
        }
    }

    /// <summary>
    /// 多选控件的选择属性
    /// </summary>
    public class CheckedMultiSelectProperties
    {
        /// <summary>
        /// Holds the same table the caller assigned, not a copy.
        /// </summary>
        private DataTable dataSource;

        /// <summary>
        /// 勾选列名
        /// </summary>
        public string SelColName { get; } = "IsSelect";

        /// <summary>
        /// 数据源（加入勾选列）
        /// </summary>
        public DataTable DataSource
        {
            get { return dataSource; }
            set
            {
                dataSource = value;
                // The bool check column is added to the caller's table itself with a default of
                // false; assigning a table that already has this column throws
                // DuplicateNameException, so assign each table once.
                value.Columns.Add(new DataColumn(SelColName, typeof(bool)) { DefaultValue = false });
            }
        }

        /// <summary>
        /// 列标题（字段 → 标题）
        /// </summary>
        public Dictionary<string, string> DataSourceCaptions { get; set; }

        /// <summary>
        /// 显示的列
        /// </summary>
        public List<string> VisibleColumns { get; set; }

        /// <summary>
        /// 显示文字所用字段
        /// </summary>
        public string DisplayFieldName { get; set; }

        /// <summary>
        /// 勾选与 selected 中主键相同的行
        /// </summary>
        public void SetSelectData(DataTable selected, object[] keyColumns)
        {
            foreach (DataRow row in dataSource.Rows)
            {
                // Each row is checked only if some row in selected matches it on every key column
                // as strings, and all other rows are unchecked, so this replaces the previous
                // choice. Both tables need the key columns.
                row[SelColName] = selected.Rows.Cast<DataRow>().Any(s => keyColumns.All(k => ConvertService.ConvertToString(s[k.ToString()]) == ConvertService.ConvertToString(row[k.ToString()])));
            }
        }

        /// <summary>
        /// 已勾选的行；removeSelColumn 为真时去掉勾选列
        /// </summary>
        public DataTable GetSelectedDataTable(bool removeSelColumn)
        {
            // Clone copies the schema, including the check column, so ImportRow keeps every field.
            DataTable result = dataSource.Clone();
            foreach (DataRow row in dataSource.Rows)
            {
                // ConvertToBool treats DBNull as unchecked.
                if (ConvertService.ConvertToBool(row[SelColName])) result.ImportRow(row);
            }
            // Dropping the check column gives the caller a table with the original schema.
            if (removeSelColumn) result.Columns.Remove(SelColName);
            return result;
        }
    }

    /// <summary>
    /// 多选按钮编辑框：第一个按钮打开勾选列表
    /// </summary>
    public class ButtonEditCheckedMultiSelect : ButtonEdit
    {
        /// <summary>
        /// 新建多选按钮编辑框
        /// </summary>
        public ButtonEditCheckedMultiSelect()
        {
            ButtonClick += (sender, e) =>
            {
                // Only the first button opens the list; any other button is ignored.
                if (e.Button.Index == 0) ShowCheckList();
            };
        }

        /// <summary>
        /// 选择属性
        /// </summary>
        public CheckedMultiSelectProperties SelectProperties { get; private set; }

        /// <summary>
        /// 新建选择属性（勾选列表）
        /// </summary>
        public void NewMultiFrom()
        {
            // Call this before setting DataSource and before any button click or ResetDisplayText,
            // because SelectProperties is null until then.
            SelectProperties = new CheckedMultiSelectProperties();
        }

        /// <summary>
        /// 显示已勾选行的文字（逗号分隔）
        /// </summary>
        public void ResetDisplayText()
        {
            DataTable selected = SelectProperties.GetSelectedDataTable(false);
            // Uses DataSource row order, so checked rows "A" and "C" show as "A,C"; with nothing
            // checked the text becomes "".
            Text = string.Join(",", selected.Rows.Cast<DataRow>().Select(r => ConvertService.ConvertToString(r[SelectProperties.DisplayFieldName])));
        }

        private void ShowCheckList()
        {
            CheckedMultiSelectProperties p = SelectProperties;
            // The check column is left out of the text columns even if VisibleColumns lists it,
            // and DataSourceCaptions must hold a caption for every remaining column.
            string[] columns = p.VisibleColumns.Where(c => c != p.SelColName).ToArray();
            DataGridView grid = ListGrid.NewGrid(columns.Select(c => p.DataSourceCaptions[c]), true);
            foreach (DataRow row in p.DataSource.Rows)
            {
                // Each checkbox starts from the row's stored flag.
                ListGrid.AddRow(grid, row, columns.Select(c => row[c]), ConvertService.ConvertToBool(row[p.SelColName]));
            }
            List<DataRow> checkedRows = ListGrid.ShowCheckList(FindForm(), "选择项目", grid);
            // A cancelled dialog leaves every flag as it was.
            if (checkedRows == null) return;
            foreach (DataRow row in p.DataSource.Rows)
            {
                // Contains compares DataRow references, which works because each grid row's Tag is
                // the same DataRow object from DataSource; every flag is rewritten, so unchecked
                // rows become false.
                row[p.SelColName] = checkedRows.Contains(row);
            }
            ResetDisplayText();
        }
    }

    /// <summary>
    /// 输出项目选择框：自带按钮打开各组子项目的勾选列表
    /// </summary>
    public class ButtonEditOutputItemSelect : ButtonEdit
    {
        /// <summary>
        /// The first button in the editor's button list, captured once so clicks are matched by
        /// reference rather than by index.
        /// </summary>
        private readonly EditorButton selectButton;
        private DataTable selectedData;

        /// <summary>
        /// 新建输出项目选择框
        /// </summary>
        public ButtonEditOutputItemSelect()
        {
            Properties.TextEditStyle = TextEditStyles.DisableTextEditor;
            // Relies on the editor already having a button at index 0 when it is constructed.
            selectButton = Properties.Buttons[0];
            ButtonClick += (sender, e) =>
            {
                if (e.Button == selectButton) ShowCheckList();
            };
        }

        /// <summary>
        /// 全部输出项目（ID, ParentID, FieldID, FieldName, Caption；ParentID 为 0 的是组）
        /// </summary>
        public DataTable OutputItemData { get; set; }

        /// <summary>
        /// 已选子项目；未选时为空表
        /// </summary>
        public DataTable OutputItemSelectedData
        {
            // OutputItemData must be set. Before anything is assigned, each read returns a new
            // empty clone, so rows added to that table are not kept.
            get { return selectedData ?? OutputItemData.Clone(); }
            set
            {
                selectedData = value;
                // Assigning also refreshes the displayed text from the Caption column.
                Text = string.Join(",", value.Rows.Cast<DataRow>().Select(r => ConvertService.ConvertToString(r["Caption"])));
            }
        }

        private void ShowCheckList()
        {
            // Rows with ParentID "0" are groups and are never checkable, so only child items are
            // collected.
            List<DataRow> items = OutputItemData.Rows.Cast<DataRow>().Where(r => ConvertService.ConvertToString(r["ParentID"]) != "0").ToList();
            // Items already chosen are matched by ID text, because the saved rows are copies and
            // not the same DataRow objects.
            HashSet<string> selectedIDs = new HashSet<string>(OutputItemSelectedData.Rows.Cast<DataRow>().Select(r => ConvertService.ConvertToString(r["ID"])));
            DataGridView grid = ListGrid.NewGrid(new string[] { "分组", "项目" }, true);
            // Groups follow OutputItemData order, and each group lists its children in their own
            // order; a child whose ParentID matches no group is not shown. A group with ID 1 and
            // caption "Size" lists every item with ParentID 1, showing "Size" in the first column.
            foreach (DataRow parent in OutputItemData.Rows.Cast<DataRow>().Where(r => ConvertService.ConvertToString(r["ParentID"]) == "0"))
            {
                foreach (DataRow item in items.Where(r => ConvertService.ConvertToString(r["ParentID"]) == ConvertService.ConvertToString(parent["ID"])))
                {
                    ListGrid.AddRow(grid, item, new object[] { parent["Caption"], item["Caption"] }, selectedIDs.Contains(ConvertService.ConvertToString(item["ID"])));
                }
            }
            List<DataRow> checkedRows = ListGrid.ShowCheckList(FindForm(), "输出项目", grid);
            if (checkedRows == null) return;
            // The result has the full OutputItemData schema, and its rows follow grid order.
            DataTable result = OutputItemData.Clone();
            foreach (DataRow row in checkedRows)
            {
                result.ImportRow(row);
            }
            // Assigning through the property refreshes the displayed text.
            OutputItemSelectedData = result;
        }
    }
}
