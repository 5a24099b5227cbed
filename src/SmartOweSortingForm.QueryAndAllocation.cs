/*
 * Loads owed-quantity allocation data and keeps per-customer credit figures in step with the
 * quantities being allocated. btnSearchDetail_Click builds a filter DataSet from the selection
 * controls and calls the SmartOweSorting agent. It then binds the result tables either to the
 * vertical grids (one detail row per customer) or to the horizontal grids (one column per
 * customer, chosen by chkCustomerHorz). Sorting and SortingHorz assign, per size, the smaller of
 * the owed quantity and the remaining usable stock, and deduct it from the owed rows in the bound
 * other-info tables. Cell edits then flow into UpdateCreditSortingData or UpdateAmountHorz, which
 * rewrite that customer's credit rows. The query must run first, because the later methods cast
 * the grids' DataSources and read dtDetailCopy and the Customer table it loads.
 */
#region Namespace

using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using PluginManager;
using Torvoza.Common;
using Torvoza.Controls;
using Torvoza.Core;
using Torvoza.Report.Agent;
using System.Drawing;
using System.Linq;

#endregion

namespace Torvoza.Eip
{
    /// <summary>
    /// 智能配货(欠数)
    /// </summary>
    public partial class SmartOweSortingForm : global::Torvoza.Controls.Form
    {
        #region 方法

        /// <summary>
        /// 显示客户信用
        /// </summary>
        private void ShowCustomerCredit()
        {
            // Acts only when the focused column of the horizontal grid is a customer column; in
            // that layout each customer column's FieldName is the customer ID.
            if (!IsCustomerColumn(gvDetailHorz.FocusedColumn)) return;
            var table = (DataTable)dgDetailHorz.DataSource;
            var customerID = gvDetailHorz.FocusedColumn.FieldName;
            // Looks the ID up in the Customer table that shares a DataSet with the horizontal
            // detail. When a row is found the ID is reread from it; otherwise the FieldName is
            // used unchanged.
            var drCustomer = GenericCommon.GetDataRowByDataTableSelect(table.DataSet.Tables["Customer"], "Customer_ID = '" + customerID + "'");
            if (drCustomer != null)
                customerID = ConvertService.ConvertToString(drCustomer["Customer_ID"]);

            // Shows only the focused customer's credit rows and hides the '出货订金代付比例' row. That
            // ratio is still read from the same table when the prepaid figure is calculated.
            gvCustomerCredit.ActiveFilterString = string.Format("ItemName <> '出货订金代付比例' AND Customer_ID = '{0}'", customerID);
        }

        /// <summary>
        /// 得到配货所用其他信息
        /// </summary>
        /// <returns>其他信息</returns>
        private DataSet GetOtherInfoItem(bool onlyGetBase)
        {
            // Builds the item list sent to the agent as otherInfoItem. UsableStock and
            // OrderOweDetail are added in both modes, and Sorting finds rows by exactly those two
            // ItemKey values.
            var tbItem = new DataTable();
            tbItem.Columns.Add("ItemName", typeof(string));
            tbItem.Columns.Add("ItemCaption", typeof(string));

            tbItem.Rows.Add(new object[] { "UsableStock", "可用" });
            tbItem.Rows.Add(new object[] { "OrderOweDetail", "欠数" });
            // The full list adds the order quantity and three price items, then merges the items
            // the user picked in bcsOtherInfoItem. Merge appends those rows into the matching
            // ItemName and ItemCaption columns.
            if (!onlyGetBase)
            {
                tbItem.Rows.Add(new object[] { "OrderDetail", "订数" });
                tbItem.Rows.Add(new object[] { "DpPrice", "吊牌价" });
                tbItem.Rows.Add(new object[] { "Discount", "折扣" });
                tbItem.Rows.Add(new object[] { "BalancePrice", "结算价" });
                var tbSelect = bcsOtherInfoItem.SelectProperties.GetSelectedDataTable(true);
                tbItem.Merge(tbSelect);
            }
            var result = GenericCommon.GetDataTableDataSet(tbItem);
            // When GetDataTableDataSet yields null, the fixed default list from
            // GetOtherInfoItemInit is returned instead.
            if (result == null) result = GetOtherInfoItemInit();
            return result;
        }

        /// <summary>
        /// 得到配货所用其他信息初始化数据
        /// </summary>
        /// <returns>初始化数据</returns>
        private DataSet GetOtherInfoItemInit()
        {
            // Default item list of eight fixed entries, using the same ItemName/ItemCaption schema
            // as GetOtherInfoItem so either can be used as the selection source.
            var result = new DataSet();
            var tbItem = new DataTable();
            result.Tables.Add(tbItem);
            tbItem.Columns.Add("ItemName", typeof(string));
            tbItem.Columns.Add("ItemCaption", typeof(string));

            tbItem.Rows.Add(new object[] { "SalesData", "销售" });
            tbItem.Rows.Add(new object[] { "StockData", "库存" });
            tbItem.Rows.Add(new object[] { "WaitDelivery", "待发" });
            tbItem.Rows.Add(new object[] { "DeliveryForWay", "在途" });
            tbItem.Rows.Add(new object[] { "FuturesNoSorting", "期货未配" });
            tbItem.Rows.Add(new object[] { "HistoryDelivery", "历史发货" });
            tbItem.Rows.Add(new object[] { "TotalOrderDetail", "总订数" });
            tbItem.Rows.Add(new object[] { "TotalOrderOweDetail", "总欠数" });
            return result;
        }

        /// <summary>
        /// 得到配货所用已选其他信息
        /// </summary>
        /// <returns>其他信息</returns>
        private DataSet GetOtherInfoItemSelect()
        {
            // Reads the user's saved "SmartOweSorting" output settings. The whole settings DataSet
            // is parked in bcsOtherInfoItem.Tag so it can be read back later, and only each row's
            // Caption is copied into the single ItemName column.
            var result = new DataSet();
            var tbItem = new DataTable();
            result.Tables.Add(tbItem);
            tbItem.Columns.Add("ItemName", typeof(string));
            var settingDetail = Fgs.Agent.Generic.SelectOutSettingData(GlobalObject.UserID, "SmartOweSorting");
            bcsOtherInfoItem.Tag = settingDetail;
            foreach (DataRow dr in settingDetail.Tables[0].Rows)
            {
                tbItem.Rows.Add(new object[] { dr["Caption"] });
            }
            return result;
        }

        /// <summary>
        /// 焦点行改变
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void gvOtherInfo_FocusedRowChanged(object sender, FocusedRowChangedEventArgs e)
        { }

        /// <summary>
        /// 其他信息数据源改变
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void dgOtherInfo_DataSourceChanged(object sender, EventArgs e)
        {
            // Runs on every rebind of the vertical other-info grid. It sets captions, best-fits
            // the grid and shows Discount with two decimals. The key columns stay in the data
            // because Sorting filters on them, but they are hidden from view.
            LanguageManager.GridViewSetCaption(gvOtherInfo, "", new string[] { "ItemName", "Quantity", "DpPrice", "Discount", "BalancePrice", "BalanceAmount" },
             new string[] { " ", "合计", "吊牌价", "折扣", "结算价", "结算额" });
            GenericCommon.GridViewBestFitColumns(gvOtherInfo);
            gvOtherInfo.Columns["Discount"].DisplayFormat.FormatType = FormatType.Numeric;
            gvOtherInfo.Columns["Discount"].DisplayFormat.FormatString = "n2";
            gvOtherInfo.Columns["ItemKey"].Visible = false;
            gvOtherInfo.Columns["Goods_No"].Visible = false;
            gvOtherInfo.Columns["ColorID"].Visible = false;
            gvOtherInfo.Columns["Long"].Visible = false;
            gvOtherInfo.Columns["Customer_ID"].Visible = false;

            // The three price columns are visible only to users holding the
            // SortingShowBalancePrice right. The null checks let a result without those columns
            // pass through.
            if (gvOtherInfo.Columns["Discount"] != null) gvOtherInfo.Columns["Discount"].Visible = AccessRightManager.IsHaveRight("SortingShowBalancePrice");
            if (gvOtherInfo.Columns["BalancePrice"] != null) gvOtherInfo.Columns["BalancePrice"].Visible = AccessRightManager.IsHaveRight("SortingShowBalancePrice");
            if (gvOtherInfo.Columns["BalanceAmount"] != null) gvOtherInfo.Columns["BalanceAmount"].Visible = AccessRightManager.IsHaveRight("SortingShowBalancePrice");
        }

        /// <summary>
        /// 横向其他信息数据源改变
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void dgOtherInfoHorz_DataSourceChanged(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// 设置横向其他信息表格
        /// </summary>
        private void SetOtherinfoHorzGrid()
        {
            // PopulateColumns rebuilds the columns from the current DataSource. This method must
            // therefore run after dgOtherInfoHorz is bound, which is the order
            // btnSearchDetail_Click uses.
            gvOtherInfoHorz.PopulateColumns();
            LanguageManager.GridViewSetCaption(gvOtherInfoHorz, "", new string[] { "ItemName", "Quantity", "DpPrice", "Discount", "BalancePrice", "BalanceAmount" },
            new string[] { " ", "合计", "吊牌价", "折扣", "结算价", "结算额" });
            gvOtherInfoHorz.Columns["ItemKey"].Visible = false;
            gvOtherInfoHorz.Columns["Goods_No"].Visible = false;
            gvOtherInfoHorz.Columns["ColorID"].Visible = false;
            gvOtherInfoHorz.Columns["Long"].Visible = false;
            gvOtherInfoHorz.Columns["Goods_Name"].Visible = false;
            gvOtherInfoHorz.Columns["Color"].Visible = false;
            gvOtherInfoHorz.Columns["Size"].Visible = false;

            if (gvOtherInfoHorz.Columns["Discount"] != null) gvOtherInfoHorz.Columns["Discount"].Visible = AccessRightManager.IsHaveRight("SortingShowBalancePrice");
            if (gvOtherInfoHorz.Columns["BalancePrice"] != null) gvOtherInfoHorz.Columns["BalancePrice"].Visible = AccessRightManager.IsHaveRight("SortingShowBalancePrice");
            if (gvOtherInfoHorz.Columns["BalanceAmount"] != null) gvOtherInfoHorz.Columns["BalanceAmount"].Visible = AccessRightManager.IsHaveRight("SortingShowBalancePrice");

            // The customer columns left visible then get their captions from
            // SetCustomerHorzCaption.
            SetCustomerHorzCaption(gvOtherInfoHorz);
        }
        /// <summary>
        /// 客户信用数据源改变
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void dgCustomerCredit_DataSourceChanged(object sender, EventArgs e)
        {
            // Customer_ID is hidden but kept, since ShowCustomerCredit's filter and both
            // credit-update methods select rows by it.
            LanguageManager.GridViewSetCaption(gvCustomerCredit, "", new string[] { "ItemName", "ItemValue" },
                     new string[] { "期初", "本期发生" });
            gvCustomerCredit.Columns["Customer_ID"].Visible = false;
        }

        /// <summary>
        /// 计算出货
        /// </summary>
        /// <param name="drDetail">出货明细行</param>
        private void Sorting(DataRow drDetail)
        {
            // The four key values read here build every lookup below. The customer's owed row
            // comes from the live bound table, so each deduction shows in the grid and carries
            // into the next call.
            var goodsNo = ConvertService.ConvertToString(drDetail["Goods_No"]);
            var customerID = ConvertService.ConvertToString(drDetail["Customer_ID"]);
            var colorID = ConvertService.ConvertToString(drDetail["ColorID"]);
            var longValue = ConvertService.ConvertToString(drDetail["Long"]);
            var table = (DataTable)dgOtherInfo.DataSource;
            //客户欠数
            var filter = string.Format("Goods_No = '{0}' AND ColorID = '{1}' AND Long = '{2}' AND Customer_ID = '{3}' AND ItemKey = 'OrderOweDetail'", goodsNo, colorID, longValue, customerID);
            var drOrderOweDetail = GenericCommon.GetDataRowByDataTableSelect(table, filter);
            //可用
            filter = string.Format("Goods_No = '{0}' AND ColorID = '{1}' AND Long = '{2}' AND Customer_ID = '{3}' AND ItemKey = 'UsableStock'", goodsNo, colorID, longValue, customerID);
            // The customer's usable row comes from dtDetailCopy, the snapshot taken at query time,
            // so it holds stock before any allocation. The live rows for the same goods, color and
            // length across all customers are the ones reduced afterwards.
            var drUsableStock = GenericCommon.GetDataRowByDataTableSelect(dtDetailCopy, filter);
            filter = string.Format("Goods_No = '{0}' AND ColorID = '{1}' AND Long = '{2}'  AND ItemKey = 'UsableStock'", goodsNo, colorID, longValue);
            var drsUsableStock = table.Select(filter);
            //款
            filter = string.Format("Goods_No = '{0}' AND ColorID = '{1}' AND Long = '{2}'", goodsNo, colorID, longValue);
            // This filter has no customer term, so the SUM below adds what the detail grid already
            // assigns to this item across every customer, including drDetail's own current value.
            var tbDetail = (DataTable)dgDetail.DataSource;
            var maxSizeCount = CacheManager.MaxSizeCount;
            // Sizes are stored in columns S1 to S{MaxSizeCount}, and each one is allocated on its
            // own.
            for (var i = 1; i <= maxSizeCount; i++)
            {
                var fieldName = "S" + i.ToString();
                if (drOrderOweDetail != null && drUsableStock != null)
                {
                    var orderOwe = ConvertService.ConvertToInt(drOrderOweDetail[fieldName]);
                    var usableStock = ConvertService.ConvertToInt(drUsableStock[fieldName]);
                    var assignQuantity = ConvertService.ConvertToInt(tbDetail.Compute("SUM(" + fieldName + ")", filter));
                    // Remaining stock is the snapshot stock minus everything already assigned. For
                    // example, usable 10 with 4 assigned leaves 6.
                    usableStock = usableStock - assignQuantity;
                    // assign is the smaller of owed and remaining. Owed 5 against remaining 6
                    // gives 5; owed 8 against remaining 6 gives 6. A negative remainder or zero
                    // owed gives assign ≤ 0, and then the size cell keeps its previous value.
                    var assign = usableStock - orderOwe >= 0 ? orderOwe : usableStock;
                    if (assign > 0)
                    {
                        // The cell receives assign times seRate, rounded up, while the owed and
                        // stock deductions use the unscaled assign. For example, assign 5 at rate
                        // 0.5 writes 3 but deducts 5.
                        drDetail[fieldName] = Math.Ceiling(assign * seRate.Value);
                        drOrderOweDetail[fieldName] = ConvertService.ConvertToInt(drOrderOweDetail[fieldName]) - assign;
                        for (var j = 0; j < drsUsableStock.Length; j++)
                        {
                            // Every live usable-stock row for this goods, color and length is
                            // reduced, so other customers of the same item see the lower stock.
                            drsUsableStock[j][fieldName] = ConvertService.ConvertToInt(drsUsableStock[j][fieldName]) - assign;
                        }
                    }
                }
                else
                    drDetail[fieldName] = 0;
            }
            //计算该款下所有颜色长的可用汇总
            for (var i = 0; i < drsUsableStock.Length; i++)
            {
                var quantity = 0;
                for (var j = 1; j <= CacheManager.MaxSizeCount; j++)
                {
                    quantity += ConvertService.ConvertToInt(drsUsableStock[i]["S" + j.ToString()]);
                }
                drsUsableStock[i]["Quantity"] = quantity;
            }
            //计算客户欠数合计
            // Without an owed row there is no owed total to update.
            if (drOrderOweDetail == null) return;
            // Recomputes the owed Quantity as the sum of the reduced size cells.
            var sumOrderOwe = 0;
            for (var i = 1; i <= CacheManager.MaxSizeCount; i++)
            {
                sumOrderOwe += ConvertService.ConvertToInt(drOrderOweDetail["S" + i.ToString()]);
            }
            drOrderOweDetail["Quantity"] = sumOrderOwe;
        }

        /// <summary>
        /// 横向计算出货
        /// </summary>
        /// <param name="drDetail">出货明细行</param>
        /// <param name="customerID">客户编号</param>
        private void SortingHorz(DataRow drDetail, string customerID)
        {
            // Horizontal counterpart of Sorting for one goods, color, length and size row and one
            // customer column. Remaining stock comes only from the row's own UsableStockQuantity
            // and SumAssignQuantity fields.
            var goodsNo = ConvertService.ConvertToString(drDetail["Goods_No"]);
            var colorID = ConvertService.ConvertToString(drDetail["ColorID"]);
            var longValue = ConvertService.ConvertToString(drDetail["Long"]);
            var size = ConvertService.ConvertToString(drDetail["Size"]);
            var usableStockQuantity = ConvertService.ConvertToInt(drDetail["UsableStockQuantity"]);
            var sumAssignQuantity = ConvertService.ConvertToInt(drDetail["SumAssignQuantity"]);
            var table = (DataTable)dgOtherInfoHorz.DataSource;
            //客户欠数
            var filter = string.Format("Goods_No = '{0}' AND ColorID = '{1}' AND Long = '{2}' AND Size = '{3}' AND ItemKey = 'OrderOweDetail'", goodsNo, colorID, longValue, size);
            // The owed row for this size sits in the horizontal other-info table, with each
            // customer's owed quantity in the column named by its ID.
            var drOrderOweDetail = GenericCommon.GetDataRowByDataTableSelect(table, filter);
            usableStockQuantity = usableStockQuantity - sumAssignQuantity;
            if (drOrderOweDetail != null)
            {
                var orderOwe = ConvertService.ConvertToInt(drOrderOweDetail[customerID]);
                // Same minimum rule as Sorting. For example, usable 12 with 9 assigned leaves 3;
                // owed 5 then gives assign 3.
                var assign = usableStockQuantity - orderOwe >= 0 ? orderOwe : usableStockQuantity;
                // The cell is written only for a positive assign, scaled by seRate and rounded up,
                // and the owed figure is reduced by the unscaled assign.
                if (assign > 0)
                {
                    drDetail[customerID] = Math.Ceiling(assign * seRate.Value);
                    drOrderOweDetail[customerID] = ConvertService.ConvertToInt(drOrderOweDetail[customerID]) - assign;
                }
            }
            else
                drDetail[customerID] = 0;
        }

        /// <summary>
        /// 出货数改变
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void gvDetail_CellValueChanged(object sender, CellValueChangedEventArgs e)
        {
            // UpdateCurrentRow commits the edit to the DataRow first, so the SUM(Amount) in
            // UpdateCreditSortingData sees the new value.
            gvDetail.UpdateCurrentRow();
            UpdateCreditSortingData();
        }

        /// <summary>
        /// 横向表格改变
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void gvDetailHorz_CellValueChanged(object sender, CellValueChangedEventArgs e)
        {
            // Only customer columns feed the credit figures; edits to other columns change nothing
            // here.
            if (IsCustomerColumn(e.Column))
            {
                gvDetailHorz.UpdateCurrentRow();
                // The edited column's FieldName is the customer ID.
                UpdateAmountHorz(e.Column.FieldName);
            }
        }

        /// <summary>
        /// 更新横向计算出货金额
        /// </summary>
        /// <param name="customerID">客户编号</param>
        private void UpdateAmountHorz(string customerID)
        {
            // The amount is the sum over all horizontal rows of that customer's quantity times the
            // customer's BalancePrice for the same goods, color, length and size. A missing price
            // row counts as 0. For example, prices 50 and 80 with quantities 2 and 1 give 180.
            var tbDetail = (DataTable)dgDetailHorz.DataSource;
            decimal amount = 0;
            foreach (DataRow drDetail in tbDetail.Rows)
            {
                var filter = string.Format("Goods_No = '{0}' AND ColorID = '{1}' AND Long = '{2}' AND Size = '{3}' AND ItemKey = 'BalancePrice'", drDetail["Goods_No"], drDetail["ColorID"], drDetail["Long"], drDetail["Size"]);
                decimal balancePrice = 0;
                var drBalancePrice = GenericCommon.GetDataRowByDataTableSelect((DataTable)dgOtherInfoHorz.DataSource, filter);
                if (drBalancePrice != null) balancePrice = ConvertService.ConvertToDecimal(drBalancePrice[customerID]); var sortingQuantity = ConvertService.ConvertToInt(drDetail[customerID]);
                amount += balancePrice * sortingQuantity;
            }
            // The '本次配货' row stores this allocation amount; when the row is absent nothing is
            // written.
            var drCredit = GenericCommon.GetDataRowByDataTableSelect((DataTable)dgCustomerCredit.DataSource, string.Format("ItemName = '本次配货' AND Customer_ID = '{0}'", customerID));
            if (drCredit != null)
            {
                drCredit["ItemValue"] = amount;
            }
            decimal assignPrepaidRatio = 0;
            drCredit = GenericCommon.GetDataRowByDataTableSelect((DataTable)dgCustomerCredit.DataSource, string.Format("ItemName = '出货订金代付比例' AND Customer_ID = '{0}'", customerID));
            if (drCredit != null)
            {
                assignPrepaidRatio = ConvertService.ConvertToDecimal(drCredit["ItemValue"]);
            }
            // Prepaid equals amount times the '出货订金代付比例' ratio, and the ratio is 0 when that row
            // is missing. For example, 180 at 0.3 gives 54.
            var assignPrepaid = amount * assignPrepaidRatio;
            drCredit = GenericCommon.GetDataRowByDataTableSelect((DataTable)dgCustomerCredit.DataSource, string.Format("ItemName = '订金代付' AND Customer_ID = '{0}'", customerID));
            if (drCredit != null)
            {
                drCredit["ItemValue"] = assignPrepaid;
            }
            decimal receivable = 0;
            drCredit = GenericCommon.GetDataRowByDataTableSelect((DataTable)dgCustomerCredit.DataSource, string.Format("ItemName = '累计应收' AND Customer_ID = '{0}'", customerID));
            if (drCredit != null) receivable = ConvertService.ConvertToDecimal(drCredit["ItemValue"]);
            decimal creditQuota = 0;
            drCredit = GenericCommon.GetDataRowByDataTableSelect((DataTable)dgCustomerCredit.DataSource, string.Format("ItemName = '信用额度' AND Customer_ID = '{0}'", customerID));
            if (drCredit != null) creditQuota = ConvertService.ConvertToDecimal(drCredit["ItemValue"]);
            drCredit = GenericCommon.GetDataRowByDataTableSelect((DataTable)dgCustomerCredit.DataSource, string.Format("ItemName = '可用信用' AND Customer_ID = '{0}'", customerID));
            if (drCredit != null)
            {
                // Available credit is quota minus receivable minus amount plus prepaid. For
                // example, 1000 − 400 − 180 + 54 = 474. A missing quota or receivable row counts
                // as 0.
                drCredit["ItemValue"] = creditQuota - receivable - amount + assignPrepaid;
            }
        }

        /// <summary>
        /// 更新客户信用配货额
        /// </summary>
        private void UpdateCreditSortingData()
        {
            // Vertical counterpart of UpdateAmountHorz. Here the amount is SUM(Amount) over every
            // detail row of the focused row's customer, so the Amount column must already reflect
            // the edit.
            var tbDetail = (DataTable)dgDetail.DataSource;
            var customerID = ConvertService.ConvertToString(gvDetail.GetFocusedRowCellValue("Customer_ID"));
            var amount = ConvertService.ConvertToDecimal(tbDetail.Compute("SUM(Amount)", string.Format("Customer_ID = '{0}'", customerID)));

            var drCredit = GenericCommon.GetDataRowByDataTableSelect((DataTable)dgCustomerCredit.DataSource, string.Format("ItemName = '本次配货' AND Customer_ID = '{0}'", customerID));
            if (drCredit != null)
            {
                drCredit["ItemValue"] = amount;
            }
            decimal assignPrepaidRatio = 0;
            drCredit = GenericCommon.GetDataRowByDataTableSelect((DataTable)dgCustomerCredit.DataSource, string.Format("ItemName = '出货订金代付比例' AND Customer_ID = '{0}'", customerID));
            if (drCredit != null)
            {
                assignPrepaidRatio = ConvertService.ConvertToDecimal(drCredit["ItemValue"]);
            }
            // Same prepaid rule: amount times the stored ratio, or 0 when no ratio row exists.
            var assignPrepaid = amount * assignPrepaidRatio;
            drCredit = GenericCommon.GetDataRowByDataTableSelect((DataTable)dgCustomerCredit.DataSource, string.Format("ItemName = '订金代付' AND Customer_ID = '{0}'", customerID));
            if (drCredit != null)
            {
                drCredit["ItemValue"] = assignPrepaid;
            }
            decimal receivable = 0;
            drCredit = GenericCommon.GetDataRowByDataTableSelect((DataTable)dgCustomerCredit.DataSource, string.Format("ItemName = '累计应收' AND Customer_ID = '{0}'", customerID));
            if (drCredit != null) receivable = ConvertService.ConvertToDecimal(drCredit["ItemValue"]);
            decimal creditQuota = 0;
            drCredit = GenericCommon.GetDataRowByDataTableSelect((DataTable)dgCustomerCredit.DataSource, string.Format("ItemName = '信用额度' AND Customer_ID = '{0}'", customerID));
            if (drCredit != null) creditQuota = ConvertService.ConvertToDecimal(drCredit["ItemValue"]);
            drCredit = GenericCommon.GetDataRowByDataTableSelect((DataTable)dgCustomerCredit.DataSource, string.Format("ItemName = '可用信用' AND Customer_ID = '{0}'", customerID));
            if (drCredit != null)
            {
                // Same available-credit formula as the horizontal layout, so both layouts report
                // credit the same way.
                drCredit["ItemValue"] = creditQuota - receivable - amount + assignPrepaid;
            }
        }

        /// <summary>
        /// 取消
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnCancel_Click(object sender, EventArgs e)
        {
            // Close raises FormClosing, which may cancel the close.
            Close();
        }

        /// <summary>
        /// 窗体关闭前确认
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SmartOweSortingForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Only the grid of the active layout is checked; any row in it counts as unfinished
            // allocation.
            var hasData = false;
            if (!chkCustomerHorz.Checked)
            {
                if (gvDetail.RowCount > 0) hasData = true;
            }
            else
            {
                if (gvDetailHorz.RowCount > 0) hasData = true;
            }
            if (hasData)
            {
                // The default button is No (Button2), so pressing Enter keeps the form open.
                if (XtraMessageBox.Show("配货未完成，请确认是否退出？", "提示", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.No)
                    e.Cancel = true;
            }
        }

        /// <summary>
        /// 得到订单过滤条件
        /// </summary>
        /// <returns>过滤条件</returns>
        private DataSet GetOrderFilter()
        {
            // The first table holds key/value filters. Customer and goods selections are merged in
            // as extra tables only when the editor text is non-empty and its data is non-null.
            var result = BusinessCommon.GetFilterDataSet();
            var tbFilter = result.Tables[0];
            BusinessCommon.AddFilter("__userno", GlobalObject.UserID, tbFilter);
            BusinessCommon.AddFilter("IsEditRight", 1, tbFilter);
            BusinessCommon.AddFilter("chkstockempty", chkstockempty.EditValue, tbFilter);
            if (customerTreeButtonEdit1.Text != "" && customerTreeButtonEdit1.GetData() != null)
            {
                result.Merge(customerTreeButtonEdit1.GetData());
            }
            if (bmsGoods.Text != "" && bmsGoods.GetData() != null)
            {
                result.Merge(bmsGoods.GetData());
            }
            // The date range and order type are added on every call, whatever the editors hold.
            BusinessCommon.AddFilter("order_datebegin", deOrderFrom.DateTime, tbFilter);
            BusinessCommon.AddFilter("order_dateend", deOrderTo.DateTime, tbFilter);
            BusinessCommon.AddFilter("Type", cboOrderType.Text, tbFilter);
            return result;
        }

        /// <summary>
        /// 配货
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnSearchDetail_Click(object sender, EventArgs e)
        {
            // Runs the query for the chosen layout. The wait dialog is closed in finally, so it
            // closes even when the agent call throws.
            WaitDialogForm waitForm = null;
            try
            {
                waitForm = new WaitDialogForm();
                waitForm.TopMost = false;
                waitForm.Caption = LanguageManager.GetLanguage("", "", "正在统计");

                // The customer and goods selections are also passed as separate arguments, apart
                // from any copies merged into orderFilter.
                DataSet customerParam = null, goodsParam = null;
                if (customerTreeButtonEdit1.GetData() != null)
                {
                    customerParam = customerTreeButtonEdit1.GetData();
                }
                if (bmsGoods.GetData() != null)
                {
                    goodsParam = bmsGoods.GetData();
                }
                DataSet orderFilter = GetOrderFilter(), resultDataSet = null;
                DataSet otherInfoItem = GetOtherInfoItem(false);
                DataTable otherFilter = buttonEditOutputItemSelect1.OutputItemSelectedData;
                DataTable allOutputItemData = buttonEditOutputItemSelect1.OutputItemData;
                // For each top-level output item (ParentID = 0), its selected children are copied
                // into a table named "OutPutFilter" plus FieldID and added to orderFilter. A
                // parent with no selected children adds nothing.
                DataRow[] parentNodes = allOutputItemData.Select("ParentID = 0");
                foreach (DataRow parent in parentNodes)
                {
                    string filterKey = "OutPutFilter" + parent["FieldID"].ToString();
                    string parentID = parent["ID"].ToString();
                    DataRow[] items = otherFilter.Select("ParentID=" + parentID);
                    if (items.Length == 0)
                    {
                        continue;
                    }
                    DataTable clone = items.CopyToDataTable();
                    clone.TableName = filterKey;
                    orderFilter.Tables.Add(clone);
                }
                if (!chkCustomerHorz.Checked)
                {
                    resultDataSet = Fgs.Agent.SmartOweSorting.SelectSortingData(sltWarehouse.Value, customerParam, goodsParam, orderFilter, otherInfoItem, cboOrderType.Text.Trim());
                    dgOtherInfo.DataSource = resultDataSet.Tables["GoodsInformation"];
                    // The snapshot is taken before any allocation, and Sorting reads each
                    // customer's starting usable stock from it.
                    dtDetailCopy = resultDataSet.Tables["GoodsInformation"].Copy();
                    GenericCommon.GridViewBestFitColumns(gvOtherInfo);

                    // 客户信用信息为空
                    if (!GenericCommon.IsHasRow(resultDataSet.Tables["GoodsInformation"]) &&
                        !GenericCommon.IsHasRow(resultDataSet.Tables["SortingData"])) resultDataSet.Tables["CreditInformation"].Clear();
                    // The credit rows were cleared above when neither goods info nor sorting data
                    // has rows, so an empty result shows an empty credit grid.
                    dgCustomerCredit.DataSource = resultDataSet.Tables["CreditInformation"];
                    GenericCommon.GridViewBestFitColumns(gvCustomerCredit);

                    // Unbinding and clearing the columns before rebinding lets the grid build
                    // columns for the new table's schema.
                    dgDetail.DataSource = null;
                    gvDetail.Columns.Clear();
                    dgDetail.DataSource = resultDataSet.Tables["SortingData"];

                    BusinessCommon.SizeDetailGridSetting(gvDetail);

                    // The cancelled-size detail is removed from the result DataSet and handed to
                    // the cell-drawing setup for the vertical grid.
                    if (resultDataSet.Tables.Contains("GoodsSizeCancelDetail"))
                    {
                        DataTable dtCanceldetail = resultDataSet.Tables["GoodsSizeCancelDetail"];
                        resultDataSet.Tables.Remove("GoodsSizeCancelDetail");
                        BusinessCommon.GridViewDrawCellByGoodsSizeCancel(gvDetail, dtCanceldetail, false, null, null);
                    }

                    // Calls the focus handler directly so the views that depend on the focused row
                    // refresh for the new data.
                    gvDetail_FocusedRowChanged(null, null);
                }
                else
                {

                    #region 横向按客户

                    // The list is created once and kept on the form, so goods output fields added
                    // by earlier queries stay excluded. It names the horizontal grid's
                    // non-customer columns.
                    if (ExcludeColumnList == null)
                    {
                        ExcludeColumnList = new List<string>()
                        {
                            "Goods_No",
                            "Goods_Name",
                            "Size_Class",
                            "ColorID",
                            "Color",
                            "Long",
                            "Size",
                            "FieldName",
                            "UsableStockQuantity",
                            "SumAssignQuantity"
                        };
                    }
                    // Fields chosen under the goods output filter become extra columns and are
                    // added to the exclusion list without duplicates.
                    if (orderFilter.Tables.Contains("OutPutFilter$Goods$"))
                    {
                        foreach (DataRow dr in orderFilter.Tables["OutPutFilter$Goods$"].Rows)
                        {
                            string excludeColumn = dr["FieldName"].ToString();
                            if (!ExcludeColumnList.Contains(excludeColumn))
                            {
                                ExcludeColumnList.Add(excludeColumn);
                            }
                        }
                    }
                    #endregion

                    // Table 0 is the horizontal detail; its DataSet also carries the Customer
                    // table that IsCustomerColumn reads.
                    resultDataSet = Fgs.Agent.SmartOweSorting.SelectSortingDataForCustomerHorizontal(sltWarehouse.Value, customerParam, goodsParam, orderFilter, otherInfoItem, cboOrderType.Text.Trim());
                    dgDetailHorz.DataSource = resultDataSet.Tables[0];
                    SetDetailHorzGrid();
                    GenericCommon.GridViewBestFitColumns(gvDetailHorz);

                    // Binds first, because SetOtherinfoHorzGrid repopulates columns from the bound
                    // table.
                    dgOtherInfoHorz.DataSource = resultDataSet.Tables["GoodsInformation"];
                    SetOtherinfoHorzGrid();
                    GenericCommon.GridViewBestFitColumns(gvOtherInfoHorz);

                    // 客户信用信息为空
                    if (!GenericCommon.IsHasRow(resultDataSet.Tables["GoodsInformation"]) &&
                        !GenericCommon.IsHasRow(resultDataSet.Tables[0])) resultDataSet.Tables["CreditInformation"].Clear();

                    dgCustomerCredit.DataSource = resultDataSet.Tables["CreditInformation"];
                    GenericCommon.GridViewBestFitColumns(gvCustomerCredit);

                    if (resultDataSet.Tables.Contains("GoodsSizeCancelDetail"))
                    {
                        DataTable dtCanceldetail = resultDataSet.Tables["GoodsSizeCancelDetail"];
                        resultDataSet.Tables.Remove("GoodsSizeCancelDetail");
                        // Passes ExcludeColumnList so the drawing step can set those columns apart
                        // from the customer columns.
                        BusinessCommon.GridViewDrawCellByGoodsSizeCancel(gvDetailHorz, dtCanceldetail, true, ExcludeColumnList, null);
                    }
                    // Both handlers are called directly so the focused row and column views
                    // refresh for the new result.
                    gvDetailHorz_FocusedRowChanged(null, null);
                    gvDetailHorz_FocusedColumnChanged(null, null);
                }
            }
            finally
            {
                if (waitForm != null)
                {
                    waitForm.Caption = LanguageManager.GetLanguage("", "", "完成");
                    waitForm.Close();
                }
            }
        }

        /// <summary>
        /// 切换分配方式
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void chkCustomerHorz_CheckedChanged(object sender, EventArgs e)
        {
            // When checked, only Panel2 of both split containers shows (the horizontal grids);
            // unchecked shows only Panel1.
            if (chkCustomerHorz.Checked)
            {
                splitContainerControl4.PanelVisibility = DevExpress.XtraEditors.SplitPanelVisibility.Panel2;
                splitContainerControl5.PanelVisibility = DevExpress.XtraEditors.SplitPanelVisibility.Panel2;
            }
            else
            {
                splitContainerControl4.PanelVisibility = DevExpress.XtraEditors.SplitPanelVisibility.Panel1;
                splitContainerControl5.PanelVisibility = DevExpress.XtraEditors.SplitPanelVisibility.Panel1;
            }
        }

        /// <summary>
        /// 出货完成
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnSorting_Click(object sender, EventArgs e)
        {
            // The completion actions live in the popup menu's items. The operation log entry is
            // written on every click, whether or not an item is then chosen.
            popupMenu1.ShowPopup(barManager1, Control.MousePosition);
            BusinessCommon.RecordOperateLogData(0, FileName, ModuleName, "配货", "", "");
        }

        /// <summary>
        /// Returns true when the trimmed FieldName matches a Customer_ID in the horizontal source's
        /// Customer table; a null column gives false. dgDetailHorz must already be bound, since its
        /// DataSet is read.
        /// </summary>
        private bool IsCustomerColumn(GridColumn column)
        {
            if (column == null)
            {
                return false;
            }
            var table = (DataTable)dgDetailHorz.DataSource;
            var drCustomer = GenericCommon.GetDataRowByDataTableSelect(table.DataSet.Tables["Customer"], "Customer_ID = '" + column.FieldName.Trim() + "'");
            if (drCustomer != null) return true;
            return false;
        }
    }
    #endregion
}
