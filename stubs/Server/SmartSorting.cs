// Replacement of the ERP application server agent Torvoza.Fgs.Agent.SmartSorting (渠道信用), answering from the data file.
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using static Torvoza.Fgs.Agent.Db;

namespace Torvoza.Fgs.Agent
{
    /// <summary>配货信用</summary>
    public static class SmartSorting
    {
        private static readonly string[] Columns = { "PreviousStockAmount", "CurrentHappentAmount", "CurrentBackAmount", "AllCustomerAccount", "BackForWayAmount",
            "CurrentSortingQt", "CurrentSortingAmount", "BackGoodsOccQt", "BackGoodsOccAmount", "CurDepositAmount", "OccDepositAmount", "CreditAmount",
            "DepositBalanceAmount", "CreditBalanceAmount", "OutAmountJzb" };

        /// <summary>
        /// 渠道信用数字。本次配货 = 未发货配货单（Status 0），备货占用 = 在途配货单（Status 1），OutAmountJzb = 已收货配货单（Status 2）金额；
        /// 累计应收 = 上期结存 + 本期发生 - 本期回款 + 本次配货额。
        /// </summary>
        internal static Dictionary<string, decimal> Credit(string customerID)
        {
            var c = Find("Customer", "Customer_ID", customerID);
            var heads = Rows("Sorting").Where(h => S(h, "Customer_ID") == customerID).ToDictionary(h => S(h, "SortingID"), h => I(h, "Status"));
            var lines = Rows("SortingDetail").Where(d => heads.ContainsKey(S(d, "SortingID"))).ToList();
            decimal Sum(int status, string col) => lines.Where(d => heads[S(d, "SortingID")] == status).Sum(d => D(d, col));
            var v = new[] { "PreviousStockAmount", "CurrentHappentAmount", "CurrentBackAmount", "BackForWayAmount", "CreditAmount", "PrepaidRatio", "DepositAmount" }
                .ToDictionary(col => col, col => D(c, col));
            v["CurrentSortingQt"] = Sum(0, "Quantity");
            v["CurrentSortingAmount"] = Sum(0, "Amount");
            v["BackGoodsOccQt"] = Sum(1, "Quantity");
            v["BackGoodsOccAmount"] = Sum(1, "Amount");
            v["OutAmountJzb"] = Sum(2, "Amount");
            v["AllCustomerAccount"] = v["PreviousStockAmount"] + v["CurrentHappentAmount"] - v["CurrentBackAmount"] + v["CurrentSortingAmount"];
            v["CurDepositAmount"] = v["CurrentSortingAmount"] * v["PrepaidRatio"];
            v["OccDepositAmount"] = v["BackGoodsOccAmount"] * v["PrepaidRatio"];
            v["DepositBalanceAmount"] = v["DepositAmount"] - v["CurDepositAmount"] - v["OccDepositAmount"];
            v["CreditBalanceAmount"] = v["CreditAmount"] - v["AllCustomerAccount"] + v["CurDepositAmount"];
            return v;
        }

        /// <summary>单个渠道信用（ItemName / ItemValue）</summary>
        public static DataSet GetCreditInformation(string customerID)
        {
            var v = Credit(customerID);
            var t = new DataTable("CreditInformation");
            t.Columns.Add("ItemName", typeof(string));
            t.Columns.Add("ItemValue", typeof(decimal));
            t.Rows.Add("上期结存", v["PreviousStockAmount"]);
            t.Rows.Add("本期发生", v["CurrentHappentAmount"]);
            t.Rows.Add("本期回款", v["CurrentBackAmount"]);
            t.Rows.Add("本次配货额", v["CurrentSortingAmount"]);
            t.Rows.Add("累计应收", v["AllCustomerAccount"]);
            t.Rows.Add("信用额度", v["CreditAmount"]);
            t.Rows.Add("信用余额", v["CreditBalanceAmount"]);
            return Wrap(t);
        }

        /// <summary>所选渠道的信用明细，每渠道一行</summary>
        public static DataSet GetCreditInformationForMultipleCustomer(DataSet customerCondition)
        {
            var t = new DataTable("CreditDetail");
            t.Columns.Add("Customer_ID", typeof(string));
            t.Columns.Add("Abbrev", typeof(string));
            foreach (var col in Columns) t.Columns.Add(col, typeof(decimal));
            foreach (var c in SmartOweSorting.Channels(customerCondition))
            {
                var v = Credit(c);
                var r = t.Rows.Add(c, Find("Customer", "Customer_ID", c)["Abbrev"]);
                foreach (var col in Columns) r[col] = v[col];
            }
            return Wrap(t);
        }
    }
}
