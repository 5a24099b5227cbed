/**************************************************************
 * 程序描述      : 智能欠数配货
 **************************************************************/

using DevExpress.XtraEditors;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using Torvoza.Common;
using Torvoza.Controls;
using Torvoza.Core;
using Torvoza.Eip.Controls;
using PluginManager;
using Torvoza.Fgs.Agent;
using Torvoza.Report.Agent;
using System;
using System.Data;
using System.Windows.Forms;

namespace Torvoza.Eip
{
    /// <summary>
    /// 智能欠数配货
    /// </summary>
    public partial class SmartOweSortingForm : Torvoza.Controls.Form
    {
        #region 窗体事件

        /// <summary>
        /// 组合单元格事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void gvDetailHorz_CellMerge(object sender, CellMergeEventArgs e)
        {
            string fieldName = e.Column.FieldName;
            // Only the five descriptive columns may merge. Every other column, including the
            // per-customer quantity columns, is marked handled without setting Merge, so the
            // grid's default merging of equal values does not decide it.
            if (fieldName != "Goods_No" && fieldName != "Goods_Name" &&
                fieldName != "ColorID" && fieldName != "Color" && fieldName != "Long")
            {
                e.Handled = true;
                return;
            }

            // The Goods_No and ColorID of the two adjacent rows decide below whether the dependent
            // columns may merge. Goods_No and Goods_Name are left to the grid's default merging of
            // equal values.
            string goodsNo = ConvertService.ConvertToString(gvDetailHorz.GetRowCellValue(e.RowHandle1, "Goods_No"));
            string otherGoodsNo = ConvertService.ConvertToString(gvDetailHorz.GetRowCellValue(e.RowHandle2, "Goods_No"));
            string colorID = ConvertService.ConvertToString(gvDetailHorz.GetRowCellValue(e.RowHandle1, "ColorID"));
            string otherColorID = ConvertService.ConvertToString(gvDetailHorz.GetRowCellValue(e.RowHandle2, "ColorID"));
            string lengthValue = ConvertService.ConvertToString(gvDetailHorz.GetRowCellValue(e.RowHandle1, "Long"));
            string otherLengthValue = ConvertService.ConvertToString(gvDetailHorz.GetRowCellValue(e.RowHandle2, "Long"));

            // A colour cell merges only inside one goods number, so the same colour under two
            // different goods stays as two cells. Goods numbers are compared ignoring case.
            if (fieldName == "ColorID" || fieldName == "Color")
            {
                if (!goodsNo.Equals(otherGoodsNo, StringComparison.OrdinalIgnoreCase))
                {
                    e.Handled = true;
                }
            }

            // A Long cell merges only when both the goods number and the colour match the
            // neighbouring row. For example, goods G1 in colours 01 and 02, each with length 30,
            // keep two separate length cells.
            if (fieldName == "Long")
            {
                if (!goodsNo.Equals(otherGoodsNo, StringComparison.OrdinalIgnoreCase) ||
                    !colorID.Equals(otherColorID, StringComparison.OrdinalIgnoreCase))
                {
                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// 自定义列显示
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void gvDetailHorz_CustomColumnDisplayText(object sender, CustomColumnDisplayTextEventArgs e)
        {
            // 值为0的单元格不显示0
            if (IsCustomerColumn(e.Column))
            {
                // Only the display text is blanked. The cell value stays 0 in the data, so sums
                // and saving still see the number.
                if (ConvertService.ConvertToInt(e.Value) == 0)  e.DisplayText = "";
            }
        }

        /// <summary>
        /// 检查数量
        /// </summary>
        /// <returns></returns>
        private bool CheckQuantity()
        {
            // This checks the vertical grid, where each row is one customer's line for a goods,
            // colour and length, with one column per size slot S1..Sn. It returns true only when
            // no non-zero quantity exceeds either the owed quantity or the usable stock.
            DataSet dsCurrent = ((DataTable)dgDetail.DataSource).DataSet;
            DataSet dsFilter = GetOrderFilter();

            DataSet dsCustomerID = new DataSet();
            // ToTable(true, ...) keeps distinct values only. Because it reads the DefaultView,
            // rows hidden by the view's current filter add no customer or goods to the lookup.
            dsCustomerID.Tables.Add(dsCurrent.Tables[0].DefaultView.ToTable(true, "Customer_ID"));

            DataSet dsGoodsNo = new DataSet();
            dsGoodsNo.Tables.Add(dsCurrent.Tables[0].DefaultView.ToTable(true, "Goods_No"));

            // One call fetches the owed and usable-stock figures for every customer and goods in
            // the grid, for the chosen warehouse and order filter. The loop below then looks up
            // single rows by goods, colour, length, customer and size slot.
            DataSet dsOweAndUsableStock = SmartOweSorting.GetOweAndUsableStockData(sltWarehouse.Value, dsCustomerID, dsGoodsNo, dsFilter);

            DataTable difDetail = this.CreateDiffTable();
            // Size slots run from S1 to S(MaxSizeCount). Slot i takes its size name from
            // goodsSizeList[i - 1] when a row is written to the difference table.
            int maxSizeCount = CacheManager.MaxSizeCount;
            foreach (DataRow row in dsCurrent.Tables[0].Rows)
            {
                string[] goodsSizeList = Fgs.Agent.Goods.GetGoodsSizeList(ConvertService.ConvertToString(row["Goods_No"]));
                for (int i = 1; i <= maxSizeCount; i++)
                {
                    string sizeParam = "S" + i.ToString();
                    bool diffFlag = true;
                    // The key values are written straight into quoted literals of a DataTable
                    // filter expression. FieldName in the lookup table holds the size slot name,
                    // such as "S3".
                    string filterStr = string.Format("Goods_No = '{0}' AND ColorID = '{1}' AND Long = '{2}' AND Customer_ID = '{3}' AND FieldName = '{4}'",
                        row["Goods_No"], row["ColorID"], row["Long"]
                        , row["Customer_ID"], sizeParam);

                    // The lookup runs before the zero check on the next line, so it also runs for
                    // slots whose quantity is empty.
                    DataRow rowOweAndUsable = GenericCommon.GetDataRowByDataTableSelect(dsOweAndUsableStock.Tables[0], filterStr);
                    if (ConvertService.ConvertToInt(row[sizeParam]) == 0) continue;     // 值为0，不检查数量

                    // The two limits are checked separately, and failing either one flags the
                    // slot. Example: S3 = 6 with owed 5 and stock 10 is flagged, and the
                    // difference row then shows CanSortingQty 5.
                    if (ConvertService.ConvertToInt(row[sizeParam]) > ConvertService.ConvertToInt(rowOweAndUsable["OweQt"]))
                    {
                        diffFlag = false;
                    }
                    if (ConvertService.ConvertToInt(row[sizeParam]) > ConvertService.ConvertToInt(rowOweAndUsable["UsableStockQt"]))
                    {
                        diffFlag = false;
                    }

                    // For a flagged slot, the row records the entered quantity, the owed quantity
                    // and the stock, plus the slot's size name.
                    if (!diffFlag)  this.AddDiffRow(row, difDetail, goodsSizeList[i - 1], row[sizeParam], rowOweAndUsable["OweQt"], rowOweAndUsable["UsableStockQt"]); 
                }
            }
            // Any flagged slot opens a modal list of all offending lines and makes the method
            // return false. Only a check with no flagged slots returns true.
            if (difDetail.Rows.Count > 0)
            {
                GridViewerForm v = new GridViewerForm(difDetail);
                v.Text = LanguageManager.GetLanguage(ModuleName, this.Name, "超出可配数明细");
                // CanSortingQty is not filled by AddDiffRow. It is the expression column from
                // CreateDiffTable, so the dialog shows the smaller of owed and stock.
                v.FieldListStrings = "Goods_No,Goods_Name,ColorID,Color,Long,Size,SortingQty,OwnQty,StockQty,CanSortingQty";
                v.FieldCaptionListStrings = LanguageManager.GetLanguage(ModuleName, this.Name, "货号,货品名称,颜色编号,颜色说明,内长,尺码,配货数,欠数,可用库存数,可配数");
                v.ShowDialog();
                return false;
            }
            else return true;
        }

        /// <summary>
        /// 检查数量 横向
        /// </summary>
        /// <returns></returns>
        private bool CheckQuantityHorz()
        {
            // This is the horizontal form of the check. Each grid row is one goods, colour, length
            // and size slot (row["FieldName"] holds the slot, such as "S2"), and each customer has
            // its own quantity column.
            DataSet dsCurrent = ((DataTable)dgDetailHorz.DataSource).DataSet;
            DataSet dsFilter = GetOrderFilter();

            DataSet dsCustomerID = new DataSet();
            // Customers come from the set's "Customer" table rather than from the rows.
            // ToTable(false, ...) keeps duplicate IDs if that table has any.
            dsCustomerID.Tables.Add(dsCurrent.Tables["Customer"].DefaultView.ToTable(false, "Customer_ID"));

            DataSet dsGoodsNo = new DataSet();
            dsGoodsNo.Tables.Add(dsCurrent.Tables[0].DefaultView.ToTable(true, "Goods_No"));

            DataSet dsOweAndUsableStock = SmartOweSorting.GetOweAndUsableStockData(sltWarehouse.Value, dsCustomerID, dsGoodsNo, dsFilter);

            DataTable difDetail = this.CreateDiffTable();
            foreach (DataRow row in dsCurrent.Tables[0].Rows)
            {
                // Each customer column is compared against the owe and stock figures of its own
                // customer: the column's FieldName is the Customer_ID.
                string filterStr = string.Format("Goods_No = '{0}' AND ColorID = '{1}' AND " +
                    "Long = '{2}' AND FieldName = '{3}' ", row["Goods_No"], row["ColorID"],
                    row["Long"], row["FieldName"]);

                // Every row is checked against every customer column of the grid. Non-customer
                // columns, such as the descriptive columns, are skipped by IsCustomerColumn.
                foreach (DevExpress.XtraGrid.Columns.GridColumn col in gvDetailHorz.Columns)
                {
                    if (!IsCustomerColumn(col)) continue;

                    string fieldName = col.FieldName;
                    // filterStr ends with a space so that the appended "AND Customer_ID" clause
                    // joins it correctly. Example: row G1/01/30/S2 and column C05 look up owe and
                    // stock for customer C05, slot S2.
                    DataRow rowOweAndUsable = GenericCommon.GetDataRowByDataTableSelect(dsOweAndUsableStock.Tables[0], filterStr + "AND Customer_ID = '" + fieldName + "'");
                    bool diffFlag = true;
                    // An empty or zero customer cell is not checked.
                    if (ConvertService.ConvertToInt(row[fieldName]) == 0)
                    {
                        continue;
                    }
                    if (ConvertService.ConvertToInt(row[fieldName]) > ConvertService.ConvertToInt(rowOweAndUsable["OweQt"]))
                    {
                        diffFlag = false;
                    }
                    if (ConvertService.ConvertToInt(row[fieldName]) > ConvertService.ConvertToInt(rowOweAndUsable["UsableStockQt"]))
                    {
                        diffFlag = false;
                    }
                    // Here the size name is taken from the row's own Size column, not from the
                    // goods size list used by the vertical check.
                    if (!diffFlag)  this.AddDiffRow(row, difDetail, ConvertService.ConvertToString(row["Size"]), 
                        row[fieldName], rowOweAndUsable["OweQt"], rowOweAndUsable["UsableStockQt"]);
                }
            }
            if (difDetail.Rows.Count > 0)
            {
                GridViewerForm v = new GridViewerForm(difDetail);
                v.Text = LanguageManager.GetLanguage(ModuleName, Name, "超出可配数明细");
                v.FieldListStrings = "Goods_No,Goods_Name,ColorID,Color,Long,Size,SortingQty,OwnQty,StockQty,CanSortingQty";
                v.FieldCaptionListStrings = LanguageManager.GetLanguage(ModuleName, Name, "货号,货品名称,颜色编号,颜色说明,内长,尺码,配货数,欠数,可用库存数,可配数");
                v.ShowDialog();
                return false;
            }
            else return true;
        }

        /// <summary>
        /// 添加差异行
        /// </summary>
        /// <param name="drDetail"></param>
        /// <param name="dtDiff"></param>
        /// <param name="size"></param>
        /// <param name="sortingQty"></param>
        /// <param name="ownQty"></param>
        /// <param name="stockQty"></param>
        void AddDiffRow(DataRow drDetail, DataTable dtDiff, string size, object sortingQty, object ownQty, object stockQty)
        {
            // The row is added to the table first and filled afterwards. All target columns are
            // strings, so the quantities are stored as text, and CanSortingQty is left to its
            // expression.
            DataRow row = dtDiff.NewRow();
            dtDiff.Rows.Add(row);
            row["Goods_No"] = drDetail["Goods_No"];
            row["Goods_Name"] = drDetail["Goods_Name"];
            row["ColorID"] = drDetail["ColorID"];
            row["Color"] = drDetail["Color"];
            row["Long"] = drDetail["Long"];
            row["Size"] = size;
            row["SortingQty"] = sortingQty;
            row["OwnQty"] = ownQty;
            row["StockQty"] = stockQty;
        }

        /// <summary>
        /// 差异表
        /// </summary>
        /// <returns></returns>
        private DataTable CreateDiffTable()
        {
            // Every column is typed string so that any key or quantity value can be stored as it
            // is. The expression column converts the quantities back to Int32 for its comparison.
            DataTable dt = new DataTable();
            dt.Columns.Add("Goods_No", typeof(string));
            dt.Columns.Add("Goods_Name", typeof(string));
            dt.Columns.Add("ColorID", typeof(string));
            dt.Columns.Add("Color", typeof(string));
            dt.Columns.Add("Long", typeof(string));
            dt.Columns.Add("Size", typeof(string));
            dt.Columns.Add("SortingQty", typeof(string));
            dt.Columns.Add("OwnQty", typeof(string));
            dt.Columns.Add("StockQty", typeof(string));
            // CanSortingQty is an expression column holding the smaller of owed and stock. The
            // comparison is by number, with a null counted as 0. Example: owed 5, stock 10 gives 5.
            dt.Columns.Add("CanSortingQty", typeof(string), "iif(Convert(IsNull(OwnQty,0), 'System.Int32') <= Convert(IsNull(StockQty,0), 'System.Int32'), OwnQty, StockQty)");
            return dt;
        }

        /// <summary>
        /// 显示暂存单据
        /// </summary>
        /// <param name="tempID"></param>
        private void ShowTemp(string tempID)
        {
            // This loads a saved temporary bill by its ID. When the lookup returns null, the form
            // is left unchanged.
            DataSet dsTemp = SmartOweSorting.SelectSmartSortingByID(tempID);
            if (dsTemp == null) return;

            // The header is read from the first SmartSorting row, so the loaded set must contain
            // at least one.
            DataRow rowMaster = dsTemp.Tables["SmartSorting"].Rows[0];

            sltWarehouse.SetValue(rowMaster["Warehouse_No"]);
            deSorting_Date.EditValue = rowMaster["BillDate"];
            txtManual_ID.EditValue = rowMaster["Manual_ID"];
            txtRemark.EditValue = rowMaster["Remark"];

            // These read back the two Name/Data option rows that SaveTemp writes: IsHorizontal
            // ("1" or "0") and Rate. The checkbox must be set before the detail is reloaded below,
            // because its state decides which grid is filled.
            object isHorizontal = GenericCommon.GetValueFromDataTableByKey(dsTemp.Tables["SmartSortingOptions"]
                , "Data", new object[] { "Name" }, new object[] { "IsHorizontal" });
            chkCustomerHorz.EditValue = ConvertService.ConvertToBool(isHorizontal);
            seRate.EditValue = GenericCommon.GetValueFromDataTableByKey(dsTemp.Tables["SmartSortingOptions"]
                , "Data", new object[] { "Name" }, new object[] { "Rate" });
            deOrderFrom.EditValue = rowMaster["OrderBeginDate"];
            deOrderTo.EditValue = rowMaster["OrderEndDate"];
            cboOrderType.EditValue = rowMaster["Type"];

            // 渠道
            DataSet ds = BusinessCommon.GetConditionTableToDataSet(dsTemp.Tables["CustomerCondition"]);
            // The RowFilter stays on the shared view until the goods section replaces it.
            // ToTable(false, "Data") then keeps only the saved customer IDs.
            dsTemp.Tables["SmartSortingFilter"].DefaultView.RowFilter = "FieldName = 'Customer_ID'";
            DataTable dtFilter = dsTemp.Tables["SmartSortingFilter"].DefaultView.ToTable(false, "Data");
            // This is the fallback when the saved condition table yields no "__customer__" table
            // but customer IDs were saved as filter rows. It builds a condition set by hand: a
            // "__customer__" header table with a user row and a customer_id row of ConditionType
            // 4, plus the ID list as "__customer__$customer_id$".
            if (dtFilter?.Rows.Count > 0 && (ds == null || !ds.Tables.Contains("__customer__")))
            {
                ds = new DataSet();
                DataTable dt = new DataTable("__customer__");
                dt.Columns.Add("ID");
                dt.Columns.Add("Data");
                dt.Columns.Add("ConditionType");
                dt.Columns.Add("Caption");
                dt.Rows.Add("userno", GlobalObject.UserID, 0, "");
                dt.Rows.Add("customer_id", "", 4, "渠道编号");
                ds.Tables.Add(dt);

                // The ID list is renamed from Data to Customer_ID so that the ID table's column
                // matches the field name in its table name.
                dtFilter.Columns["Data"].ColumnName = "Customer_ID";
                dtFilter.TableName = "__customer__$customer_id$";//主字段
                ds.Tables.Add(dtFilter);
            }

            // The selector is cleared and given a new multi-select query before any saved
            // selection is applied. This means a previous bill's selection does not carry over.
            customerTreeButtonEdit1.Text = "";
            customerTreeButtonEdit1.FormSelect = new FormSelect
            {
                QueryControl = new QueryCustomer(),
                IsMultiSelect = true
            };
            // A condition set that holds tables restores the displayed text, the query filter and
            // the multi-select mode. Otherwise the selector only gets its placeholder caption.
            if (ds.Tables.Count > 0)
            {
                customerTreeButtonEdit1.ResetDisplayText(ds);
                customerTreeButtonEdit1.FormSelect.QueryControl.SetFilterValue(ds);
                customerTreeButtonEdit1.FormSelect.QueryCondition = ds;
                customerTreeButtonEdit1.IsSingleSelect = false;
            }
            else
            {
                customerTreeButtonEdit1.Caption = "渠道选择";
            }

            // 货号
            DataSet dsGoodsCondition = BusinessCommon.GetConditionTableToDataSet(dsTemp.Tables["GoodsCondition"]);
            // The same restore is done for goods: saved Goods_No filter rows rebuild a "__goods__"
            // condition set when the saved goods condition did not yield one.
            dsTemp.Tables["SmartSortingFilter"].DefaultView.RowFilter = "FieldName = 'Goods_No'";
            DataTable dtFilterGoods = dsTemp.Tables["SmartSortingFilter"].DefaultView.ToTable(false, "Data");
            if (dtFilterGoods?.Rows.Count > 0 && (dsGoodsCondition == null || !dsGoodsCondition.Tables.Contains("__goods__")))
            {
                dsGoodsCondition = new DataSet();
                DataTable dt = new DataTable("__goods__");
                dt.Columns.Add("ID");
                dt.Columns.Add("Data");
                dt.Columns.Add("ConditionType");
                dt.Columns.Add("Caption");
                dt.Rows.Add("userno", GlobalObject.UserID, 0, "");
                dt.Rows.Add("goods_no", "", 4, "货号");
                dsGoodsCondition.Tables.Add(dt);

                dtFilterGoods.Columns["Data"].ColumnName = "Goods_No";
                dtFilterGoods.TableName = "__goods__$goods_no$";//主字段
                dsGoodsCondition.Tables.Add(dtFilterGoods);
            }

            bmsGoods.Text = "";
            bmsGoods.FormSelect = new FormSelect
            {
                QueryControl = new QueryGoods(),
                IsMultiSelect = true
            };
            // As with customers, the saved goods selection is restored into the display text, the
            // filter and the query condition. An empty set only sets the caption.
            if (dsGoodsCondition.Tables.Count > 0)
            {
                bmsGoods.ResetDisplayText(dsGoodsCondition);
                bmsGoods.FormSelect.QueryControl.SetFilterValue(dsGoodsCondition);
                bmsGoods.FormSelect.QueryCondition = dsGoodsCondition;
                bmsGoods.IsSingleSelect = false;
            }
            else
            {
                bmsGoods.Caption = "货号选择";
            }

            // 明细数据
            btnSearchDetail_Click(null, null);
            // The grid has just been requeried from the restored conditions. Saved quantities are
            // then written only onto rows the new query returned, and saved lines with no matching
            // grid row are dropped.
            int maxSizeCount = CacheManager.MaxSizeCount;
            if (!chkCustomerHorz.Checked)
            {
                // In the vertical layout, a saved detail row matches a grid row by goods, colour,
                // length and customer, and all size slots S1..Sn are copied across.
                DataTable dtGridSource = (DataTable)dgDetail.DataSource;
                foreach (DataRow row in dsTemp.Tables["SmartSortingDetail"].Rows)
                {
                    string filterStr = string.Format("Goods_No = '{0}' AND ColorID = '{1}' AND Long = '{2}' AND Customer_ID = '{3}' ",
                        row["Goods_No"], row["ColorID"], row["Long"], row["Customer_ID"]);
                    DataRow rowDetail = GenericCommon.GetDataRowByDataTableSelect(dtGridSource, filterStr);
                    if (rowDetail != null)
                    {
                        for (int i = 1; i <= maxSizeCount; i++)
                        {
                            string sizeParam = "S" + i.ToString();
                            rowDetail[sizeParam] = row[sizeParam];
                        }
                    }
                }
            }
            else
            {
                // In the horizontal layout, each saved slot value goes to the grid row for that
                // goods, colour, length and slot, in the column named by the trimmed Customer_ID.
                // Example: saved C01 with S2 = 3 sets column C01 to 3 on the row whose FieldName
                // is S2.
                DataTable dtGridSource = (DataTable)dgDetailHorz.DataSource;
                foreach (DataRow row in dsTemp.Tables["SmartSortingDetail"].Rows)
                {
                    for (int i = 1; i <= maxSizeCount; i++)
                    {
                        string sizeParam = "S" + i.ToString();

                        string filterStr = string.Format("Goods_No = '{0}' AND ColorID = '{1}' AND " +
                            "Long = '{2}' AND FieldName = '{3}'",row["Goods_No"], row["ColorID"], row["Long"], sizeParam);

                        DataRow rowDetail = GenericCommon.GetDataRowByDataTableSelect(dtGridSource, filterStr);
                        if (rowDetail != null)
                        {
                            rowDetail[ConvertService.ConvertToString(row["Customer_ID"]).Trim()] = row[sizeParam];
                        }
                    }
                }
            }

            // Switching to the detail page raises the page-changing and page-changed handlers.
            // Because the grid now has rows, the page-changed handler does not query it again.
            xtraTabControl1.SelectedTabPage = xtraTabPage2;
        }

        /// <summary>
        /// 增加暂存单据扩展属性行
        /// </summary>
        /// <param name="name"></param>
        /// <param name="data"></param>
        /// <param name="dt"></param>
        private void AddTempOptionRow(string name, object data, DataTable dt)
        {
            // Options are stored as one Name/Data row each. The row is attached to the table
            // before its values are set.
            DataRow row = dt.NewRow();
            dt.Rows.Add(row);
            row["Name"] = name;
            row["Data"] = data;
        }

        /// <summary>
        /// 增加多选条件
        /// </summary>
        /// <param name="dtFrom"></param>
        /// <param name="dtTo"></param>
        /// <param name="name"></param>
        private void AddMultiFilter(DataTable dtFrom, DataTable dtTo, string name)
        {
            // Each value of column name in dtFrom becomes one FieldName/Data row. This is the
            // shape ShowTemp reads back from SmartSortingFilter, where FieldName is Customer_ID or
            // Goods_No.
            foreach (DataRow row in dtFrom.Rows)
            {
                DataRow rowTo = dtTo.NewRow();
                dtTo.Rows.Add(rowTo);
                rowTo["FieldName"] = name;
                rowTo["Data"] = row[name];
            }
        }

        /// <summary>
        /// 临时保存
        /// </summary>
        void SaveTemp()
        {
            // The set returned for an empty ID supplies the tables that are filled below:
            // SmartSorting, SmartSortingOptions and SmartSortingDetail. A null result saves
            // nothing.
            DataSet dsTemp = SmartOweSorting.SelectSmartSortingByID("");
            if (dsTemp == null) return;
            // Before a query the grid of the chosen view has no detail to save.
            if ((chkCustomerHorz.Checked ? dgDetailHorz.DataSource : dgDetail.DataSource) == null) return;

            // One master row holds the header fields and the order date range. The view choice and
            // the rate go into the option rows instead.
            DataRow row = dsTemp.Tables["SmartSorting"].NewRow();
            dsTemp.Tables["SmartSorting"].Rows.Add(row);
            row["Warehouse_No"] = sltWarehouse.Value;
            row["BillDate"] = deSorting_Date.EditValue;
            row["Manual_ID"] = txtManual_ID.EditValue;
            row["Remark"] = txtRemark.EditValue;
            row["Operator"] = GlobalObject.UserID;
            AddTempOptionRow("IsHorizontal", chkCustomerHorz.Checked ? "1" : "0", dsTemp.Tables["SmartSortingOptions"]);
            AddTempOptionRow("Rate", seRate.EditValue, dsTemp.Tables["SmartSortingOptions"]);
            row["OrderBeginDate"] = deOrderFrom.EditValue;
            row["OrderEndDate"] = deOrderTo.EditValue;
            row["Type"] = cboOrderType.EditValue;
            // A condition is saved only when its selector shows text. Any condition table already
            // in the set under that name is removed first, because DataSet names must be unique.
            if (customerTreeButtonEdit1.Text != "")
            {
                DataSet dsCondition = customerTreeButtonEdit1.GetData();
                DataTable dt = BusinessCommon.GetConditionDataSetToTable(dsCondition, true);
                dt.TableName = "CustomerCondition";
                if (dsTemp.Tables.Contains("CustomerCondition"))
                {
                    dsTemp.Tables.Remove("CustomerCondition");
                }
                dsTemp.Tables.Add(dt);
            }
            if (bmsGoods.Text != "")
            {
                DataSet dsCondition = bmsGoods.GetData();
                DataTable dt = BusinessCommon.GetConditionDataSetToTable(dsCondition, true);
                dt.TableName = "GoodsCondition";
                if (dsTemp.Tables.Contains("GoodsCondition"))
                {
                    dsTemp.Tables.Remove("GoodsCondition");
                }
                dsTemp.Tables.Add(dt);
            }

            string tempID = "";
            if (!chkCustomerHorz.Checked)
            {
                // The grid's table already belongs to the grid's own DataSet, and a table can be
                // in only one DataSet, so a copy is added. The template's SmartSortingDetail is
                // removed first so that the copy can take that name.
                DataTable dtDetail = ((DataTable)dgDetail.DataSource).Copy();
                dsTemp.Tables.Remove("SmartSortingDetail");
                dtDetail.TableName = "SmartSortingDetail";
                dsTemp.Tables.Add(dtDetail);

                tempID = SmartOweSorting.SaveSmartSorting(dsTemp);
            }
            else
            {
                DataTable dtDetail = (DataTable)dgDetailHorz.DataSource;
                DataTable dtCopyDetail = dtDetail.Copy();
                dsTemp.Tables.Remove("SmartSortingDetail");
                dtCopyDetail.TableName = "SmartSortingDetail";
                dsTemp.Tables.Add(dtCopyDetail);

                // The horizontal save also sends a copy of the "Customer" table, which lists the
                // customers whose IDs name the quantity columns.
                DataSet dsCus = new DataSet();
                dsCus.Tables.Add(dtDetail.DataSet.Tables["Customer"].Copy());

                tempID = SmartOweSorting.SaveSmartSortingForCustomerHorizontal(dsTemp, dsCus);
            }

            // The message shows the temporary bill number returned by the server call for the
            // chosen layout.
            BusinessCommon.ShowMessage(string.Format(LanguageManager.GetLanguage(ModuleName, Name, "临时保存成功，临时单号为：{0}"), tempID), "");
        }

        /// <summary>
        /// 读取暂存单号
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void bteTemp_ButtonClick(object sender, DevExpress.XtraEditors.Controls.ButtonPressedEventArgs e)
        {
            DataSet tempList = SmartOweSorting.SelectSmartSortingList(GlobalObject.UserID);
            // The BillType column, when present, is removed before the list goes to the picker.
            if (tempList.Tables[0].Columns.Contains("BillType")) tempList.Tables[0].Columns.Remove("BillType");

            SelectFormEx frm = new SelectFormEx();
            frm.ModuleName = ModuleName;
            frm.FilterFieldID = "SmartSortingID";
            frm.FilterTagID = LanguageManager.GetLanguage(ModuleName, Name, "临时单");
            frm.FilterValueID = "";
            frm.FilterTable = tempList.Tables[0];
            // Captions pair with FieldList by position, with twelve entries in each list. Adding
            // or removing a field means changing both lists in step.
            frm.FieldCaptionList = new string[] { LanguageManager.GetLanguage(ModuleName, Name, "临时单")
                ,LanguageManager.GetLanguage(ModuleName,Name,"手工单号")
                ,LanguageManager.GetLanguage(ModuleName,Name,"单据日期")
                ,LanguageManager.GetLanguage(ModuleName,Name,"订单日期开始")
                ,LanguageManager.GetLanguage(ModuleName,Name,"订货日期截止")
                ,LanguageManager.GetLanguage(ModuleName,Name,"仓库编号")
                ,LanguageManager.GetLanguage(ModuleName,Name,"仓库名称"),"备注",
                "录入时间",
                "录入人",
                "录入人名称",
                "订货类型"
            };
            frm.FieldList = new string[] { "SmartSortingID", "Manual_ID", "BillDate", "OrderBeginDate", "OrderEndDate", "Warehouse_No", "Warehouse_Na", "Remark", "Input_Time",
                 "Operator", "UserName","Type"};

            // After a confirmed choice, the chosen ID is shown in the box and loaded through
            // ShowTemp.
            if (frm.ShowDialog() == DialogResult.OK)
            {
                DataRow returnRow = frm.DataRowReturn;
                bteTemp.Text = ConvertService.ConvertToString(returnRow["SmartSortingID"]);
                ShowTemp(bteTemp.Text);
            }
        }

        /// <summary>
        /// 临时保存
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnTempSave_Click(object sender, EventArgs e)
        {
            this.SaveTemp();
            // The log entry is written after SaveTemp returns, including when SaveTemp returned
            // early without saving.
            BusinessCommon.RecordOperateLogData(0, FileName, ModuleName, "临时保存", "", "");
        }

        /// <summary>
        /// 翻页
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void xtraTabControl1_SelectedPageChanged(object sender, DevExpress.XtraTab.TabPageChangedEventArgs e)
        {
            // Previous is disabled on the first page and Next is disabled on the last page.
            if (xtraTabControl1.SelectedTabPage.Equals(xtraTabPage1))
            {
                btnPrevious.Enabled = false;
                btnNext.Enabled = true;
            }
            else if (xtraTabControl1.SelectedTabPage.Equals(xtraTabPage2))
            {
                xtraTabControl1.SelectedTabPage = xtraTabPage2;

                // The active grid is queried only while it is empty. Coming back to the detail
                // page therefore keeps quantities already entered.
                if (!chkCustomerHorz.Checked)
                {
                    if (gvDetail.RowCount == 0) btnSearchDetail_Click(null, null);
                }
                else
                {
                    if (gvDetailHorz.RowCount == 0) btnSearchDetail_Click(null, null);
                }

                btnPrevious.Enabled = true;
                btnNext.Enabled = true;
            }
            else if (xtraTabControl1.SelectedTabPage.Equals(xtraTabPage3))
            {
                btnNext.Enabled = false;
                btnPrevious.Enabled = true;
            }
        }

        /// <summary>
        /// 翻页前
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void xtraTabControl1_SelectedPageChanging(object sender, DevExpress.XtraTab.TabPageChangingEventArgs e)
        {
            // Checks run only when leaving the first page. Setting e.Cancel keeps the user there
            // until a warehouse is entered and a customer selection returns data.
            if (e.PrevPage.Equals(xtraTabPage1))
            {
                if (sltWarehouse.Text.Trim() == "")
                {
                    BusinessCommon.ShowMessage(LanguageManager.GetLanguage(ModuleName, Name, "请输入仓库"), "");
                    sltWarehouse.Focus();
                    e.Cancel = true;

                    return;
                }
                if (customerTreeButtonEdit1.GetData() == null)
                {
                    BusinessCommon.ShowMessage(LanguageManager.GetLanguage(ModuleName, Name, "请选择渠道"), "");
                    customerTreeButtonEdit1.Focus();
                    e.Cancel = true;

                    return;
                }
            }
        }        

        /// <summary>
        /// 欠数配货内容
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void gvOtherInfo_RowCellStyle(object sender, RowCellStyleEventArgs e)
        {
            // Colouring applies only to the column that is focused in the detail grid. Within that
            // column, the UsableStock item row turns red when isChangeColumnColor finds an entry,
            // and every other case is set to black.
            if (dgDetail.DataSource != null)
            {
                //颜色或内长列不改变颜色
                if (e.Column.FieldName == "ColorID" || e.Column.FieldName == "Long")
                {
                    return;
                }
                //不是当前列，也不用改颜色
                if (e.Column.FieldName != gvDetail.FocusedColumn.FieldName)
                {
                    return;
                }

                if (isChangeColumnColor(e.RowHandle, e.Column.FieldName))
                {
                    DataRow drRow = gvOtherInfo.GetDataRow(e.RowHandle);
                    if (ConvertService.ConvertToString(drRow["ItemKey"]) == "UsableStock")
                        e.Appearance.ForeColor = System.Drawing.Color.Red;
                    else
                        e.Appearance.ForeColor = System.Drawing.Color.Black;
                }
                else
                    e.Appearance.ForeColor = System.Drawing.Color.Black;
            }
        }

        /// <summary>
        /// 可用库存和现有数是否改颜色
        /// </summary>
        /// <param name="rowHandle"></param>
        /// <param name="fieldName"></param>
        private bool isChangeColumnColor(int rowHandle, string fieldName)
        {
            // This reads the keys of the focused detail row, not of the row being styled. It
            // returns true when the info table has a UsableStock item for that goods, colour,
            // length and customer.
            if (dgOtherInfo.DataSource is DataTable)
            {
                DataTable dtOtherColumnInfo = dgOtherInfo.DataSource as DataTable;

                string goodsNo = ConvertService.ConvertToString(gvDetail.GetFocusedRowCellValue("Goods_No"));
                string colorId = ConvertService.ConvertToString(gvDetail.GetFocusedRowCellValue("ColorID"));
                string longData = ConvertService.ConvertToString(gvDetail.GetFocusedRowCellValue("Long"));
                string customerId = ConvertService.ConvertToString(gvDetail.GetFocusedRowCellValue("Customer_ID"));

                // The key values are written into quoted literals of the Select filter. An
                // unmatched key gives an empty array, and the method then returns false.
                DataRow[] rows = dtOtherColumnInfo.Select(string.Format("Goods_No='{0}' And ColorID='{1}' And Long='{2}' And Customer_ID='{3}' And ItemKey='UsableStock'"
                    , goodsNo, colorId, longData, customerId));
                if (rows.Length != 0)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// 自定义列显示
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void gvOtherInfo_CustomColumnDisplayText(object sender, CustomColumnDisplayTextEventArgs e)
        {
            //值为0的单元格不显示0
            if (BusinessCommon.IsSizeColumn(e.Column.FieldName))
                if (ConvertService.ConvertToInt(e.Value).Equals(0))
                    e.DisplayText = "";
        }

        private void bteTemp_EditValueChanged(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }


        #endregion
    }
}
