// 设计器部分：智能欠数配货窗体的控件与布局
namespace Torvoza.Eip
{
    partial class SmartOweSortingForm
    {
        private System.Windows.Forms.Label label12;

        /// <summary>
        /// 设计器支持所需的方法
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.xtraTabControl1 = new DevExpress.XtraTab.XtraTabControl();
            this.xtraTabPage1 = new DevExpress.XtraTab.XtraTabPage();
            this.xtraTabPage2 = new DevExpress.XtraTab.XtraTabPage();
            this.xtraTabPage3 = new DevExpress.XtraTab.XtraTabPage();
            this.groupControl1 = new DevExpress.XtraEditors.GroupControl();
            this.groupControl2 = new DevExpress.XtraEditors.GroupControl();
            this.groupControl3 = new DevExpress.XtraEditors.GroupControl();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
            this.tableLayoutPanel3 = new System.Windows.Forms.TableLayoutPanel();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.label13 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.label7 = new System.Windows.Forms.Label();
            this.label8 = new System.Windows.Forms.Label();
            this.label9 = new System.Windows.Forms.Label();
            this.label10 = new System.Windows.Forms.Label();
            this.label11 = new System.Windows.Forms.Label();
            this.label12 = new System.Windows.Forms.Label();
            this.sltWarehouse = new Torvoza.Controls.SelectControl();
            this.deSorting_Date = new DevExpress.XtraEditors.DateEdit();
            this.txtManual_ID = new DevExpress.XtraEditors.TextEdit();
            this.txtRemark = new DevExpress.XtraEditors.MemoEdit();
            this.bteTemp = new DevExpress.XtraEditors.ButtonEdit();
            this.cboOrderType = new DevExpress.XtraEditors.ComboBoxEdit();
            this.deOrderFrom = new DevExpress.XtraEditors.DateEdit();
            this.deOrderTo = new DevExpress.XtraEditors.DateEdit();
            this.customerTreeButtonEdit1 = new Torvoza.Eip.Controls.ButtonEditSelect();
            this.bmsGoods = new Torvoza.Eip.Controls.ButtonEditSelect();
            this.chkCustomerHorz = new DevExpress.XtraEditors.CheckEdit();
            this.seRate = new DevExpress.XtraEditors.SpinEdit();
            this.chkstockempty = new DevExpress.XtraEditors.CheckEdit();
            this.bcsOtherInfoItem = new Torvoza.Controls.ButtonEditCheckedMultiSelect();
            this.buttonEditOutputItemSelect1 = new Torvoza.Controls.ButtonEditOutputItemSelect();
            this.panelControl2 = new DevExpress.XtraEditors.PanelControl();
            this.btnSearchDetail = new DevExpress.XtraEditors.SimpleButton();
            this.splitContainerControl1 = new DevExpress.XtraEditors.SplitContainerControl();
            this.splitContainerControl2 = new DevExpress.XtraEditors.SplitContainerControl();
            this.splitContainerControl3 = new DevExpress.XtraEditors.SplitContainerControl();
            this.splitContainerControl4 = new DevExpress.XtraEditors.SplitContainerControl();
            this.splitContainerControl5 = new DevExpress.XtraEditors.SplitContainerControl();
            this.dgDetail = new Torvoza.Controls.DevGridControl();
            this.gvDetail = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.dgDetailHorz = new Torvoza.Controls.DevGridControl();
            this.gvDetailHorz = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.dgOtherInfo = new Torvoza.Controls.DevGridControl();
            this.gvOtherInfo = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.dgOtherInfoHorz = new Torvoza.Controls.DevGridControl();
            this.gvOtherInfoHorz = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.dgCustomerCredit = new Torvoza.Controls.DevGridControl();
            this.gvCustomerCredit = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.panelControl3 = new DevExpress.XtraEditors.PanelControl();
            this.pictureEdit1 = new DevExpress.XtraEditors.PictureEdit();
            this.dgCreditDetail = new Torvoza.Controls.DevGridControl();
            this.gvCreditDetail = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.btnSearchCredit = new DevExpress.XtraEditors.SimpleButton();
            this.panelControl1 = new DevExpress.XtraEditors.PanelControl();
            this.btnPrevious = new DevExpress.XtraEditors.SimpleButton();
            this.btnNext = new DevExpress.XtraEditors.SimpleButton();
            this.btnTempSave = new DevExpress.XtraEditors.SimpleButton();
            this.btnSorting = new DevExpress.XtraEditors.SimpleButton();
            this.btnSaveSorting = new DevExpress.XtraEditors.SimpleButton();
            this.btnCancel = new DevExpress.XtraEditors.SimpleButton();
            this.barDockControlTop = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlBottom = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlLeft = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlRight = new DevExpress.XtraBars.BarDockControl();
            this.barManager1 = new DevExpress.XtraBars.BarManager(this.components);
            this.popupMenu1 = new DevExpress.XtraBars.PopupMenu(this.components);
            this.xtraTabControl1.SuspendLayout();
            this.SuspendLayout();
            // 
            // xtraTabControl1
            // 
            this.xtraTabControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.xtraTabControl1.Name = "xtraTabControl1";
            this.xtraTabControl1.TabPages.AddRange(new DevExpress.XtraTab.XtraTabPage[] { this.xtraTabPage1, this.xtraTabPage2, this.xtraTabPage3 });
            this.xtraTabControl1.SelectedPageChanging += this.xtraTabControl1_SelectedPageChanging;
            this.xtraTabControl1.SelectedPageChanged += this.xtraTabControl1_SelectedPageChanged;
            // 
            // xtraTabPage1
            // 
            this.xtraTabPage1.Name = "xtraTabPage1";
            this.xtraTabPage1.Text = "1.配货条件";
            this.xtraTabPage1.Controls.Add(this.groupControl3);
            this.xtraTabPage1.Controls.Add(this.groupControl2);
            this.xtraTabPage1.Controls.Add(this.groupControl1);
            // 
            // xtraTabPage2
            // 
            this.xtraTabPage2.Name = "xtraTabPage2";
            this.xtraTabPage2.Text = "2.配货明细";
            this.xtraTabPage2.Controls.Add(this.splitContainerControl1);
            this.xtraTabPage2.Controls.Add(this.panelControl2);
            // 
            // xtraTabPage3
            // 
            this.xtraTabPage3.Name = "xtraTabPage3";
            this.xtraTabPage3.Text = "3.渠道信用";
            this.xtraTabPage3.Controls.Add(this.dgCreditDetail);
            this.xtraTabPage3.Controls.Add(this.btnSearchCredit);
            // 
            // groupControl1
            // 
            this.groupControl1.Dock = System.Windows.Forms.DockStyle.Top;
            this.groupControl1.Height = 180;
            this.groupControl1.Name = "groupControl1";
            this.groupControl1.Text = "单据信息";
            this.groupControl1.Controls.Add(this.tableLayoutPanel1);
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.ColumnCount = 2;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 90F));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 320F));
            this.tableLayoutPanel1.RowCount = 5;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            this.tableLayoutPanel1.Controls.Add(this.label1, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.sltWarehouse, 1, 0);
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            this.tableLayoutPanel1.Controls.Add(this.label2, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.deSorting_Date, 1, 1);
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            this.tableLayoutPanel1.Controls.Add(this.label3, 0, 2);
            this.tableLayoutPanel1.Controls.Add(this.txtManual_ID, 1, 2);
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            this.tableLayoutPanel1.Controls.Add(this.label4, 0, 3);
            this.tableLayoutPanel1.Controls.Add(this.txtRemark, 1, 3);
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            this.tableLayoutPanel1.Controls.Add(this.label13, 0, 4);
            this.tableLayoutPanel1.Controls.Add(this.bteTemp, 1, 4);
            this.label1.Name = "label1";
            this.label1.Text = "仓库";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.label1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.sltWarehouse.Name = "sltWarehouse";
            this.sltWarehouse.Dock = System.Windows.Forms.DockStyle.Fill;
            this.label2.Name = "label2";
            this.label2.Text = "配货日期";
            this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.label2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.deSorting_Date.Name = "deSorting_Date";
            this.deSorting_Date.Dock = System.Windows.Forms.DockStyle.Fill;
            this.label3.Name = "label3";
            this.label3.Text = "手工单号";
            this.label3.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.label3.Dock = System.Windows.Forms.DockStyle.Fill;
            this.txtManual_ID.Name = "txtManual_ID";
            this.txtManual_ID.Dock = System.Windows.Forms.DockStyle.Fill;
            this.label4.Name = "label4";
            this.label4.Text = "备注";
            this.label4.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.label4.Dock = System.Windows.Forms.DockStyle.Fill;
            this.txtRemark.Name = "txtRemark";
            this.txtRemark.Dock = System.Windows.Forms.DockStyle.Fill;
            this.label13.Name = "label13";
            this.label13.Text = "临时单号";
            this.label13.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.label13.Dock = System.Windows.Forms.DockStyle.Fill;
            this.bteTemp.Name = "bteTemp";
            this.bteTemp.Dock = System.Windows.Forms.DockStyle.Fill;
            // 
            // groupControl2
            // 
            this.groupControl2.Dock = System.Windows.Forms.DockStyle.Top;
            this.groupControl2.Height = 180;
            this.groupControl2.Name = "groupControl2";
            this.groupControl2.Text = "订单条件";
            this.groupControl2.Controls.Add(this.tableLayoutPanel2);
            // 
            // tableLayoutPanel2
            // 
            this.tableLayoutPanel2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel2.Name = "tableLayoutPanel2";
            this.tableLayoutPanel2.ColumnCount = 2;
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 90F));
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 320F));
            this.tableLayoutPanel2.RowCount = 5;
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            this.tableLayoutPanel2.Controls.Add(this.label5, 0, 0);
            this.tableLayoutPanel2.Controls.Add(this.cboOrderType, 1, 0);
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            this.tableLayoutPanel2.Controls.Add(this.label6, 0, 1);
            this.tableLayoutPanel2.Controls.Add(this.deOrderFrom, 1, 1);
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            this.tableLayoutPanel2.Controls.Add(this.label7, 0, 2);
            this.tableLayoutPanel2.Controls.Add(this.deOrderTo, 1, 2);
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            this.tableLayoutPanel2.Controls.Add(this.label8, 0, 3);
            this.tableLayoutPanel2.Controls.Add(this.customerTreeButtonEdit1, 1, 3);
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            this.tableLayoutPanel2.Controls.Add(this.label9, 0, 4);
            this.tableLayoutPanel2.Controls.Add(this.bmsGoods, 1, 4);
            this.label5.Name = "label5";
            this.label5.Text = "订单类型";
            this.label5.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.label5.Dock = System.Windows.Forms.DockStyle.Fill;
            this.cboOrderType.Name = "cboOrderType";
            this.cboOrderType.Dock = System.Windows.Forms.DockStyle.Fill;
            this.label6.Name = "label6";
            this.label6.Text = "订单日期从";
            this.label6.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.label6.Dock = System.Windows.Forms.DockStyle.Fill;
            this.deOrderFrom.Name = "deOrderFrom";
            this.deOrderFrom.Dock = System.Windows.Forms.DockStyle.Fill;
            this.label7.Name = "label7";
            this.label7.Text = "订单日期到";
            this.label7.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.label7.Dock = System.Windows.Forms.DockStyle.Fill;
            this.deOrderTo.Name = "deOrderTo";
            this.deOrderTo.Dock = System.Windows.Forms.DockStyle.Fill;
            this.label8.Name = "label8";
            this.label8.Text = "渠道";
            this.label8.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.label8.Dock = System.Windows.Forms.DockStyle.Fill;
            this.customerTreeButtonEdit1.Name = "customerTreeButtonEdit1";
            this.customerTreeButtonEdit1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.label9.Name = "label9";
            this.label9.Text = "货号";
            this.label9.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.label9.Dock = System.Windows.Forms.DockStyle.Fill;
            this.bmsGoods.Name = "bmsGoods";
            this.bmsGoods.Dock = System.Windows.Forms.DockStyle.Fill;
            // 
            // groupControl3
            // 
            this.groupControl3.Dock = System.Windows.Forms.DockStyle.Top;
            this.groupControl3.Height = 180;
            this.groupControl3.Name = "groupControl3";
            this.groupControl3.Text = "配货选项";
            this.groupControl3.Controls.Add(this.tableLayoutPanel3);
            // 
            // tableLayoutPanel3
            // 
            this.tableLayoutPanel3.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel3.Name = "tableLayoutPanel3";
            this.tableLayoutPanel3.ColumnCount = 2;
            this.tableLayoutPanel3.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 90F));
            this.tableLayoutPanel3.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 320F));
            this.tableLayoutPanel3.RowCount = 5;
            this.tableLayoutPanel3.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            this.tableLayoutPanel3.Controls.Add(this.chkCustomerHorz, 1, 0);
            this.tableLayoutPanel3.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            this.tableLayoutPanel3.Controls.Add(this.label10, 0, 1);
            this.tableLayoutPanel3.Controls.Add(this.seRate, 1, 1);
            this.tableLayoutPanel3.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            this.tableLayoutPanel3.Controls.Add(this.chkstockempty, 1, 2);
            this.tableLayoutPanel3.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            this.tableLayoutPanel3.Controls.Add(this.label11, 0, 3);
            this.tableLayoutPanel3.Controls.Add(this.bcsOtherInfoItem, 1, 3);
            this.tableLayoutPanel3.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            this.tableLayoutPanel3.Controls.Add(this.label12, 0, 4);
            this.tableLayoutPanel3.Controls.Add(this.buttonEditOutputItemSelect1, 1, 4);
            this.chkCustomerHorz.Name = "chkCustomerHorz";
            this.chkCustomerHorz.Dock = System.Windows.Forms.DockStyle.Fill;
            this.label10.Name = "label10";
            this.label10.Text = "配货比例";
            this.label10.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.label10.Dock = System.Windows.Forms.DockStyle.Fill;
            this.seRate.Name = "seRate";
            this.seRate.Dock = System.Windows.Forms.DockStyle.Fill;
            this.chkstockempty.Name = "chkstockempty";
            this.chkstockempty.Dock = System.Windows.Forms.DockStyle.Fill;
            this.label11.Name = "label11";
            this.label11.Text = "其他信息";
            this.label11.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.label11.Dock = System.Windows.Forms.DockStyle.Fill;
            this.bcsOtherInfoItem.Name = "bcsOtherInfoItem";
            this.bcsOtherInfoItem.Dock = System.Windows.Forms.DockStyle.Fill;
            this.label12.Name = "label12";
            this.label12.Text = "输出项目";
            this.label12.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.label12.Dock = System.Windows.Forms.DockStyle.Fill;
            this.buttonEditOutputItemSelect1.Name = "buttonEditOutputItemSelect1";
            this.buttonEditOutputItemSelect1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.bteTemp.ButtonClick += this.bteTemp_ButtonClick;
            this.bteTemp.EditValueChanged += this.bteTemp_EditValueChanged;
            this.cboOrderType.Properties.Items.Add("期货");
            this.cboOrderType.Properties.Items.Add("现货");
            this.chkCustomerHorz.Text = "按渠道横向配货";
            this.chkCustomerHorz.CheckedChanged += this.chkCustomerHorz_CheckedChanged;
            this.chkstockempty.Text = "包含无库存货品";
            this.seRate.EditValue = 1;
            this.bcsOtherInfoItem.ButtonClick += this.bcsOtherInfoItem_ButtonClick;
            // 
            // panelControl2
            // 
            this.panelControl2.Dock = System.Windows.Forms.DockStyle.Top;
            this.panelControl2.Height = 34;
            this.panelControl2.Name = "panelControl2";
            this.panelControl2.Controls.Add(this.btnSearchDetail);
            this.btnSearchDetail.Location = new System.Drawing.Point(6, 5);
            this.btnSearchDetail.Name = "btnSearchDetail";
            this.btnSearchDetail.Size = new System.Drawing.Size(90, 24);
            this.btnSearchDetail.Text = "配货查询";
            this.btnSearchDetail.Click += this.btnSearchDetail_Click;
            // 
            // splitContainerControl1
            // 
            this.splitContainerControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainerControl1.Size = new System.Drawing.Size(990, 520);
            this.splitContainerControl1.SplitterPosition = 280;
            this.splitContainerControl1.Horizontal = false;
            this.splitContainerControl1.Name = "splitContainerControl1";
            this.splitContainerControl1.Panel1.Controls.Add(this.splitContainerControl4);
            this.splitContainerControl1.Panel2.Controls.Add(this.splitContainerControl2);
            // 
            // splitContainerControl4
            // 
            this.splitContainerControl4.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainerControl4.Horizontal = true;
            this.splitContainerControl4.Name = "splitContainerControl4";
            this.splitContainerControl4.Panel1.Controls.Add(this.dgDetail);
            this.splitContainerControl4.Panel2.Controls.Add(this.dgDetailHorz);
            // 
            // splitContainerControl2
            // 
            this.splitContainerControl2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainerControl2.Size = new System.Drawing.Size(990, 236);
            this.splitContainerControl2.SplitterPosition = 600;
            this.splitContainerControl2.Horizontal = true;
            this.splitContainerControl2.Name = "splitContainerControl2";
            this.splitContainerControl2.Panel1.Controls.Add(this.splitContainerControl5);
            this.splitContainerControl2.Panel2.Controls.Add(this.splitContainerControl3);
            // 
            // splitContainerControl5
            // 
            this.splitContainerControl5.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainerControl5.Horizontal = true;
            this.splitContainerControl5.Name = "splitContainerControl5";
            this.splitContainerControl5.Panel1.Controls.Add(this.dgOtherInfo);
            this.splitContainerControl5.Panel2.Controls.Add(this.dgOtherInfoHorz);
            // 
            // splitContainerControl3
            // 
            this.splitContainerControl3.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainerControl3.Size = new System.Drawing.Size(386, 236);
            this.splitContainerControl3.SplitterPosition = 220;
            this.splitContainerControl3.Horizontal = true;
            this.splitContainerControl3.Name = "splitContainerControl3";
            this.splitContainerControl3.Panel1.Controls.Add(this.dgCustomerCredit);
            this.splitContainerControl3.Panel2.Controls.Add(this.panelControl3);
            // 
            // dgDetail
            // 
            this.dgDetail.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dgDetail.MainView = this.gvDetail;
            this.dgDetail.Name = "dgDetail";
            this.dgDetail.DataSourceChanged += this.dgDetail_DataSourceChanged;
            // 
            // gvDetail
            // 
            this.gvDetail.Name = "gvDetail";
            this.gvDetail.OptionsView.AllowCellMerge = true;
            this.gvDetail.FocusedRowChanged += this.gvDetail_FocusedRowChanged;
            this.gvDetail.FocusedColumnChanged += this.gvDetail_FocusedColumnChanged;
            this.gvDetail.ValidatingEditor += this.gvDetail_ValidatingEditor;
            this.gvDetail.CellValueChanged += this.gvDetail_CellValueChanged;
            this.gvDetail.CustomColumnDisplayText += this.gvDetail_CustomColumnDisplayText;
            this.gvDetail.RowCellStyle += this.gvDetail_RowCellStyle;
            this.gvDetail.CellMerge += this.gvDetail_CellMerge;
            // 
            // dgDetailHorz
            // 
            this.dgDetailHorz.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dgDetailHorz.MainView = this.gvDetailHorz;
            this.dgDetailHorz.Name = "dgDetailHorz";
            this.dgDetailHorz.DataSourceChanged += this.dgDetailHorz_DataSourceChanged;
            // 
            // gvDetailHorz
            // 
            this.gvDetailHorz.Name = "gvDetailHorz";
            this.gvDetailHorz.OptionsView.AllowCellMerge = true;
            this.gvDetailHorz.FocusedRowChanged += this.gvDetailHorz_FocusedRowChanged;
            this.gvDetailHorz.FocusedColumnChanged += this.gvDetailHorz_FocusedColumnChanged;
            this.gvDetailHorz.ValidatingEditor += this.gvDetailHorz_ValidatingEditor;
            this.gvDetailHorz.CellValueChanged += this.gvDetailHorz_CellValueChanged;
            this.gvDetailHorz.CustomColumnDisplayText += this.gvDetailHorz_CustomColumnDisplayText;
            this.gvDetailHorz.RowCellStyle += this.gvDetailHorz_RowCellStyle;
            this.gvDetailHorz.CellMerge += this.gvDetailHorz_CellMerge;
            // 
            // dgOtherInfo
            // 
            this.dgOtherInfo.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dgOtherInfo.MainView = this.gvOtherInfo;
            this.dgOtherInfo.Name = "dgOtherInfo";
            this.dgOtherInfo.DataSourceChanged += this.dgOtherInfo_DataSourceChanged;
            // 
            // gvOtherInfo
            // 
            this.gvOtherInfo.Name = "gvOtherInfo";
            this.gvOtherInfo.FocusedRowChanged += this.gvOtherInfo_FocusedRowChanged;
            this.gvOtherInfo.CustomColumnDisplayText += this.gvOtherInfo_CustomColumnDisplayText;
            this.gvOtherInfo.RowCellStyle += this.gvOtherInfo_RowCellStyle;
            // 
            // dgOtherInfoHorz
            // 
            this.dgOtherInfoHorz.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dgOtherInfoHorz.MainView = this.gvOtherInfoHorz;
            this.dgOtherInfoHorz.Name = "dgOtherInfoHorz";
            this.dgOtherInfoHorz.DataSourceChanged += this.dgOtherInfoHorz_DataSourceChanged;
            // 
            // gvOtherInfoHorz
            // 
            this.gvOtherInfoHorz.Name = "gvOtherInfoHorz";
            // 
            // dgCustomerCredit
            // 
            this.dgCustomerCredit.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dgCustomerCredit.MainView = this.gvCustomerCredit;
            this.dgCustomerCredit.Name = "dgCustomerCredit";
            this.dgCustomerCredit.DataSourceChanged += this.dgCustomerCredit_DataSourceChanged;
            // 
            // gvCustomerCredit
            // 
            this.gvCustomerCredit.Name = "gvCustomerCredit";
            // 
            // panelControl3
            // 
            this.panelControl3.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelControl3.Name = "panelControl3";
            this.panelControl3.Controls.Add(this.pictureEdit1);
            this.pictureEdit1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pictureEdit1.Name = "pictureEdit1";
            // 
            // dgCreditDetail
            // 
            this.dgCreditDetail.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dgCreditDetail.MainView = this.gvCreditDetail;
            this.dgCreditDetail.Name = "dgCreditDetail";
            this.dgCreditDetail.DataSourceChanged += this.dgCreditDetail_DataSourceChanged;
            // 
            // gvCreditDetail
            // 
            this.gvCreditDetail.Name = "gvCreditDetail";
            // 
            // btnSearchCredit
            // 
            this.btnSearchCredit.Dock = System.Windows.Forms.DockStyle.Top;
            this.btnSearchCredit.Location = new System.Drawing.Point(0, 0);
            this.btnSearchCredit.Name = "btnSearchCredit";
            this.btnSearchCredit.Size = new System.Drawing.Size(90, 24);
            this.btnSearchCredit.Text = "查询";
            this.btnSearchCredit.Click += this.btnSearchCredit_Click;
            // 
            // panelControl1
            // 
            this.panelControl1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panelControl1.Height = 36;
            this.panelControl1.Name = "panelControl1";
            this.panelControl1.Controls.AddRange(new System.Windows.Forms.Control[] { this.btnPrevious, this.btnNext, this.btnTempSave, this.btnSorting, this.btnSaveSorting, this.btnCancel });
            // 
            // btnPrevious
            // 
            this.btnPrevious.Location = new System.Drawing.Point(8, 6);
            this.btnPrevious.Name = "btnPrevious";
            this.btnPrevious.Size = new System.Drawing.Size(90, 24);
            this.btnPrevious.Text = "上一步";
            this.btnPrevious.Click += this.btnPrevious_Click;
            // 
            // btnNext
            // 
            this.btnNext.Location = new System.Drawing.Point(108, 6);
            this.btnNext.Name = "btnNext";
            this.btnNext.Size = new System.Drawing.Size(90, 24);
            this.btnNext.Text = "下一步";
            this.btnNext.Click += this.btnNext_Click;
            // 
            // btnTempSave
            // 
            this.btnTempSave.Location = new System.Drawing.Point(208, 6);
            this.btnTempSave.Name = "btnTempSave";
            this.btnTempSave.Size = new System.Drawing.Size(90, 24);
            this.btnTempSave.Text = "临时保存";
            this.btnTempSave.Click += this.btnTempSave_Click;
            // 
            // btnSorting
            // 
            this.btnSorting.Location = new System.Drawing.Point(308, 6);
            this.btnSorting.Name = "btnSorting";
            this.btnSorting.Size = new System.Drawing.Size(90, 24);
            this.btnSorting.Text = "出货完成";
            this.btnSorting.Click += this.btnSorting_Click;
            // 
            // btnSaveSorting
            // 
            this.btnSaveSorting.Location = new System.Drawing.Point(408, 6);
            this.btnSaveSorting.Name = "btnSaveSorting";
            this.btnSaveSorting.Size = new System.Drawing.Size(90, 24);
            this.btnSaveSorting.Text = "保存配货";
            this.btnSaveSorting.Click += this.btnSaveSorting_Click;
            // 
            // btnCancel
            // 
            this.btnCancel.Location = new System.Drawing.Point(508, 6);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(90, 24);
            this.btnCancel.Text = "取消";
            this.btnCancel.Click += this.btnCancel_Click;
            this.btnPrevious.Enabled = false;
            // 
            // barManager1
            // 
            this.barManager1.Form = this;
            this.barDockControlTop.Dock = System.Windows.Forms.DockStyle.Top;
            this.barDockControlTop.Size = new System.Drawing.Size(0, 0);
            this.barDockControlBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.barDockControlBottom.Size = new System.Drawing.Size(0, 0);
            this.barDockControlLeft.Dock = System.Windows.Forms.DockStyle.Left;
            this.barDockControlLeft.Size = new System.Drawing.Size(0, 0);
            this.barDockControlRight.Dock = System.Windows.Forms.DockStyle.Right;
            this.barDockControlRight.Size = new System.Drawing.Size(0, 0);
            // 
            // popupMenu1
            // 
            this.popupMenu1.Manager = this.barManager1;
            // 
            // SmartOweSortingForm
            // 
            this.ClientSize = new System.Drawing.Size(1000, 660);
            this.Controls.Add(this.xtraTabControl1);
            this.Controls.Add(this.panelControl1);
            this.Controls.Add(this.barDockControlLeft);
            this.Controls.Add(this.barDockControlRight);
            this.Controls.Add(this.barDockControlBottom);
            this.Controls.Add(this.barDockControlTop);
            this.KeyPreview = true;
            this.Name = "SmartOweSortingForm";
            this.Text = "智能欠数配货";
            this.Load += this.SmartOweSortingForm_Load;
            this.FormClosing += this.SmartOweSortingForm_FormClosing;
            this.xtraTabControl1.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
