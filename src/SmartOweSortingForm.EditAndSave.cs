/*
 * Lets the user assign quantities from owed orders and save them as sorting bills, in one of two
 * grid layouts picked by chkCustomerHorz. In the vertical layout each row is one
 * goods/color/length/customer and the size columns hold quantities. In the horizontal layout each
 * customer is a column. Editor validation checks each typed quantity against owed quantity and
 * usable stock, and in the vertical layout it also updates the stock and owe rows in the
 * other-info grid as it goes, working from the dtDetailCopy snapshot. Saving posts the open
 * editor, keeps only rows with nonzero totals, runs the quantity and per-customer credit checks,
 * adds accounting data and calls the server save. It then offers to open the new bills and
 * disposes the form.
 */
using System;
using System.Windows.Forms;

namespace Torvoza.Eip
{
    public partial class SmartOweSortingForm
    {
        private void btnSearchCredit_Click(object sender, EventArgs e)
        {
            // Loads credit figures for every customer chosen in the tree editor at once and binds
            // the first returned table to the credit grid, which in turn fires the
            // DataSourceChanged handler below.
            System.Data.DataSet dsCreditInfo = Fgs.Agent.SmartSorting.GetCreditInformationForMultipleCustomer(customerTreeButtonEdit1.GetData());
            dgCreditDetail.DataSource = dsCreditInfo.Tables[0];
            Common.GenericCommon.GridViewBestFitColumns(gvCreditDetail);
        }

        private void dgCreditDetail_DataSourceChanged(object sender, EventArgs e)
        {
            // Field names and captions are paired by position, so both arrays must stay the same
            // length and in the same order; a column added to one array and not the other shifts
            // every later caption.
            LanguageManager.GridViewSetCaption(gvCreditDetail, "",
              new string[] {"Customer_ID",  "Abbrev",  "PreviousStockAmount",  "CurrentHappentAmount",  
                            "CurrentBackAmount",  "AllCustomerAccount",  "BackForWayAmount",  "CurrentSortingQt",
                            "CurrentSortingAmount",  "BackGoodsOccQt",  "BackGoodsOccAmount",  "CurDepositAmount",
                            "OccDepositAmount",  "CreditAmount",  "DepositBalanceAmount",  "CreditBalanceAmount"},
              new string[] {"渠道编号",  "渠道简称",  "上期结存",  "本期发生",  "本期回款",
                            "累计应收",  "在途回款",  "本次配货数",  "本次配货额",  "备货占用数",  "备货占用额",
                            "本单订金代付", "占用订金代付", "信用额度", "订金余额", "信用余额" });
            // This needs the credit result to include an OutAmountJzb column, because the
            // DevExpress column indexer gives null for an unknown field name.
            gvCreditDetail.Columns["OutAmountJzb"].Visible = false;
        }

        private void gvDetailHorz_ValidatingEditor(object sender, DevExpress.XtraEditors.Controls.BaseContainerValidateEditorEventArgs e)
        {
            // Only customer columns hold quantities in this layout, so edits to any other column
            // pass through unchecked.
            if (IsCustomerColumn(gvDetailHorz.FocusedColumn))
            {
                // Setting Valid to false makes the grid reject the value, and the message box
                // repeats the error text to the user.
                if (Core.ConvertService.ConvertToInt(e.Value) < 0)
                {
                    e.ErrorText = LanguageManager.GetLanguage("", "", "配货数不能为负数");
                    e.Valid = false;
                    BusinessCommon.ShowMessage(e.ErrorText, "");
                }
                else
                {
                    // The fifth placeholder gets the literal "OrderOweDetail", so the filter finds
                    // the owe row for this goods, color, length and size in the other-info table.
                    // That row carries one column per customer, named like the detail grid's
                    // customer columns.
                    String filter = String.Format("Goods_No = '{0}' AND ColorID = '{1}' AND Long = '{2}' AND Size = '{3}' AND ItemKey = '{4}'",
                      gvDetailHorz.GetFocusedRowCellValue("Goods_No")
                      , gvDetailHorz.GetFocusedRowCellValue("ColorID")
                      , gvDetailHorz.GetFocusedRowCellValue("Long")
                      , gvDetailHorz.GetFocusedRowCellValue("Size"), "OrderOweDetail");
                    //欠数量 
                    System.Data.DataRow oweRow = Common.GenericCommon.GetDataRowByDataTableSelect((System.Data.DataTable)dgOtherInfoHorz.DataSource, filter);

                    System.Data.DataTable dt = (System.Data.DataTable)dgDetailHorz.DataSource;
                    // In the horizontal layout the column field name is a Customer_ID. The customer
                    // is resolved through the Customer table. If no row matches, customerID
                    // stays empty and the option lookup below finds nothing.
                    System.Data.DataRow customerRow = Common.GenericCommon.GetDataRowByDataTableSelect(dt.DataSet.Tables["Customer"], "Customer_ID = '" + gvDetailHorz.FocusedColumn.FieldName.Trim() + "'");
                    string customerID = "";
                    if (customerRow != null)
                    {
                        customerID = Core.ConvertService.ConvertToString(customerRow["Customer_ID"]);
                    }
                    bool Cust_SortingQtNotOverOrderQt = false;
                    // The per-customer option is read from ChannelOptions. Single quotes in the ID
                    // are doubled so the ID cannot end the SQL string literal early.
                    System.Data.DataTable table = Fgs.Agent.Generic.GetTableData("ChannelOptions", "Data", " And Name='Cust_SortingQtNotOverOrderQt' " +
                                                                                  "ANd OptionType='" + "Customer" + "' " +
                                                                                      "and ChannelID='" + customerID.Replace("'", "''") + "'").Tables[0];
                    // When no option row exists, the flag stays false and the owed-quantity limit
                    // is skipped for this customer.
                    if (table != null && table.Rows.Count > 0)
                    {
                        Cust_SortingQtNotOverOrderQt = Core.ConvertService.ConvertToBool(table.Rows[0]["Data"]);
                    }
                    if (Cust_SortingQtNotOverOrderQt)
                    {

                        // The owe row is indexed by the focused column's field name, so the new
                        // value is compared with the quantity still owed to this customer. The
                        // return skips the stock check because the value is already rejected.
                        if (Core.ConvertService.ConvertToInt(e.Value) > Core.ConvertService.ConvertToInt(oweRow[gvDetailHorz.FocusedColumn.FieldName]))
                        {
                            e.ErrorText = LanguageManager.GetLanguage("", "", "配货数不能大于欠数");
                            e.Valid = false;
                            BusinessCommon.ShowMessage(e.ErrorText, "");
                            return;
                        }
                    }
      

                    //计算可用库存
                    int sumAssignQuantity = Core.ConvertService.ConvertToInt(gvDetailHorz.GetFocusedRowCellValue("SumAssignQuantity"))
                       - Core.ConvertService.ConvertToInt(gvDetailHorz.FocusedValue) + Core.ConvertService.ConvertToInt(e.Value);
                    // The row total is rebuilt with the new value swapped in for the old one. For
                    // example, SumAssignQuantity 10, an old cell value of 4 and a new value of 7
                    // give 13, which is rejected if UsableStockQuantity is 12.
                    if (sumAssignQuantity > Core.ConvertService.ConvertToInt(gvDetailHorz.GetFocusedRowCellValue("UsableStockQuantity")))
                    {
                        e.ErrorText = LanguageManager.GetLanguage("", "", "配货数不能大于可用库存");
                        e.Valid = false;
                        BusinessCommon.ShowMessage(e.ErrorText, "");
                    }
                }
            }
        }

        /// <summary>
        /// Validates a size-column edit in the vertical layout and, when the value is accepted,
        /// writes the remaining stock and remaining owed quantity back into the other-info table.
        /// Values are always worked out from dtDetailCopy, the unedited snapshot, so editing the
        /// same cell twice does not subtract twice.
        /// </summary>
        private void gvDetail_ValidatingEditor(object sender, DevExpress.XtraEditors.Controls.BaseContainerValidateEditorEventArgs e)
        {
            if (BusinessCommon.IsSizeColumn(gvDetail.FocusedColumn.FieldName))
            {
                string goodsNo = Core.ConvertService.ConvertToString(gvDetail.GetFocusedRowCellValue("Goods_No"));
                string colorID = Core.ConvertService.ConvertToString(gvDetail.GetFocusedRowCellValue("ColorID"));
                string colorLong = Core.ConvertService.ConvertToString(gvDetail.GetFocusedRowCellValue("Long"));
                string customerID = Core.ConvertService.ConvertToString(gvDetail.GetFocusedRowCellValue("Customer_ID"));

                if (Core.ConvertService.ConvertToInt(e.Value) < 0)
                {
                    e.ErrorText = LanguageManager.GetLanguage("", "", "配货数不能为负数");
                    e.Valid = false;
                    BusinessCommon.ShowMessage(e.ErrorText, "");
                }
                else
                {
                    // The usable-stock filter has no customer condition, so all customers of this
                    // goods/color/length share the same stock rows.
                    String filter = String.Format("Goods_No = '{0}' AND ColorID = '{1}' AND Long = '{2}' AND ItemKey = 'UsableStock'", goodsNo, colorID, colorLong);
                    //可用库存
                    System.Data.DataRow[] stockRows = ((System.Data.DataTable)dgOtherInfo.DataSource).Select(filter);
                    // The live stock rows and the snapshot rows come from the same filter, so the
                    // update loop below can pair them by index.
                    System.Data.DataRow[] dtCopyRow = dtDetailCopy.Select(filter);

                    //欠数量
                    filter = String.Format("Goods_No = '{0}' AND ColorID = '{1}' AND Long = '{2}' AND Customer_ID = '{3}' AND ItemKey = 'OrderOweDetail'", goodsNo, colorID, colorLong, customerID);
                    System.Data.DataRow oweRow = Common.GenericCommon.GetDataRowByDataTableSelect((System.Data.DataTable)dgOtherInfo.DataSource, filter);
                    // The live owe row is what gets updated and what the cell coloring reads. The
                    // snapshot row supplies the original owed amount, so the result does not
                    // depend on earlier edits.
                    System.Data.DataRow oweRowCopy = Common.GenericCommon.GetDataRowByDataTableSelect(dtDetailCopy, filter);


                    //计算已经配货完成的配货数
                    filter = String.Format("Goods_No = '{0}' AND ColorID = '{1}' AND Long = '{2}' AND Customer_ID <> '{3}'", goodsNo, colorID, colorLong, customerID);
                    System.Data.DataTable dt = (System.Data.DataTable)dgDetail.DataSource;
                    // This sums the focused size column over the other customers' rows for the
                    // same goods/color/length, giving what is already assigned elsewhere from the
                    // shared stock.
                    int originalQuantity = Core.ConvertService.ConvertToInt(dt.Compute(string.Format("SUM({0})", gvDetail.FocusedColumn.FieldName), filter));

                    bool Cust_SortingQtNotOverOrderQt = false;
                    System.Data.DataTable table = Fgs.Agent.Generic.GetTableData("ChannelOptions", "Data", " And Name='Cust_SortingQtNotOverOrderQt' " +
                                                                                  "ANd OptionType='" + "Customer" + "' " +
                                                                                      "and ChannelID='" + Core.ConvertService.ConvertToString(oweRow["Customer_ID"]).Replace("'", "''") + "'").Tables[0];
                    if (table != null && table.Rows.Count > 0)
                    {
                        Cust_SortingQtNotOverOrderQt = Core.ConvertService.ConvertToBool(table.Rows[0]["Data"]);
                    }
                    if (Cust_SortingQtNotOverOrderQt)
                    { 

                        // The limit uses the snapshot's owed value and not the live one, because
                        // the live value has already been reduced by this cell's previous entry.
                        if (Core.ConvertService.ConvertToInt(e.Value) > Core.ConvertService.ConvertToInt(oweRowCopy[gvDetail.FocusedColumn.FieldName]))
                        {
                            e.ErrorText = LanguageManager.GetLanguage("", "", "配货数不能大于欠数");
                            e.Valid = false;
                            BusinessCommon.ShowMessage(e.ErrorText, "");
                            return;
                        }
                    }

                    int usableStock = Core.ConvertService.ConvertToInt(dtCopyRow[0][gvDetail.FocusedColumn.FieldName]);
                    // The value must fit in the stock left after the other customers' quantities.
                    // For example, usable 20 and others 15 leave 5, so 6 is rejected and 5 is
                    // accepted. A negative remainder rejects any value, even 0.
                    if (Core.ConvertService.ConvertToInt(e.Value) > (usableStock - originalQuantity) || (usableStock - originalQuantity) < 0)
                    {
                        e.ErrorText = LanguageManager.GetLanguage("", "", "配货数不能大于可用库存");
                        e.Valid = false;
                        BusinessCommon.ShowMessage(e.ErrorText, "");
                    }
                    else
                    {
                        // Each live stock row becomes snapshot stock minus everything now
                        // assigned. With the numbers above, 20 - (5 + 15) = 0.
                        for (int i = 0; i < stockRows.Length; i++)
                        {

                            stockRows[i][gvDetail.FocusedColumn.FieldName] = Core.ConvertService.ConvertToInt(dtCopyRow[i][gvDetail.FocusedColumn.FieldName]) - (Core.ConvertService.ConvertToInt(e.Value) + originalQuantity);
                            //合计商品数量
                            int sumSizeQuantity = 0;
                            // Quantity is recomputed as the sum of columns S1 through
                            // S{MaxSizeCount}, so it stays consistent with the size cell just
                            // changed.
                            for (int j = 1; j <= CacheManager.MaxSizeCount; j++)
                            {
                                sumSizeQuantity += Core.ConvertService.ConvertToInt(stockRows[i]["S" + j.ToString()]);
                            }
                            stockRows[i]["Quantity"] = sumSizeQuantity;
                        }

                        //欠数量
                        oweRow[gvDetail.FocusedColumn.FieldName] = Core.ConvertService.ConvertToInt(oweRowCopy[gvDetail.FocusedColumn.FieldName]) - Core.ConvertService.ConvertToInt(e.Value);
                        //合计商品数量
                        int sumSizeOweQuantity = 0;
                        for (int j = 1; j <= CacheManager.MaxSizeCount; j++)
                        {
                            sumSizeOweQuantity += Core.ConvertService.ConvertToInt(oweRow["S" + j.ToString()]);
                        }
                        oweRow["Quantity"] = sumSizeOweQuantity;
                    }
                }
            }
        }

        /// <summary>
        /// Paints a size cell red when the customer has both a nonzero quantity in that cell and a
        /// positive amount still owed after the edits, which makes partly filled lines stand out.
        /// </summary>
        private void gvDetail_RowCellStyle(object sender, DevExpress.XtraGrid.Views.Grid.RowCellStyleEventArgs e)
        {
            if (BusinessCommon.IsSizeColumn(e.Column.FieldName))
            {
                System.Data.DataRow curRow = gvDetail.GetDataRow(e.RowHandle);
                string goodsNo = Core.ConvertService.ConvertToString(curRow["Goods_No"]);
                string colorID = Core.ConvertService.ConvertToString(curRow["ColorID"]);
                string colorLong = Core.ConvertService.ConvertToString(curRow["Long"]);
                string customerID = Core.ConvertService.ConvertToString(curRow["Customer_ID"]);

                String filter = String.Format("Goods_No = '{0}' AND ColorID = '{1}' AND Long = '{2}' AND Customer_ID = '{3}' AND ItemKey = 'OrderOweDetail'", goodsNo, colorID, colorLong, customerID);
                //欠数量
                System.Data.DataRow oweRow = Common.GenericCommon.GetDataRowByDataTableSelect((System.Data.DataTable)dgOtherInfo.DataSource, filter);

                // This relies on an owe row existing for every detail row, because oweRow is
                // indexed without a null check.
                if (Core.ConvertService.ConvertToInt(oweRow[e.Column.FieldName]) > 0 && Core.ConvertService.ConvertToInt(curRow[e.Column.FieldName]) > 0)
                    e.Appearance.ForeColor = System.Drawing.Color.Red;

            }
        }

        /// <summary>
        /// Both layouts follow the same sequence: commit the editor, build the save set, check
        /// quantities, check credit, add accounting data, then save. Any failed step returns early.
        /// The finally block still closes the wait dialog, and the success prompt, the log entry
        /// and Dispose are then skipped.
        /// </summary>
        private void btnSaveSorting_Click(object sender, EventArgs e)
        {

            DevExpress.Utils.WaitDialogForm wdf = null;
            string id = "";
            try
            {
                wdf = new DevExpress.Utils.WaitDialogForm() { TopMost = false };
                wdf.Caption = LanguageManager.GetLanguage("", "", "正在准备保存......");
                if (!chkCustomerHorz.Checked)
                {
                    // PostEditor pushes a value still being typed through validation and into the
                    // data table before it is read; without it the last edit would be missing from
                    // the save.
                    this.gvDetail.PostEditor();

                    System.Data.DataTable dt = (System.Data.DataTable)dgDetail.DataSource;
                    // Only rows whose Quantity is nonzero are saved. An empty result means nothing
                    // was entered, so the message asks for quantities and the save stops.
                    System.Data.DataSet saveData = GetSaveData(dt);
                    if (saveData == null || !Common.GenericCommon.IsHasRow(saveData.Tables[0]))
                    {
                        BusinessCommon.ShowMessage(LanguageManager.GetLanguage("", "", "请输入配货数量"), "");
                        return;
                    }

                    wdf.Caption = LanguageManager.GetLanguage("", "", "正在欠数和库存......");
                    if (!CheckQuantity()) return;

                    wdf.Caption = LanguageManager.GetLanguage("", "", "正在判断信用额度......");
                    if (!CheckCreditAllCustomer(saveData.Tables[0])) return;

                    System.Data.DataSet UsingCustomerSet = new System.Data.DataSet();
                    // The distinct Customer_IDs of the rows being saved are the customers the
                    // accounting data is fetched for.
                    UsingCustomerSet.Tables.Add(saveData.Tables[0].DefaultView.ToTable(true, "Customer_ID"));
                    System.Data.DataTable saleTaxData = BusinessCommon.GetAccountingDataByBatchForSorting("Sorting", sltWarehouse.Value, UsingCustomerSet.Tables[0], cboOrderType.Text);

                    saveData.Tables.Add(saleTaxData);

                    wdf.Caption = LanguageManager.GetLanguage("", "", "正在执行保存......");
                    id = Fgs.Agent.SmartOweSorting.Save(sltWarehouse.Value, deSorting_Date.DateTime, cboOrderType.Text, saveData, Common.GlobalObject.UserID, txtManual_ID.Text, txtRemark.Text);
                }
                else
                {
                    this.gvDetailHorz.PostEditor();

                    System.Data.DataTable dt = (System.Data.DataTable)dgDetailHorz.DataSource;
                    System.Data.DataSet saveData = GetSaveDataHorz(dt);
                    if (saveData == null || !Common.GenericCommon.IsHasRow(saveData.Tables[0]))
                    {
                        BusinessCommon.ShowMessage(LanguageManager.GetLanguage("", "", "请输入配货数量"), "");
                        return;
                    }

                    wdf.Caption = LanguageManager.GetLanguage("", "", "正在欠数和库存......");
                    if (!CheckQuantityHorz()) return;

                    wdf.Caption = LanguageManager.GetLanguage("", "", "正在判断信用额度......");
                    if (!CheckCreditAllCustomerHorz()) return;

                    System.Data.DataSet UsingCustomerSet = new System.Data.DataSet();
                    // In this layout the customer list is every row of the Customer table, not
                    // only the customers with nonzero quantities.
                    UsingCustomerSet.Tables.Add(dt.DataSet.Tables["Customer"].DefaultView.ToTable(true, "Customer_ID"));
                    System.Data.DataTable saleTaxData = BusinessCommon.GetAccountingDataByBatchForSorting("Sorting", sltWarehouse.Value, UsingCustomerSet.Tables[0], cboOrderType.Text);
                    saveData.Tables.Add(saleTaxData);


                    System.Data.DataSet OrderBalanceData = new System.Data.DataSet();
                    // The table is copied so that setting RowFilter and taking ToTable does not
                    // change the view bound to the grid. Only the BalancePrice and Discount rows
                    // are sent as order balance data.
                    System.Data.DataTable dtOtherInfo = ((System.Data.DataTable)dgOtherInfoHorz.DataSource).Copy();
                    dtOtherInfo.DefaultView.RowFilter = "ItemKey = 'BalancePrice' Or ItemKey = 'Discount'";
                    dtOtherInfo = dtOtherInfo.DefaultView.ToTable();
                    OrderBalanceData.Tables.Add(dtOtherInfo);

                    wdf.Caption = LanguageManager.GetLanguage("", "", "正在执行保存......");
                    id = Fgs.Agent.SmartOweSorting.SaveForCustomerHorizontal(sltWarehouse.Value, deSorting_Date.DateTime, cboOrderType.Text, UsingCustomerSet, saveData, OrderBalanceData, Common.GlobalObject.UserID, txtManual_ID.Text, txtRemark.Text);

                }
                // When a temporary sorting ID is filled in, that stored record is deleted by ID
                // once the real save has returned.
                if (!string.IsNullOrEmpty(bteTemp.Text.Trim()))
                {
                    Fgs.Agent.SmartOweSorting.DeleteByID(bteTemp.Text);
                }
            }
            finally
            {
                if (wdf != null)
                {
                    wdf.Caption = LanguageManager.GetLanguage("", "", "完成");
                    wdf.Close();
                }
            }


            // No is the default button. The returned id can hold several bill numbers separated by
            // commas.
            if (DevExpress.XtraEditors.XtraMessageBox.Show(LanguageManager.GetLanguage("", "", "成功生成配货单:" + id + "  是否定位到配货单?")
                , LanguageManager.GetLanguage("Common", "Message"), MessageBoxButtons.YesNo
                , MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
            {
                System.Data.DataTable dt = new System.Data.DataTable();
                dt.Columns.Add("SortingID", typeof(string));

                //跳转到已生成的配货单
                int count = id.Split(',').Length;
                for (int i = 0; i < count; i++)
                {
                    System.Data.DataRow row = dt.NewRow();
                    dt.Rows.Add(row);
                    row["SortingID"] = id.Split(',')[i];
                }
                BusinessCommon.OpenFormByCheckPlugin("Torvoza.Eip.SortingForm", "Torvoza.Eip.Sorting.dll", new System.Type[] { typeof(System.Data.DataTable), typeof(Common.HandleBillType) }, new object[] { dt, Common.HandleBillType.New }, this.MdiParent, false);
            }
            BusinessCommon.RecordOperateLogData(0, FileName, ModuleName, "生成配货单", "", "");
            // The form disposes itself after every completed save, whether or not the user chose
            // to open the new bills.
            this.Dispose();

        }

        /// <summary>
        /// 获取需要保存的配货单的数据源
        /// </summary>
        /// <param name="dt"></param>
        /// <returns></returns>
        private System.Data.DataSet GetSaveData(System.Data.DataTable dt)
        {
            // Returns null for a null table (nothing queried yet); callers then have nothing to save.
            if (dt == null) return null;
            // ToTable copies the filtered rows into a new table. This matters because a DataTable
            // can belong to only one DataSet, and dt may already belong to one.
            System.Data.DataView view = new System.Data.DataView(dt);
            view.RowFilter = "Quantity <> 0";
            System.Data.DataTable dTemp = view.ToTable();
            System.Data.DataSet saveDs = new System.Data.DataSet();
            saveDs.Tables.Add(dTemp);
            return saveDs;
        }

        private System.Data.DataSet GetSaveDataHorz(System.Data.DataTable dt)
        {
            if (dt == null) return null;
            System.Data.DataView view = new System.Data.DataView(dt);
            // The horizontal layout filters on the row total SumAssignQuantity, because its
            // quantities are spread over the customer columns.
            view.RowFilter = "SumAssignQuantity <> 0";
            System.Data.DataTable dTemp = view.ToTable();
            System.Data.DataSet saveDs = new System.Data.DataSet();
            saveDs.Tables.Add(dTemp);
            return saveDs;
        }

        /// <summary>
        /// 验证渠道在保存单据时的信用额度
        /// </summary>
        /// <param name="dt"></param>
        /// <returns></returns>
        private bool CheckCreditAllCustomer(System.Data.DataTable dt)
        {
            // Each distinct Customer_ID and Abbrev pair is checked once. The loop stops at the
            // first customer that fails and shows that customer's ID and abbreviation in the
            // message.
            System.Data.DataView view = new System.Data.DataView(dt);
            System.Data.DataTable dtCode = view.ToTable(true, "Customer_ID", "Abbrev");
            foreach (System.Data.DataRow dr in dtCode.Rows)
            {
                string customerId = Core.ConvertService.ConvertToString(dr["Customer_ID"]).Trim();
                string Abbrev = Core.ConvertService.ConvertToString(dr["Abbrev"]);
                if (!BillCheckCreditSave(customerId, sltWarehouse.Value))
                {
                    BusinessCommon.ShowMessage(LanguageManager.GetLanguage("", "", customerId.Trim() + "/" + Abbrev + " 渠道信用余额不足！"), "");
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Customers are the customer columns of the horizontal grid. The column caption is used as
        /// the abbreviation in the message.
        /// </summary>
        private bool CheckCreditAllCustomerHorz()
        {
            System.Data.DataTable dt = (System.Data.DataTable)dgDetailHorz.DataSource;

            foreach (DevExpress.XtraGrid.Columns.GridColumn column in this.gvDetailHorz.Columns)
            {
                if (!IsCustomerColumn(column)) continue;

                string customerId = column.FieldName;
                string Abbrev = column.Caption;


                // The field name goes in brackets because it is a customer ID and may not be a
                // valid identifier in a DataTable expression. A column whose total is zero is
                // skipped, so customers with nothing assigned are never credit-checked.
                int customerSortingQuantity = Core.ConvertService.ConvertToInt(dt.Compute(String.Format("Sum([{0}])", customerId), ""));
                if (customerSortingQuantity == 0)
                {
                    continue;
                }

                if (!BillCheckCreditSave(customerId, sltWarehouse.Value))
                {
                    BusinessCommon.ShowMessage(LanguageManager.GetLanguage("", "", customerId.Trim() + "/" + Abbrev + " 渠道信用余额不足！"), "");
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// 保存验证信用
        /// 结账金额大于信用额度
        /// </summary>
        /// <returns></returns>
        public bool BillCheckCreditSave(string customerID, string warehouseNo)
        {
            // Returns false only when the save must stop. Customers for whom IsCheck returns true,
            // and customers within credit, always pass.
            string customerType = Fgs.Agent.Customer.GetCustomerMathod(customerID);
            //非寄售 非买断
            if (!BusinessCommon.IsCheck(customerType))
            {
                if (IsOverCredit(customerID))
                {
                    // Over-credit customers first need the user's confirmation; answering No
                    // blocks the save.
                    if (DevExpress.XtraEditors.XtraMessageBox.Show(LanguageManager.GetLanguage("FormSorting", "BalanceAmountBeyondXYAmount"), LanguageManager.GetLanguage("Common", "Message"), MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk) == System.Windows.Forms.DialogResult.No)
                    {
                        return false;
                    }

                    // When the AllowSaveWhenSortingOverAbate option is "1", confirmation alone is
                    // enough. Otherwise the current user must also hold the over-credit right.
                    if (CacheManager.GetOption("AllowSaveWhenSortingOverAbate") == "1")
                    {
                        return true;
                    }
                    bool hasPower = Fgs.Agent.Right.IsHasOverCreditPower(Torvoza.Common.GlobalObject.UserID);
                    if (!hasPower)
                    {
                        BusinessCommon.ShowMessage(LanguageManager.GetLanguage("FormSorting", "NotSaveBalanceAmountBeyondXYAmount"), "");
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// 是否超过信用余额
        /// </summary>
        /// <param name="customerID"></param>
        /// <returns></returns>
        public bool IsOverCredit(string customerID)
        {
            // A registered ICredit plugin supplies the credit figures when one is found; otherwise
            // the default agent call is used. Both return ItemName/ItemValue rows.
            PluginManager.PluginManager pluginManager = new PluginManager.PluginManager();
            ICredit credit = (ICredit)pluginManager.GetPluginFunction(typeof(ICredit).Name);

            System.Data.DataSet creditInfo;
            if (credit != null)
            {
                creditInfo = credit.GetCreditInformation(customerID);
            }
            else
            {
                creditInfo = Fgs.Agent.SmartSorting.GetCreditInformation(customerID);
            }

            System.Data.DataRow dr = null;
            // The accumulated receivable and credit-limit items are looked up by ItemName, and a
            // missing item counts as 0. The customer is over credit only when receivable is
            // strictly greater than the limit, so 50000 against 50000 passes. An empty table also
            // counts as not over.
            if (Common.GenericCommon.IsHasRow(creditInfo.Tables[0]))
            {
                decimal AllCustomerAccount = 0;
                dr = Common.GenericCommon.GetDataRowByDataTableSelect(creditInfo.Tables[0], "ItemName = '累计应收'");
                if (dr != null) AllCustomerAccount = Core.ConvertService.ConvertToDecimal(dr["ItemValue"]);

                decimal CreditAmount = 0;
                dr = Common.GenericCommon.GetDataRowByDataTableSelect(creditInfo.Tables[0], "ItemName = '信用额度'");
                if (dr != null) CreditAmount = Core.ConvertService.ConvertToDecimal(dr["ItemValue"]);

                if (AllCustomerAccount > CreditAmount)
                {
                    return true;
                }

            }
            return false;
        }

        private void buttonEditCheckedMultiSelect1_Properties_ButtonClick(object sender, DevExpress.XtraEditors.Controls.ButtonPressedEventArgs e)
        {
        }

        private void bcsOtherInfoItem_ButtonClick(object sender, DevExpress.XtraEditors.Controls.ButtonPressedEventArgs e)
        {
            // The first button replaces the stored list of other-info items with the current
            // selection. Tag must hold the settings DataSet.
            if (e.Button.Index == 0)
            {
                System.Data.DataTable dt = bcsOtherInfoItem.SelectProperties.GetSelectedDataTable(true);
                if (Common.GenericCommon.IsHasRow(dt) && bcsOtherInfoItem.Tag != null)
                {
                    System.Data.DataSet ds = (System.Data.DataSet)bcsOtherInfoItem.Tag;
                    // The old rows are cleared first so the saved list matches the selection
                    // exactly. OrdLst numbers the items 1, 2, 3 … in selection order.
                    ds.Tables[0].Rows.Clear();
                    int ordLst = 1;
                    foreach (System.Data.DataRow dr in dt.Rows)
                    {
                        System.Data.DataRow newRow = ds.Tables[0].NewRow();
                        ds.Tables[0].Rows.Add(newRow);
                        newRow["UserNo"] = Common.GlobalObject.UserID;
                        newRow["ModuleName"] = "SmartOweSorting";
                        newRow["Caption"] = dr["ItemName"];
                        newRow["OrdLst"] = ordLst;
                        ordLst++;
                    }

                    Fgs.Agent.Generic.SaveOutSettingData(ds);
                }
            }
        }

        /// <summary>
        /// When focus moves to a size column, its editability is reset, and the matching
        /// usable-stock value in the other-info table is rewritten as its integer conversion.
        /// </summary>
        private void gvDetail_FocusedColumnChanged(object sender, DevExpress.XtraGrid.Views.Base.FocusedColumnChangedEventArgs e)
        {
            if (dgDetail.DataSource == null || e.FocusedColumn == null) return;

            if (BusinessCommon.IsSizeColumn(e.FocusedColumn.FieldName))
            {
                SetSizeColumnEdit(e.FocusedColumn.FieldName);

                if (dgOtherInfo.DataSource != null)
                {
                    string colorID = Core.ConvertService.ConvertToString(gvDetail.GetFocusedRowCellValue("ColorID"));
                    // The size field name is taken as the focused column's Name from its fourth
                    // character on, so this depends on how these columns are named.
                    string size = gvDetail.FocusedColumn.Name.Substring(3);
                    string longValue = Core.ConvertService.ConvertToString(gvDetail.GetFocusedRowCellValue("Long"));
                    string goodsNo = Core.ConvertService.ConvertToString(gvDetail.GetFocusedRowCellValue("Goods_No"));
                    string customerID = Core.ConvertService.ConvertToString(gvDetail.GetFocusedRowCellValue("Customer_ID"));
                    string filter = string.Format("Goods_No='{0}' And ColorID='{1}' And Long='{2}' And Customer_ID='{3}' And ItemKey='UsableStock' ", goodsNo, colorID, longValue, customerID);

                    System.Data.DataRow[] rows = ((System.Data.DataTable)dgOtherInfo.DataSource).Select(filter);
                    if (rows.Length != 0)
                    {
                        rows[0][size] = Core.ConvertService.ConvertToInt(rows[0][size]);
                    }
                }


            }
        }

        /// <summary>
        /// 根据表头字段设置单元格编辑性
        /// </summary>
        /// <param name="fieldName"></param>
        private void SetSizeColumnEdit(string fieldName)
        {
            DevExpress.XtraGrid.Columns.GridColumn column = gvDetail.Columns[fieldName];
            // A size column with a blank caption is made read-only; every captioned column is made
            // editable.
            if (string.IsNullOrEmpty(column.Caption.Trim()))
            {
                column.OptionsColumn.AllowEdit = false;
            }
            else if (column.FieldName == "Discount" && Torvoza.Eip.AccessRightManager.IsHaveRight("SortingEditBalancePrice"))
            {
                column.OptionsColumn.AllowEdit = true;
            }
            else
            {
                column.OptionsColumn.AllowEdit = true;
            }
        }

        /// <summary>
        /// 合并单元格
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void gvDetail_CellMerge(object sender, DevExpress.XtraGrid.Views.Grid.CellMergeEventArgs e)
        {
            // In a DevExpress CellMerge handler, setting Handled without setting Merge stops the
            // merge. Only the goods, color and customer identity columns therefore merge, and a
            // color cell merges with the next one only when both rows have the same Goods_No,
            // compared ignoring case.
            string fieldName = e.Column.FieldName;
            if (fieldName != "Goods_No" && fieldName != "Goods_Name" && fieldName != "ColorID" && fieldName != "Color" && fieldName != "Customer_ID" && fieldName != "Abbrev")
            {
                e.Handled = true;
            }
            else
            {
                string goodsNo1 = Core.ConvertService.ConvertToString(this.gvDetail.GetRowCellValue(e.RowHandle1, "Goods_No"));
                string goodsNo2 = Core.ConvertService.ConvertToString(this.gvDetail.GetRowCellValue(e.RowHandle2, "Goods_No"));
                if (fieldName == "ColorID" || fieldName == "Color")
                {
                    if (!goodsNo1.Equals(goodsNo2, StringComparison.OrdinalIgnoreCase))
                    {
                        e.Handled = true;
                    }
                }
            }
        }

        private void gvDetail_CustomColumnDisplayText(object sender, DevExpress.XtraGrid.Views.Base.CustomColumnDisplayTextEventArgs e)
        {
            if (BusinessCommon.IsSizeColumn(e.Column.FieldName))
            {
                // Zero quantities are shown as blank cells, so only assigned sizes are visible.
                if (Core.ConvertService.ConvertToInt(e.Value) == 0) e.DisplayText = "";
            }
        }
    }
}
