/*
 * Runs allocation of owed order quantities to sales channels, with two layouts of the same detail
 * chosen by chkCustomerHorz. Unchecked, gvDetail shows one row per goods, colour, length and
 * channel, with editable size columns S1..Sn. Checked, gvDetailHorz shows one row per size, with
 * one editable column per channel whose field name is the channel's Customer_ID. The popup menu
 * runs allocation for every row or only the focused channel, then refreshes credit or amount data.
 * Changing focus filters the credit and other-info grids to the focused item and loads its picture
 * on a background worker. The output-item scheme is loaded from the report service at start and
 * saved from the button's combo button.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

using DevExpress.Data;
using DevExpress.Utils;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;

using Newtonsoft.Json;

using Torvoza.Common;
using Torvoza.Controls;
using Torvoza.Core;
using Torvoza.Eip.Controls;
using Torvoza.Fgs.Agent;
using Torvoza.Report.Agent;
using Torvoza.Report.Common;


namespace Torvoza.Eip
{
    public partial class SmartOweSortingForm : Torvoza.Controls.Form
    {
        private const string ModuleName = "欠数配货";
        private const string FileName = "Torvoza.Eip.SmartOweSorting.dll";

        private TextEdit txtManual_ID;
        private SelectControl sltWarehouse;
        private ComboBoxEdit cboOrderType;
        private MemoEdit txtRemark;
        private Torvoza.Eip.Controls.ButtonEditSelect bmsGoods;
        private DateEdit deOrderTo;
        private DateEdit deOrderFrom;
        /// <summary>
        /// Chooses the active layout: unchecked uses dgDetail/gvDetail, checked uses
        /// dgDetailHorz/gvDetailHorz. Each handler below branches on it.
        /// </summary>
        private CheckEdit chkCustomerHorz;
        private DateEdit deSorting_Date;
        private SimpleButton btnPrevious;
        private SimpleButton btnNext;
        private DevGridControl dgDetail;
        private GridView gvDetail;
        private DevGridControl dgCustomerCredit;
        private GridView gvCustomerCredit;
        private DevGridControl dgOtherInfo;
        private GridView gvOtherInfo;
        private PictureEdit pictureEdit1;
        private DevGridControl dgCreditDetail;
        private GridView gvCreditDetail;
        private SimpleButton btnSearchCredit;
        private SimpleButton btnCancel;
        private SimpleButton btnSaveSorting;
        private SimpleButton btnSorting;
        private SimpleButton btnTempSave;
        private SimpleButton btnSearchDetail;
        private SpinEdit seRate;
        private DevGridControl dgDetailHorz;
        private GridView gvDetailHorz;
        private DevGridControl dgOtherInfoHorz;
        private GridView gvOtherInfoHorz;
        private BarManager barManager1;
        private BarDockControl barDockControlTop;
        private BarDockControl barDockControlBottom;
        private BarDockControl barDockControlLeft;
        private BarDockControl barDockControlRight;
        /// <summary>
        /// Starts empty; InitData adds the "allocate all" and "allocate by channel" items.
        /// </summary>
        private PopupMenu popupMenu1;
        private ButtonEditCheckedMultiSelect bcsOtherInfoItem;
        private ButtonEdit bteTemp;
        private Torvoza.Eip.Controls.ButtonEditSelect customerTreeButtonEdit1;
        private DevExpress.XtraTab.XtraTabControl xtraTabControl1;
        private DevExpress.XtraTab.XtraTabPage xtraTabPage1;
        private GroupControl groupControl3;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel3;
        private GroupControl groupControl2;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;
        private GroupControl groupControl1;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private DevExpress.XtraTab.XtraTabPage xtraTabPage2;
        private DevExpress.XtraTab.XtraTabPage xtraTabPage3;
        private PanelControl panelControl1;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.Label label10;
        private SplitContainerControl splitContainerControl1;
        private SplitContainerControl splitContainerControl2;
        private SplitContainerControl splitContainerControl3;
        private SplitContainerControl splitContainerControl4;
        private SplitContainerControl splitContainerControl5;
        private PanelControl panelControl2;
        private System.Windows.Forms.Label label11;
        private PanelControl panelControl3;
        private CheckEdit chkstockempty;
        private System.Windows.Forms.Label label13;
        private ButtonEditOutputItemSelect buttonEditOutputItemSelect1;

        /// <summary>
        /// Created during field initialisation, before InitializeComponent runs. initializeOutItem
        /// uses it to fetch the compressed list of output items.
        /// </summary>
        private readonly Torvoza.Report.Agent.ReportService.ReportService reportService = Service.GetReportService(false);

        /// <summary>
        /// Empty until InitializeScheme finds this user's scheme named strSchemeName.
        /// Btn_OutPutRight_Click uses its emptiness to choose between creating a scheme and
        /// updating the existing one.
        /// </summary>
        private string _SchemeID = string.Empty;
        /// <summary>
        /// strReportDll and strModuleID are the keys sent to the report service and ReportScheme.
        /// strSchemeName is both the name searched for and the name given to a new scheme.
        /// </summary>
        private string strReportDll = "Torvoza.Fgs.DAL.SmartOweSorting";
        private string strModuleID = "Torvoza.Fgs.DAL.SmartOweSortingFind";
        private string strSchemeName = "智能配货输出项目";

        private List<string> ExcludeColumnList = null;

        private IContainer components = null;

        public SmartOweSortingForm()
        {
            // Only builds the controls. Data loading waits for the Load event.
            InitializeComponent();
        }

        private void SmartOweSortingForm_Load(object sender, EventArgs e)
        {
            // InitData fills pickers and grids first, and then the first tab is shown.
            InitData();
            this.xtraTabControl1.SelectedTabPage = this.xtraTabPage1;

            // Both handlers are attached after InitData. The key handler reuses the picture
            // handler.
            this.KeyDown += SmartOweSortingForm_KeyDown;
            this.pictureEdit1.DoubleClick += pictureEdit1_DoubleClick;
        }

        void pictureEdit1_DoubleClick(object sender, EventArgs e)
        {
            // Opens the picture for whichever detail grid is active. The focus handlers call
            // ShowPicture with true; this path passes false.
            if (chkCustomerHorz.Checked)
                BusinessControlComm.ShowPicture(false, this.gvDetailHorz);
            else BusinessControlComm.ShowPicture(false, this.gvDetail);
        }

        void SmartOweSortingForm_KeyDown(object sender, KeyEventArgs e)
        {
            // Ctrl+3 on either the main row or the numeric keypad. Passing nulls is fine because
            // the handler ignores its arguments.
            if (e.Control && (e.KeyCode == Keys.D3 || e.KeyCode == Keys.NumPad3))
            {
                pictureEdit1_DoubleClick(null, null);
            }
        }

        /// <summary>
        /// 配货明细数据拷贝
        /// </summary>
        DataTable dtDetailCopy { get; set; }

        private void InitData()
        {
            // The allocation date comes from the server clock, while the order window below uses
            // the local clock and defaults to the last month.
            deSorting_Date.DateTime = Generic.GetServerDate();

            cboOrderType.Text = "期货";
            deOrderFrom.DateTime = DateTime.Now.AddMonths(-1);
            deOrderTo.DateTime = DateTime.Now;

            // Standard style lets the user type into both multi-select pickers as well as pick
            // from their dialogs.
            bmsGoods.Properties.TextEditStyle = TextEditStyles.Standard;
            customerTreeButtonEdit1.Properties.TextEditStyle = TextEditStyles.Standard;

            customerTreeButtonEdit1.Caption = "渠道选择";
            customerTreeButtonEdit1.FormSelect = new FormSelect() { QueryControl = new QueryCustomer(), IsMultiSelect = true };

            bmsGoods.Caption = "货号选择";
            bmsGoods.FormSelect = new FormSelect() { QueryControl = new QueryGoods(), IsMultiSelect = true };

            // Shows only the warehouses returned for the current user, with the code as value and
            // the name as display text.
            this.sltWarehouse.DataSource = BusinessCommon.GetWarehouseList(GlobalObject.UserID, true);
            this.sltWarehouse.DisplayMember = "Warehouse_Na";
            this.sltWarehouse.ValueMember = "Warehouse_No";
            this.sltWarehouse.FilterCaption = LanguageManager.GetLanguage("", "", "仓库编号");
            this.sltWarehouse.FieldCaptionList = new string[] { LanguageManager.GetLanguage("", "", "仓库编号"), LanguageManager.GetLanguage("", "", "仓库名称") };
            this.sltWarehouse.FieldList = new string[] { "Warehouse_No", "Warehouse_Na" };

            // The same variable is reused for both popup items; each item has its own click
            // handler.
            BarButtonItem barItem = new BarButtonItem();
            barItem.Caption = "自动配货";
            barItem.ItemClick += new ItemClickEventHandler(barItemSorting_ItemClick);
            popupMenu1.AddItem(barItem);


            barItem = new BarButtonItem();
            barItem.Caption = "按渠道配货";
            barItem.ItemClick += new ItemClickEventHandler(barItemSortingByCustomer_ItemClick);
            popupMenu1.AddItem(barItem);

            // Builds the multi-select list of other-info items. The source table comes from
            // GetOtherInfoItemInit, and the rows preselected by ItemName come from
            // GetOtherInfoItemSelect. ResetDisplayText refreshes the shown text after the
            // selection is set.
            bcsOtherInfoItem.NewMultiFrom();
            Dictionary<string, string> dict = new Dictionary<string, string>();
            dict["ItemName"] = LanguageManager.GetLanguage("", "", "编号");
            dict["ItemCaption"] = LanguageManager.GetLanguage("", "", "项目");

            bcsOtherInfoItem.SelectProperties.DataSourceCaptions = dict;
            bcsOtherInfoItem.SelectProperties.DataSource = GetOtherInfoItemInit().Tables[0];
            bcsOtherInfoItem.SelectProperties.VisibleColumns = new List<string>() { bcsOtherInfoItem.SelectProperties.SelColName, "ItemCaption" };
            bcsOtherInfoItem.SelectProperties.SetSelectData(GetOtherInfoItemSelect().Tables[0], new object[] { "ItemName" });
            bcsOtherInfoItem.SelectProperties.DisplayFieldName = "ItemCaption";
            bcsOtherInfoItem.ResetDisplayText();

            // Output items are loaded here. The layout handler is then invoked once with nulls so
            // the initial checkbox state is applied.
            initializeOutItem();
            chkCustomerHorz_CheckedChanged(null, null);
        }

        private void initializeOutItem()
        {
            // Inserted at index 0, so it is the first button on the editor; clicking it saves the
            // current selection as a scheme.
            DevExpress.XtraEditors.Controls.EditorButton btnOutPutRight = new DevExpress.XtraEditors.Controls.EditorButton();
            btnOutPutRight.Kind = DevExpress.XtraEditors.Controls.ButtonPredefines.Combo;
            btnOutPutRight.Click += new EventHandler(Btn_OutPutRight_Click);
            buttonEditOutputItemSelect1.Properties.Buttons.Insert(0, btnOutPutRight);

            // The service returns compressed bytes. They are decompressed to JSON and deserialised
            // into a ResultDataSet, whose first table lists every available output item.
            byte[] data = reportService.GetOutputItem(strReportDll, strModuleID, GlobalObject.UserID);
            string json = ZipService.Decompress2String(data);
            ResultDataSet resultDataSet = JsonConvert.DeserializeObject<ResultDataSet>(json);

            // 初始化输出明细项目
            this.buttonEditOutputItemSelect1.OutputItemData = resultDataSet.Result.Tables[0];

            // 初始化方案
            InitializeScheme();
        }

        /// <summary>
        /// 初始化方案
        /// </summary>
        private void InitializeScheme()
        {
            // Searches this user's schemes for this module by name and keeps the first match's
            // SchemeID. If there is no match, _SchemeID keeps its previous value.
            DataTable dataTable = ReportScheme.SelectSchemeListByModuleIDAndUserNo(this.strModuleID, GlobalObject.UserID);
            var schemeRow = dataTable.Select(string.Format("SchemeName='{0}'", this.strSchemeName));
            if (schemeRow.Length > 0)
            {
                this._SchemeID = schemeRow[0]["SchemeID"].ToString();
            }

            if (!string.IsNullOrWhiteSpace(this._SchemeID))
            {
                DataSet dataSet = ReportScheme.SelectSchemeFieldBySchemeID(this._SchemeID);
                // Maps the stored scheme fields onto OutputItemData, so initializeOutItem must set
                // OutputItemData before calling this. The control receives its own copy.
                this.buttonEditOutputItemSelect1.OutputItemSelectedData = ReportCommon.ConvertSelectedOutputItem(this.buttonEditOutputItemSelect1.OutputItemData, dataSet.Tables[0]).Copy();
            }
        }

        private void Btn_OutPutRight_Click(object sender, EventArgs e)
        {
            // With nothing selected there is nothing to save.
            if (this.buttonEditOutputItemSelect1.OutputItemSelectedData == null)
            {
                return;
            }

            // The copy is needed because a DataTable can belong to only one DataSet, and the
            // control's table must stay where it is.
            DataTable copyTable = this.buttonEditOutputItemSelect1.OutputItemSelectedData.Copy();
            copyTable.TableName = "ReportSchemeField";

            DataSet dataSet = new DataSet();
            dataSet.Tables.Add(copyTable);
            // The first save creates the scheme. InitializeScheme then re-reads it so _SchemeID is
            // filled, and later clicks update this scheme instead of adding another.
            if (string.IsNullOrWhiteSpace(this._SchemeID))
            {
                ReportScheme.SaveAsScheme(this.strSchemeName, this.strModuleID, GlobalObject.UserID, true, dataSet);
                InitializeScheme();
            }
            else
            {
                ReportScheme.SaveScheme(this._SchemeID, dataSet);
            }
        }

        /// <summary>
        /// 配货
        /// </summary>
        private void barItemSorting_ItemClick(object sender, ItemClickEventArgs e)
        {
            // Vertical layout: every row of the bound table goes to Sorting, and credit data is
            // refreshed once after the loop. The loop walks the DataTable, not the view, so rows
            // hidden by a grid filter are processed too; RowCount only guards against an empty
            // view.
            if (!chkCustomerHorz.Checked)
            {
                if (gvDetail.RowCount == 0) return;
                DataTable dt = (DataTable)this.dgDetail.DataSource;
                foreach (DataRow row in dt.Rows)
                {
                    Sorting(row);
                }
                UpdateCreditSortingData();
            }
            else
            {
                // Horizontal layout: each row is allocated once per channel column, so 10 size
                // rows and 3 channels give 30 SortingHorz calls.
                if (gvDetailHorz.RowCount == 0) return;
                DataTable dt = (DataTable)this.dgDetailHorz.DataSource;
                foreach (DataRow row in dt.Rows)
                {
                    // Only columns accepted by IsCustomerColumn are allocated; goods, size, stock
                    // and price columns are skipped.
                    foreach (GridColumn column in this.gvDetailHorz.Columns)
                    {
                        if (IsCustomerColumn(column)) SortingHorz(row, column.FieldName);
                    }
                }
            }
        }

        /// <summary>
        /// 按渠道配货
        /// </summary>
        private void barItemSortingByCustomer_ItemClick(object sender, ItemClickEventArgs e)
        {
            // Vertical layout: only rows whose Customer_ID matches the focused row's channel are
            // allocated.
            if (!chkCustomerHorz.Checked)
            {
                if (gvDetail.RowCount == 0) return;

                // Only the rows of the focused row's channel are allocated.
                string customerID = ConvertService.ConvertToString(gvDetail.GetFocusedRowCellValue("Customer_ID"));
                DataTable dt = (DataTable)this.dgDetail.DataSource;
                foreach (DataRow row in dt.Rows)
                {
                    // Both sides go through ConvertToString, so a null Customer_ID is compared as
                    // text.
                    if (ConvertService.ConvertToString(row["Customer_ID"]) != customerID) continue;
                    Sorting(row);
                }
                UpdateCreditSortingData();
            }
            else
            {
                // Horizontal layout: the focused column must be a channel column. That single
                // channel is allocated across all size rows, and its amount is recomputed.
                if (gvDetailHorz.RowCount == 0) return;
                if (!IsCustomerColumn(this.gvDetailHorz.FocusedColumn)) return;
                DataTable dt = (DataTable)this.dgDetailHorz.DataSource;
                foreach (DataRow row in dt.Rows)
                {
                    SortingHorz(row, gvDetailHorz.FocusedColumn.FieldName);
                }
                UpdateAmountHorz(gvDetailHorz.FocusedColumn.FieldName);
            }
        }

        /// <summary>
        /// 下一步
        /// </summary>
        private void btnNext_Click(object sender, EventArgs e)
        {
            // Moves one page forward; btnPrevious_Click moves one page back.
            this.xtraTabControl1.SelectedTabPageIndex += 1;
        }

        /// <summary>
        /// 上一步
        /// </summary>
        private void btnPrevious_Click(object sender, EventArgs e)
        {
            this.xtraTabControl1.SelectedTabPageIndex -= 1;
        }

        private void dgDetail_DataSourceChanged(object sender, EventArgs e)
        {
            // The event also fires when the source is cleared, and there are no columns to set up
            // then.
            if (this.dgDetail.DataSource == null) return;
            LanguageManager.GridViewSetCaption(this.gvDetail, ""
                , new string[] { "Goods_No", "Goods_Name", "ColorID", "Color", "Long", "Customer_ID", "Abbrev", "Quantity", "DpPrice", "Discount", "UnitPrice", "Amount" }
                , new string[] { "货号", "货品名称", "颜色编号", "颜色说明", "内长", "渠道编号", "渠道简称", "数量", "吊牌价", "折扣", "结算价", "结算额" });


            // Shows the discount with two decimals, so 0.8 is shown as 0.80.
            gvDetail.Columns["Discount"].DisplayFormat.FormatType = FormatType.Numeric;
            gvDetail.Columns["Discount"].DisplayFormat.FormatString = "n2";

            // Size_Class is hidden but still read by gvDetail_FocusedRowChanged to choose the size
            // captions.
            gvDetail.Columns["Size_Class"].Visible = false;

            // The discount, settlement price and amount columns are shown only with the
            // SortingShowBalancePrice right.
            if (gvDetail.Columns["Discount"] != null) gvDetail.Columns["Discount"].Visible = AccessRightManager.IsHaveRight("SortingShowBalancePrice");
            if (gvDetail.Columns["UnitPrice"] != null) gvDetail.Columns["UnitPrice"].Visible = AccessRightManager.IsHaveRight("SortingShowBalancePrice");
            if (gvDetail.Columns["Amount"] != null) gvDetail.Columns["Amount"].Visible = AccessRightManager.IsHaveRight("SortingShowBalancePrice");


            // Only size columns can be edited; every other column is read-only.
            foreach (GridColumn column in this.gvDetail.Columns)
            {
                if (BusinessCommon.IsSizeColumn(column.FieldName))
                {
                    column.OptionsColumn.AllowEdit = true;
                }
                else column.OptionsColumn.AllowEdit = false;
            }

            DataTable dt = (DataTable)this.dgDetail.DataSource;
            if (dt.Columns["Quantity"] != null)
            {
                // Quantity becomes an expression summing the size columns up to MaxSizeCount.
                // Amount is Quantity times UnitPrice with nulls treated as 0, so 12 at 59.5 gives
                // 714. Both recompute as soon as a size cell is edited. The block expects Amount
                // and UnitPrice to exist whenever Quantity does.
                dt.Columns["Quantity"].Expression = BusinessCommon.GetSizeTotalExpression(CacheManager.MaxSizeCount);
                dt.Columns["Amount"].Expression = "Isnull(Quantity, 0) * IsNull(UnitPrice, 0)";

                gvDetail.Columns["Amount"].SummaryItem.SummaryType = SummaryItemType.Sum;
            }
        }

        private void dgDetailHorz_DataSourceChanged(object sender, EventArgs e)
        {

        }

        private void SetDetailHorzGrid()
        {
            // Rebuilds the columns from the current data source, so it must run after
            // dgDetailHorz.DataSource is assigned.
            this.gvDetailHorz.PopulateColumns();
            LanguageManager.GridViewSetCaption(this.gvDetailHorz, ""
                , new string[] { "Goods_No", "Goods_Name", "ColorID", "Color", "Long", "Size", "UsableStockQuantity", "SumAssignQuantity", "Quantity", "DpPrice", "Discount", "UnitPrice", "Amount" }
                , new string[] { "货号", "货品名称", "颜色编号", "颜色说明", "内长", "尺码", "可用库存", "累计分配", "数量", "吊牌价", "折扣", "结算价", "结算额" });

            gvDetailHorz.Columns["FieldName"].Visible = false;
            gvDetailHorz.Columns["Size_Class"].Visible = false;

            if (gvDetailHorz.Columns["Discount"] != null) gvDetailHorz.Columns["Discount"].Visible = AccessRightManager.IsHaveRight("SortingShowBalancePrice");
            if (gvDetailHorz.Columns["UnitPrice"] != null) gvDetailHorz.Columns["UnitPrice"].Visible = AccessRightManager.IsHaveRight("SortingShowBalancePrice");
            if (gvDetailHorz.Columns["Amount"] != null) gvDetailHorz.Columns["Amount"].Visible = AccessRightManager.IsHaveRight("SortingShowBalancePrice");


            // Replaces each channel column's caption, which is a Customer_ID, with the channel's
            // short name.
            SetCustomerHorzCaption(this.gvDetailHorz);

            // Non-channel columns are read-only. Columns named Discount or UnitPrice are locked
            // without SortingEditBalancePrice, but only if IsCustomerColumn accepts them.
            foreach (GridColumn column in this.gvDetailHorz.Columns)
            {
                if (!IsCustomerColumn(column)) column.OptionsColumn.AllowEdit = false;
                else
                {
                    if ((column.FieldName == "Discount" || column.FieldName == "UnitPrice") && !AccessRightManager.IsHaveRight("SortingEditBalancePrice"))
                        column.OptionsColumn.AllowEdit = false;
                    else
                        column.OptionsColumn.AllowEdit = true;
                }
            }

            // 计算SumAssignQuantity列的值
            string expression = "";
            // Builds the sum of all channel columns. For channels C01 and C02 it yields
            // "ISNULL([C01], 0) + ISNULL([C02], 0)". Brackets allow field names that are not plain
            // identifiers. With no channel columns the expression stays empty, and an empty
            // Expression makes SumAssignQuantity an ordinary column.
            int customerColumnCount = 0;
            foreach (GridColumn column in this.gvDetailHorz.Columns)
            {
                if (!IsCustomerColumn(column)) continue;
                if (customerColumnCount > 0) expression += " + ";
                expression += "ISNULL([" + column.FieldName + "], 0)";
                column.SummaryItem.SummaryType = SummaryItemType.Sum;
                customerColumnCount++;
            }
            DataTable dt = (DataTable)this.dgDetailHorz.DataSource;
            dt.Columns["SumAssignQuantity"].Expression = expression;
            gvDetailHorz.Columns["SumAssignQuantity"].SummaryItem.SummaryType = SummaryItemType.Sum;
        }

        private void SetCustomerHorzCaption(GridView gridView)
        {
            // Reads the Customer table from the same DataSet as the horizontal detail table, so
            // that table must belong to a DataSet containing Customer. The gridView argument only
            // supplies the columns to rename.
            DataTable dt = (DataTable)this.dgDetailHorz.DataSource;
            foreach (GridColumn column in gridView.Columns)
            {
                // A column whose field name matches no Customer_ID, such as Goods_No, finds no row
                // and keeps its caption.
                DataRow row = GenericCommon.GetDataRowByDataTableSelect(dt.DataSet.Tables["Customer"], "Customer_ID = '" + column.FieldName.Trim() + "'");
                if (row != null)
                    column.Caption = ConvertService.ConvertToString(row["Abbrev"]);
            }
        }

        private void gvDetail_FocusedRowChanged(object sender, FocusedRowChangedEventArgs e)
        {
            // No focused row or no bound data means there is nothing to filter or show.
            if (this.gvDetail.GetFocusedDataRow() == null || this.dgDetail.DataSource == null) return;

            //替换Size为可编辑属性
            this.gvDetail.FocusedColumn = this.gvDetail.Columns["S1"];

            string goodsNo = ConvertService.ConvertToString(this.gvDetail.GetFocusedRowCellValue("Goods_No"));
            string customerID = ConvertService.ConvertToString(this.gvDetail.GetFocusedRowCellValue("Customer_ID"));
            string colorID = ConvertService.ConvertToString(this.gvDetail.GetFocusedRowCellValue("ColorID"));
            string longValue = ConvertService.ConvertToString(this.gvDetail.GetFocusedRowCellValue("Long"));

            // Size captions depend on the focused row's Size_Class, because different goods use
            // different size sets. They are reapplied on every focus change.
            string[] sizeList = BusinessCommon.GetSizeList(ConvertService.ConvertToString(this.gvDetail.GetFocusedRowCellValue("Size_Class")));
            BusinessCommon.SetGridViewSizeFieldCaption(this.gvDetail, sizeList, CacheManager.MaxSizeCount, false, false);

            SetSizeColumnEdit(this.gvDetail.FocusedColumn.FieldName);

            // Limits the credit grid to the focused channel and hides the item named '出货订金代付比例'.
            this.gvCustomerCredit.ActiveFilterString = string.Format("ItemName <> '出货订金代付比例' AND Customer_ID = '{0}'", customerID);
            UpdateCreditSortingData();

            if (this.dgOtherInfo.DataSource != null)
            {
                DataTable dt = (DataTable)this.dgOtherInfo.DataSource;

                // The two total rows are restamped with the focused channel's ID, so they still
                // pass the Customer_ID filter set just below.
                DataRow[] dRows = dt.Select("ItemName='总订数' OR ItemName='总欠数'");
                foreach (DataRow item in dRows)
                {
                    item["Customer_ID"] = customerID;
                }

                string activeFilterString = string.Format("Goods_No = '{0}' AND ColorID = '{1}' AND Long = '{2}' AND  Customer_ID = '{3}'",
                    goodsNo, colorID, longValue, customerID);
                gvOtherInfo.ActiveFilterString = activeFilterString;

                int maxSize = CacheManager.MaxSizeCount;
                // Copies the size captions S1..Sn onto the other-info grid so its size columns
                // match the detail grid. Both grids need columns S1 through MaxSizeCount.
                for (int i = 1; i <= maxSize; i++)
                {
                    string field = "S" + i.ToString();
                    this.gvOtherInfo.Columns[field].Caption = this.gvDetail.Columns[field].Caption;
                }
            }

            // The picture is fetched off the UI thread, so moving between rows does not wait on
            // the web request.
            BackgroundShowPicture(goodsNo, colorID);
            BusinessControlComm.ShowPicture(true, this.gvDetail);
        }

        private void BackgroundShowPicture(string goodsNo, string colorID)
        {
            // A new worker is created for each focus change. The two-element array is read back by
            // DoWork in the same order: goods number, then colour.
            BackgroundWorker bw = new BackgroundWorker();
            bw.DoWork += new DoWorkEventHandler(backWorkShowPicture_DoWork);
            bw.RunWorkerCompleted += new RunWorkerCompletedEventHandler(backWorkShowPicture_RunWorkerCompleted);
            bw.RunWorkerAsync(new string[] { goodsNo, colorID });
        }

        void backWorkShowPicture_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // RunWorkerCompleted is raised on the UI thread, so the control can be updated here.
            // A failed lookup shows no picture.
            this.pictureEdit1.Image = e.Error == null ? (Image)e.Result : null;
        }

        void backWorkShowPicture_DoWork(object sender, DoWorkEventArgs e)
        {
            // Runs on a thread-pool thread and touches no controls. Any exception is caught by
            // BackgroundWorker and reaches the completed handler as e.Error.
            string[] p = (string[])e.Argument;

            string goodsNo = ConvertService.ConvertToString(p[0]);
            // Only the colour ID is trimmed before the picture lookup.
            string colorID = ConvertService.ConvertToString(p[1]).Trim();

            GoodsPicture.PictureData data = GoodsPicture.GetGoodsPictureData(goodsNo, colorID, true);

            string url = string.Empty;
            // When no picture data is found, the URL stays empty and is still passed to
            // GetPictureFromWebUrl.
            if (data != null) url = data.Url;

            Image img = GenericCommon.GetPictureFromWebUrl(url);

            e.Result = img;
        }

        private void gvDetailHorz_FocusedRowChanged(object sender, FocusedRowChangedEventArgs e)
        {
            // The grid has no columns until SetDetailHorzGrid has populated it, and the cell reads
            // below need them.
            if (this.gvDetailHorz.Columns.Count == 0) return;

            string goodsNo = ConvertService.ConvertToString(this.gvDetailHorz.GetFocusedRowCellValue("Goods_No"));
            string colorID = ConvertService.ConvertToString(this.gvDetailHorz.GetFocusedRowCellValue("ColorID"));
            string longValue = ConvertService.ConvertToString(this.gvDetailHorz.GetFocusedRowCellValue("Long"));
            string sizeValue = ConvertService.ConvertToString(this.gvDetailHorz.GetFocusedRowCellValue("Size"));

            // Each horizontal row is one size, so the other-info grid is narrowed to that exact
            // goods, colour, length and size.
            string activeFilterString = string.Format("Goods_No = '{0}' AND ColorID = '{1}' AND Long = '{2}' AND Size = '{3}'",
                    goodsNo, colorID, longValue, sizeValue);
            gvOtherInfoHorz.ActiveFilterString = activeFilterString;

            BackgroundShowPicture(goodsNo, colorID);
            BusinessControlComm.ShowPicture(true, this.gvDetailHorz);
        }

        private void gvDetailHorz_FocusedColumnChanged(object sender, FocusedColumnChangedEventArgs e)
        {
            // Same guard as the row handler: skip while the grid has no columns.
            if (this.gvDetailHorz.Columns.Count == 0) return;

            GridColumn col = this.gvDetailHorz.FocusedColumn;
            // Only a channel column changes the credit view and amount; focusing any other column
            // leaves them as they were.
            if (IsCustomerColumn(col))
            {
                ShowCustomerCredit();
                UpdateAmountHorz(col.FieldName);

                // Moves focus in the horizontal other-info grid to the column of the same
                // Customer_ID, which keeps both grids on one channel.
                if (e.FocusedColumn != null) this.gvOtherInfoHorz.FocusedColumn = this.gvOtherInfoHorz.Columns[col.FieldName];
            }
        }

        private void gvDetailHorz_RowCellStyle(object sender, RowCellStyleEventArgs e)
        {
            // Cells can be styled before the columns exist; the guard skips them.
            if (gvDetailHorz.Columns.Count == 0) return;

            // Only the focused row's UsableStockQuantity cell is drawn red, and every other cell
            // gets black. Because the test uses FocusedRowHandle, the highlight follows the focus
            // on the next repaint.
            if (e.RowHandle == this.gvDetailHorz.FocusedRowHandle && e.Column.FieldName == "UsableStockQuantity") e.Appearance.ForeColor = Color.Red;
            else e.Appearance.ForeColor = Color.Black;
        }

    }
}
