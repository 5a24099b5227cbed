/*
 * Lets the user pick keys from a checked list and packs them into a condition DataSet.
 * QueryControlBase loads the key and name columns of one table into a grid and turns the checked
 * keys into a head table plus a key table named name$id$; the two subclasses only fix those names.
 * FormSelect shows one such control as a dialog and pushes a preset DataSet into it each time it
 * is shown. ButtonEditSelect opens that dialog from its button, keeps the DataSet it returns and
 * shows its keys as text.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using Torvoza.Common;
using Torvoza.Controls;
using Torvoza.Core;
using Torvoza.Fgs.Agent;

namespace Torvoza.Eip.Controls
{
    /// <summary>
    /// 条件查询控件：按过滤框列出数据并勾选，返回条件数据集（主表 __名称__ 与键表 __名称__$键$）
    /// </summary>
    public class QueryControlBase : UserControl
    {
        /// <summary>
        /// Table and column names come from the subclass; conditionName and conditionID also build
        /// the key table name that SetFilterValue and GetConditionData both use.
        /// </summary>
        private readonly string tableName, keyField, nameField, conditionName, conditionID, conditionCaption;
        private readonly DataGridView grid;
        /// <summary>
        /// Keys to check; holds a preset until the grid is loaded, after which GetConditionData
        /// replaces it with the checked rows.
        /// </summary>
        private List<string> chosenKeys = new List<string>();
        /// <summary>
        /// Set once rows are loaded; stops OnLoad from loading twice and tells GetConditionData
        /// whether to read the grid or the preset.
        /// </summary>
        private bool isLoaded;

        /// <summary>
        /// 新建条件查询控件
        /// </summary>
        protected QueryControlBase(string tableName, string keyField, string nameField, string keyCaption, string nameCaption, string conditionName, string conditionID, string conditionCaption)
        {
            this.tableName = tableName;
            this.keyField = keyField;
            this.nameField = nameField;
            this.conditionName = conditionName;
            this.conditionID = conditionID;
            this.conditionCaption = conditionCaption;
            grid = ListGrid.NewGrid(new string[] { keyCaption, nameCaption }, true);
            Controls.Add(grid);
            Controls.Add(ListGrid.NewFilterBox(grid, "过滤", keyField, ""));
        }

        /// <summary>
        /// 预设已选条件
        /// </summary>
        public void SetFilterValue(DataSet ds)
        {
            // Same name GetConditionData gives its key table, e.g. __goods__$goods_no$; only its
            // first column is read, and a DataSet without that table clears the selection.
            string keyTable = conditionName + "$" + conditionID + "$";
            chosenKeys = ds.Tables.Contains(keyTable)
                ? ds.Tables[keyTable].Rows.Cast<DataRow>().Select(r => ConvertService.ConvertToString(r[0])).ToList()
                : new List<string>();
            // Updates rows already loaded; rows loaded later are checked by OnLoad from
            // chosenKeys.
            foreach (DataGridViewRow row in grid.Rows)
            {
                row.Cells[0].Value = chosenKeys.Contains(ConvertService.ConvertToString(((DataRow)row.Tag)[keyField]));
            }
        }

        /// <summary>
        /// 取所选条件数据集，未选为 null
        /// </summary>
        public DataSet GetConditionData()
        {
            // Rows are only added in OnLoad, so before that the preset keys are returned
            // unchanged.
            if (isLoaded) chosenKeys = ListGrid.CheckedRows(grid).Select(r => ConvertService.ConvertToString(r[keyField])).ToList();
            // Null means no condition; ButtonEditSelect then shows empty text.
            if (chosenKeys.Count == 0) return null;
            DataSet result = new DataSet();
            DataTable head = result.Tables.Add(conditionName);
            head.Columns.Add("ID");
            head.Columns.Add("Data");
            head.Columns.Add("ConditionType");
            head.Columns.Add("Caption");
            // The head table always gets two rows: the current user with type 0, then this
            // condition with type 4 and its caption. QueryGoods with A01 and A02 checked yields
            // tables __goods__ and __goods__$goods_no$, the latter with column Goods_No and rows
            // A01, A02.
            head.Rows.Add("userno", GlobalObject.UserID, 0, "");
            head.Rows.Add(conditionID, "", 4, conditionCaption);
            DataTable keys = result.Tables.Add(conditionName + "$" + conditionID + "$");
            keys.Columns.Add(keyField);
            foreach (string key in chosenKeys)
            {
                keys.Rows.Add(key);
            }
            return result;
        }

        /// <summary>
        /// 首次显示时读取数据
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // Keeps rows from being added a second time.
            if (isLoaded) return;
            foreach (DataRow row in Generic.GetTableData(tableName, keyField + "," + nameField, "").Tables[0].Rows)
            {
                // Rows whose key was preset through SetFilterValue start checked.
                ListGrid.AddRow(grid, row, new object[] { row[keyField], row[nameField] }, chosenKeys.Contains(ConvertService.ConvertToString(row[keyField])));
            }
            isLoaded = true;
        }
    }

    /// <summary>
    /// 渠道查询
    /// </summary>
    public class QueryCustomer : QueryControlBase
    {
        /// <summary>
        /// 新建渠道查询
        /// </summary>
        public QueryCustomer()
            : base("Customer", "Customer_ID", "Abbrev", "渠道编号", "渠道简称", "__customer__", "customer_id", "渠道编号")
        {
        }
    }

    /// <summary>
    /// 货号查询
    /// </summary>
    public class QueryGoods : QueryControlBase
    {
        /// <summary>
        /// 新建货号查询
        /// </summary>
        public QueryGoods()
            : base("Goods", "Goods_No", "Goods_Name", "货号", "货品名称", "__goods__", "goods_no", "货号")
        {
        }
    }

    /// <summary>
    /// 条件选择窗体
    /// </summary>
    public class FormSelect : Torvoza.Controls.Form
    {
        private QueryControlBase queryControl;

        /// <summary>
        /// 新建条件选择窗体
        /// </summary>
        public FormSelect()
        {
            Size = new Size(520, 460);
            ListGrid.AddButtons(this, () => DialogResult = DialogResult.OK);
        }

        /// <summary>
        /// 查询控件
        /// </summary>
        public QueryControlBase QueryControl
        {
            get { return queryControl; }
            set
            {
                queryControl = value;
                // Fill plus BringToFront makes WinForms dock it last, so it takes only the space
                // other docked controls leave.
                value.Dock = DockStyle.Fill;
                Controls.Add(value);
                value.BringToFront();
            }
        }

        /// <summary>
        /// 是否多选（列表总是多选）
        /// </summary>
        public bool IsMultiSelect { get; set; }

        /// <summary>
        /// 预设条件
        /// </summary>
        public DataSet QueryCondition { get; set; }

        /// <summary>
        /// 每次显示时预设条件
        /// </summary>
        protected override void OnVisibleChanged(EventArgs e)
        {
            // Reapplies the stored condition each time the form becomes visible with one;
            // QueryControl must be set before showing with a condition.
            if (Visible && QueryCondition != null) queryControl.SetFilterValue(QueryCondition);
            base.OnVisibleChanged(e);
        }
    }

    /// <summary>
    /// 条件选择按钮编辑框：按钮打开 FormSelect，保存所选条件数据集
    /// </summary>
    public class ButtonEditSelect : ButtonEdit
    {
        /// <summary>
        /// Last DataSet accepted from the dialog or passed to ResetDisplayText; null when nothing
        /// is chosen.
        /// </summary>
        private DataSet conditionData;

        /// <summary>
        /// 新建条件选择按钮编辑框
        /// </summary>
        public ButtonEditSelect()
        {
            ButtonClick += (sender, e) => ShowSelect();
        }

        /// <summary>
        /// 选择窗体标题
        /// </summary>
        public string Caption { get; set; }

        /// <summary>
        /// 选择窗体
        /// </summary>
        public FormSelect FormSelect { get; set; }

        /// <summary>
        /// 是否单选（列表总是多选）
        /// </summary>
        public bool IsSingleSelect { get; set; }

        /// <summary>
        /// 所选条件数据集，未选为 null
        /// </summary>
        public DataSet GetData()
        {
            return conditionData;
        }

        /// <summary>
        /// 保存条件数据集并显示所选编号（逗号分隔）
        /// </summary>
        public void ResetDisplayText(DataSet ds)
        {
            conditionData = ds;
            // The key table is the first table whose name contains '$', matching the name$id$
            // naming of GetConditionData. Keys A01 and A02 display as "A01,A02"; null shows empty
            // text.
            DataTable keys = ds == null ? null : ds.Tables.Cast<DataTable>().FirstOrDefault(t => t.TableName.Contains("$"));
            Text = keys == null ? "" : string.Join(",", keys.Rows.Cast<DataRow>().Select(r => ConvertService.ConvertToString(r[0])));
        }

        private void ShowSelect()
        {
            FormSelect.Text = Caption;
            FormSelect.QueryCondition = conditionData;
            // FormSelect must be assigned before the button is used. Only OK replaces the stored
            // data, and OK with nothing checked stores null; any other result keeps the earlier
            // data.
            if (FormSelect.ShowDialog(FindForm()) == DialogResult.OK) ResetDisplayText(FormSelect.QueryControl.GetConditionData());
        }
    }
}
