// Stand-in for DevExpress XtraGrid, written on WinForms (a DataGridView in virtual mode over a DataView).
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Data;
using DevExpress.Utils;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;

namespace DevExpress.XtraGrid
{
    /// <summary>表格控件：显示 MainView 的行，底部一行合计</summary>
    public class GridControl : Control
    {
        public const int InvalidRowHandle = int.MinValue;
        internal readonly DataGridView Grid = new DataGridView
        {
            Dock = DockStyle.Fill, VirtualMode = true, AllowUserToAddRows = false, AllowUserToDeleteRows = false,
            AllowUserToResizeRows = false, RowHeadersWidth = 24, SelectionMode = DataGridViewSelectionMode.CellSelect, MultiSelect = false
        };
        internal readonly Panel Footer = new Panel { Dock = DockStyle.Bottom, Height = 20, Visible = false };
        internal bool Syncing;
        private GridView mainView;
        private object dataSource;

        public GridControl()
        {
            Controls.Add(Grid);
            Controls.Add(Footer);
            Grid.CellValueNeeded += (s, e) => e.Value = mainView.GetRowCellValue(e.RowIndex, Col(e.ColumnIndex).FieldName);
            // A typed value that fails conversion or validation is dropped silently here and the
            // cell shows its old value. DevExpress instead keeps the editor open and shows the
            // ErrorText.
            Grid.CellValuePushed += (s, e) => mainView.SetFocusedValue(e.Value);
            Grid.CellParsing += (s, e) => e.ParsingApplied = true;
            Grid.CellFormatting += OnCellFormatting;
            Grid.CellBeginEdit += (s, e) => { SyncFocus(e.RowIndex, e.ColumnIndex); e.Cancel = !mainView.CanEdit(Col(e.ColumnIndex)); };
            Grid.CellClick += (s, e) => { if (e.RowIndex >= 0 && e.ColumnIndex >= 0) SyncFocus(e.RowIndex, e.ColumnIndex); };
            Grid.CurrentCellChanged += (s, e) => { if (Grid.ContainsFocus && Grid.CurrentCell != null) SyncFocus(Grid.CurrentCell.RowIndex, Grid.CurrentCell.ColumnIndex); };
            Grid.HandleCreated += (s, e) => Grid.BeginInvoke((Action)mainView.ShowFocus);
            Grid.Scroll += (s, e) => Footer.Invalidate();
            Grid.ColumnWidthChanged += (s, e) => Footer.Invalidate();
            Footer.Paint += OnFooterPaint;
        }

        public object DataSource
        {
            get { return dataSource; }
            set
            {
                dataSource = value;
                // Only a DataTable is bound. Any other source, such as a DataView or a list,
                // leaves the view with no rows, unlike DevExpress, which binds any IList or
                // IListSource.
                mainView.Bind(value as DataTable);
                DataSourceChanged?.Invoke(this, EventArgs.Empty);
                mainView.SyncRows();
            }
        }

        public event EventHandler DataSourceChanged;

        public GridView MainView
        {
            get { return mainView; }
            set
            {
                mainView = value;
                value.Attach(this);
            }
        }

        internal void UpdateFooter()
        {
            // Only Sum summaries are drawn. Count, Average, Min and Max show no footer and give a
            // null SummaryValue in this stub, unlike DevExpress, which computes all of them.
            Footer.Visible = mainView.Columns.Any(c => c.SummaryItem.SummaryType == SummaryItemType.Sum);
            Footer.Invalidate();
        }

        private GridColumn Col(int index) => (GridColumn)Grid.Columns[index].Tag;

        /// <summary>用户移动了焦点：同步到视图，随后让表格显示视图的焦点</summary>
        private void SyncFocus(int row, int column)
        {
            if (Syncing) return;
            Syncing = true;
            mainView.FocusedRowHandle = row;
            mainView.FocusedColumn = Col(column);
            Syncing = false;
            Grid.BeginInvoke((Action)mainView.ShowFocus);
        }

        private void OnCellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
        {
            if (e.RowIndex < 0 || e.ColumnIndex < 0) return;
            GridColumn column = Col(e.ColumnIndex);
            // Merged cells are only blanked in this stub. DevExpress draws one cell spanning the
            // merged rows.
            e.Value = mainView.IsCellMerged(e.RowIndex, column) ? "" : mainView.GetRowCellDisplayText(e.RowIndex, column);
            e.FormattingApplied = true;
            AppearanceObject a = mainView.GetRowCellAppearance(e.RowIndex, column);
            if (!a.ForeColor.IsEmpty) e.CellStyle.ForeColor = a.ForeColor;
            if (!a.BackColor.IsEmpty) e.CellStyle.BackColor = a.BackColor;
        }

        private void OnFooterPaint(object sender, PaintEventArgs e)
        {
            foreach (GridColumn c in mainView.Columns)
            {
                if (c.SummaryItem.SummaryType != SummaryItemType.Sum || !c.Visible) continue;
                Rectangle r = Grid.GetColumnDisplayRectangle(c.Col.Index, false);
                if (r.Width == 0) continue;
                // The sum is formatted with the column's DisplayFormat, because this stub's
                // summary item lacks the DisplayFormat that DevExpress summary items carry.
                TextRenderer.DrawText(e.Graphics, c.DisplayFormat.Format(c.SummaryItem.SummaryValue), Font, new Rectangle(r.X, 0, r.Width - 2, Footer.Height),
                    ForeColor, TextFormatFlags.Right | TextFormatFlags.VerticalCenter);
            }
        }
    }
}

namespace DevExpress.XtraGrid.Columns
{
    public class OptionsColumn
    {
        public bool AllowEdit { get; set; } = true;
    }

    /// <summary>列合计</summary>
    public class GridColumnSummaryItem
    {
        private readonly GridColumn column;
        private SummaryItemType type;

        internal GridColumnSummaryItem(GridColumn column) { this.column = column; }

        public SummaryItemType SummaryType
        {
            get { return type; }
            set { type = value; column.View.GridControl.UpdateFooter(); }
        }

        /// <summary>Sum 时为该列可见行之和</summary>
        public object SummaryValue => type == SummaryItemType.Sum ? column.View.Sum(column) : (object)null;
    }

    /// <summary>表格列</summary>
    public class GridColumn
    {
        /// <summary>
        /// Clicking a header does not sort in this stub, unlike DevExpress, where columns sort on a
        /// header click by default.
        /// </summary>
        internal readonly DataGridViewTextBoxColumn Col = new DataGridViewTextBoxColumn { SortMode = DataGridViewColumnSortMode.NotSortable, ValueType = typeof(string) };
        internal GridView View;
        private string caption = "";

        public GridColumn()
        {
            Col.Tag = this;
            SummaryItem = new GridColumnSummaryItem(this);
        }

        public string FieldName { get; set; } = "";
        public string Name { get; set; } = "";

        public string Caption
        {
            get { return caption; }
            set { caption = value; Col.HeaderText = value; }
        }

        /// <summary>
        /// A new column is visible at once in this stub. In DevExpress, a column created in code
        /// stays hidden until Visible is set or a VisibleIndex is given.
        /// </summary>
        public bool Visible
        {
            get { return Col.Visible; }
            set { Col.Visible = value; }
        }

        public int Width
        {
            get { return Col.Width; }
            set { Col.Width = value; }
        }

        public OptionsColumn OptionsColumn { get; } = new OptionsColumn();
        public FormatInfo DisplayFormat { get; } = new FormatInfo();
        public GridColumnSummaryItem SummaryItem { get; }
    }

    /// <summary>列集合；按字段名取列，没有时为 null</summary>
    public class GridColumnCollection : IEnumerable<GridColumn>
    {
        private readonly List<GridColumn> list = new List<GridColumn>();
        private readonly GridView view;

        internal GridColumnCollection(GridView view) { this.view = view; }

        public GridColumn this[string fieldName] => list.FirstOrDefault(c => c.FieldName == fieldName);
        public int Count => list.Count;

        public void Clear()
        {
            list.Clear();
            view.ColumnsChanged();
        }

        public void Add(GridColumn column)
        {
            AddCore(column);
            view.ColumnsChanged();
        }

        internal void AddCore(GridColumn column)
        {
            column.View = view;
            list.Add(column);
        }

        public IEnumerator<GridColumn> GetEnumerator() => list.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => list.GetEnumerator();
    }
}

namespace DevExpress.XtraGrid.Views.Base
{
    public delegate void FocusedRowChangedEventHandler(object sender, FocusedRowChangedEventArgs e);

    /// <summary>
    /// No row handles are carried in this stub, whereas DevExpress's args give PrevFocusedRowHandle
    /// and FocusedRowHandle.
    /// </summary>
    public class FocusedRowChangedEventArgs : EventArgs { }

    public delegate void FocusedColumnChangedEventHandler(object sender, FocusedColumnChangedEventArgs e);

    public class FocusedColumnChangedEventArgs : EventArgs
    {
        public FocusedColumnChangedEventArgs(GridColumn focusedColumn) { FocusedColumn = focusedColumn; }

        public GridColumn FocusedColumn { get; }
    }

    public delegate void CellValueChangedEventHandler(object sender, CellValueChangedEventArgs e);

    public class CellValueChangedEventArgs : EventArgs
    {
        public CellValueChangedEventArgs(GridColumn column) { Column = column; }

        public GridColumn Column { get; }
    }

    public delegate void CustomColumnDisplayTextEventHandler(object sender, CustomColumnDisplayTextEventArgs e);

    public class CustomColumnDisplayTextEventArgs : EventArgs
    {
        public CustomColumnDisplayTextEventArgs(GridColumn column, object value, string displayText)
        {
            Column = column;
            Value = value;
            DisplayText = displayText;
        }

        public GridColumn Column { get; }
        public object Value { get; }
        public string DisplayText { get; set; }
    }
}

namespace DevExpress.XtraGrid.Views.Grid
{
    public delegate void RowCellStyleEventHandler(object sender, RowCellStyleEventArgs e);

    public class RowCellStyleEventArgs : EventArgs
    {
        public RowCellStyleEventArgs(int rowHandle, GridColumn column, AppearanceObject appearance)
        {
            RowHandle = rowHandle;
            Column = column;
            Appearance = appearance;
        }

        public int RowHandle { get; }
        public GridColumn Column { get; }
        public AppearanceObject Appearance { get; }
    }

    public delegate void CellMergeEventHandler(object sender, CellMergeEventArgs e);

    public class CellMergeEventArgs : EventArgs
    {
        public CellMergeEventArgs(int rowHandle1, int rowHandle2, GridColumn column)
        {
            RowHandle1 = rowHandle1;
            RowHandle2 = rowHandle2;
            Column = column;
        }

        public int RowHandle1 { get; }
        public int RowHandle2 { get; }
        public GridColumn Column { get; }
        /// <summary>为 true 时不合并</summary>
        public bool Handled { get; set; }
    }

    public class GridOptionsView
    {
        public bool AllowCellMerge { get; set; }
    }

    /// <summary>
    /// 表格视图：行、焦点、过滤、校验与保存都在 DataView 上完成，DataGridView 只负责显示和编辑，
    /// 所以没有窗口句柄时也能工作。行句柄是过滤后行在 DataView 中的序号。
    /// </summary>
    public class GridView : Component
    {
        private GridControl grid;
        private DataView data;
        private string filter = "";
        private int focusedRow = GridControl.InvalidRowHandle;
        private DataRow focusedData;
        private GridColumn focusedColumn;
        private bool committing;

        public GridView()
        {
            Columns = new GridColumnCollection(this);
        }

        public GridControl GridControl => grid;
        public string Name { get; set; } = "";
        public GridColumnCollection Columns { get; }
        public GridOptionsView OptionsView { get; } = new GridOptionsView();

        public event FocusedRowChangedEventHandler FocusedRowChanged;
        public event FocusedColumnChangedEventHandler FocusedColumnChanged;
        public event BaseContainerValidateEditorEventHandler ValidatingEditor;
        public event CellValueChangedEventHandler CellValueChanged;
        public event CustomColumnDisplayTextEventHandler CustomColumnDisplayText;
        public event RowCellStyleEventHandler RowCellStyle;
        public event CellMergeEventHandler CellMerge;

        public int RowCount => data?.Count ?? 0;

        public int FocusedRowHandle
        {
            get { return focusedRow; }
            set
            {
                if (value == focusedRow) return;
                PostEditor();
                MoveRow(value);
            }
        }

        public GridColumn FocusedColumn
        {
            get { return focusedColumn; }
            set
            {
                if (value == focusedColumn) return;
                PostEditor();
                focusedColumn = value;
                ShowFocus();
                FocusedColumnChanged?.Invoke(this, new FocusedColumnChangedEventArgs(value));
            }
        }

        public object FocusedValue => GetFocusedRowCellValue(focusedColumn.FieldName);

        /// <summary>DataView RowFilter 语法的过滤条件</summary>
        public string ActiveFilterString
        {
            get { return filter; }
            set
            {
                // The text goes straight to DataView.RowFilter, which throws on text it cannot
                // parse. DevExpress instead parses its own criteria-operator language.
                filter = value;
                if (data != null) data.RowFilter = filter;
                SyncRows();
            }
        }

        public DataRow GetDataRow(int rowHandle) => rowHandle >= 0 && rowHandle < RowCount ? data[rowHandle].Row : null;

        public DataRow GetFocusedDataRow() => GetDataRow(focusedRow);

        public object GetRowCellValue(int rowHandle, string fieldName)
        {
            DataRow row = GetDataRow(rowHandle);
            return row != null && row.Table.Columns.Contains(fieldName) ? row[fieldName] : null;
        }

        public object GetFocusedRowCellValue(string fieldName) => GetRowCellValue(focusedRow, fieldName);

        /// <summary>单元格显示的文字（DisplayFormat 与 CustomColumnDisplayText 之后）</summary>
        public string GetRowCellDisplayText(int rowHandle, GridColumn column)
        {
            object value = GetRowCellValue(rowHandle, column.FieldName);
            var e = new CustomColumnDisplayTextEventArgs(column, value, column.DisplayFormat.Format(value));
            CustomColumnDisplayText?.Invoke(this, e);
            return e.DisplayText;
        }

        /// <summary>RowCellStyle 给出的单元格外观</summary>
        public AppearanceObject GetRowCellAppearance(int rowHandle, GridColumn column)
        {
            var e = new RowCellStyleEventArgs(rowHandle, column, new AppearanceObject());
            RowCellStyle?.Invoke(this, e);
            return e.Appearance;
        }

        /// <summary>AllowCellMerge 时该单元格是否与上一行合并（合并的单元格不再显示值）</summary>
        public bool IsCellMerged(int rowHandle, GridColumn column)
        {
            if (!OptionsView.AllowCellMerge || rowHandle <= 0 || rowHandle >= RowCount) return false;
            object v1 = GetRowCellValue(rowHandle - 1, column.FieldName), v2 = GetRowCellValue(rowHandle, column.FieldName);
            var e = new CellMergeEventArgs(rowHandle - 1, rowHandle, column);
            CellMerge?.Invoke(this, e);
            // Here Handled alone stops the merge, since there is no Merge property. In DevExpress,
            // a handler sets Merge and then Handled to decide either way.
            return !e.Handled && Equals(v1, v2);
        }

        /// <summary>
        /// 把值写入焦点单元格，与用户编辑相同：转换为列类型、ValidatingEditor、写入 DataRow、CellValueChanged。
        /// 不可编辑、无法转换或校验未通过时返回 false，原值不变。
        /// </summary>
        public bool SetFocusedValue(object value)
        {
            DataRow row = GetFocusedDataRow();
            if (row == null || !CanEdit(focusedColumn)) return false;
            DataColumn dc = row.Table.Columns[focusedColumn.FieldName];
            if (!TryConvert(value, dc.DataType, out object converted)) return false;
            var e = new BaseContainerValidateEditorEventArgs(converted);
            GridColumn column = focusedColumn;
            committing = true;
            try
            {
                ValidatingEditor?.Invoke(this, e);
                if (!e.Valid || !TryConvert(e.Value, dc.DataType, out converted)) return false;
                row[dc] = converted;
                CellValueChanged?.Invoke(this, new CellValueChangedEventArgs(column));
                return true;
            }
            finally
            {
                committing = false;
            }
        }

        public void PopulateColumns()
        {
            Columns.Clear();
            if (data == null) return;
            foreach (DataColumn dc in data.Table.Columns)
            {
                Columns.AddCore(new GridColumn { FieldName = dc.ColumnName, Caption = dc.ColumnName, Name = "col" + dc.ColumnName });
            }
            ColumnsChanged();
        }

        /// <summary>各列宽度调整到容下所有单元格的内容</summary>
        public void BestFitColumns() => grid.Grid.AutoResizeColumns(DataGridViewAutoSizeColumnsMode.AllCells);

        /// <summary>提交正在编辑的单元格</summary>
        public void PostEditor()
        {
            if (!committing && grid.Grid.IsCurrentCellInEditMode) grid.Grid.EndEdit();
        }

        public void UpdateCurrentRow()
        {
            PostEditor();
            GetFocusedDataRow()?.EndEdit();
        }

        internal bool CanEdit(GridColumn column)
        {
            DataColumn dc = column == null || data == null ? null : data.Table.Columns[column.FieldName];
            return dc != null && column.OptionsColumn.AllowEdit && !dc.ReadOnly && dc.Expression == "";
        }

        internal decimal Sum(GridColumn column)
        {
            decimal sum = 0;
            for (int i = 0; i < RowCount; i++)
            {
                object v = GetRowCellValue(i, column.FieldName);
                if (v != null && !(v is DBNull)) sum += Convert.ToDecimal(v);
            }
            return sum;
        }

        internal void Attach(GridControl control)
        {
            grid = control;
            Bind(control.DataSource as DataTable);
            ColumnsChanged();
            SyncRows();
        }

        internal void Bind(DataTable table)
        {
            if (data != null) data.ListChanged -= OnListChanged;
            data = table == null ? null : new DataView(table) { RowFilter = filter };
            if (data != null) data.ListChanged += OnListChanged;
            if (data != null && Columns.Count == 0) PopulateColumns();
            // 表格行数随新数据：DataSourceChanged 时每个行句柄都有它的行
            else SetGridRows();
        }

        internal void ColumnsChanged()
        {
            if (!Columns.Contains(focusedColumn)) focusedColumn = null;
            grid.Grid.Columns.Clear();
            grid.Grid.Columns.AddRange(Columns.Select(c => c.Col).ToArray());
            SetGridRows();
            ShowFocus();
            grid.UpdateFooter();
        }

        /// <summary>行集合变化后：更新表格行数，焦点限制在行内，焦点行变了就引发 FocusedRowChanged</summary>
        internal void SyncRows()
        {
            SetGridRows();
            int n = RowCount;
            int handle = n == 0 ? GridControl.InvalidRowHandle : Math.Max(0, Math.Min(focusedRow, n - 1));
            if (handle != focusedRow || GetDataRow(handle) != focusedData) MoveRow(handle);
            grid.Grid.Invalidate();
            grid.Footer.Invalidate();
        }

        /// <summary>让表格的当前单元格跟随视图焦点</summary>
        internal void ShowFocus()
        {
            if (grid.Syncing || !grid.Grid.IsHandleCreated || focusedRow < 0 || focusedRow >= grid.Grid.RowCount) return;
            DataGridViewCell current = grid.Grid.CurrentCell;
            int column = focusedColumn != null && focusedColumn.Visible ? focusedColumn.Col.Index : current?.ColumnIndex ?? -1;
            if (column < 0 || current != null && current.RowIndex == focusedRow && current.ColumnIndex == column) return;
            grid.Syncing = true;
            grid.Grid.CurrentCell = grid.Grid[column, focusedRow];
            grid.Syncing = false;
        }

        private void MoveRow(int handle)
        {
            focusedRow = handle;
            focusedData = GetDataRow(handle);
            ShowFocus();
            FocusedRowChanged?.Invoke(this, new FocusedRowChangedEventArgs());
        }

        private void SetGridRows()
        {
            grid.Grid.RowCount = grid.Grid.ColumnCount == 0 ? 0 : RowCount;
        }

        private void OnListChanged(object sender, ListChangedEventArgs e)
        {
            if (e.ListChangedType != ListChangedType.ItemChanged) SyncRows();
            else
            {
                grid.Grid.Invalidate();
                grid.Footer.Invalidate();
            }
        }

        private static bool TryConvert(object value, Type type, out object result)
        {
            result = value == null || value is DBNull || value is string s && s.Trim() == "" ? DBNull.Value : value;
            if (result is DBNull || type.IsInstanceOfType(result)) return true;
            try
            {
                result = Convert.ChangeType(result, type);
                return true;
            }
            catch (Exception ex) when (ex is FormatException || ex is InvalidCastException || ex is OverflowException)
            {
                return false;
            }
        }
    }
}
