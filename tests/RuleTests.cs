/*
 * Tests drive the sorting form through a Driver that loads a warehouse and customers, allocates or
 * edits quantities, and then saves or reloads. They read the result back from the grids'
 * DataTables, the Driver's shared Data set and its recorded Messages. The tests cover allocation
 * by rate, credit rows, the stock and owe checks run before saving, the credit prompt with its
 * option and right, and the round trip of a temporary document. Each Driver is disposed at the end
 * of its block, and a second Driver can reopen the first one's file.
 */
using System;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using Torvoza.Controls;
using Xunit;

namespace SmartOweSorting.Tests
{
    /// <summary>
    /// The rules the jobs rest on: allocation, credit, the check before saving and the temporary document.
    /// </summary>
    public class RuleTests
    {
        /// <summary>
        /// The first block works in the vertical view at half rate, and the second in the
        /// horizontal view at rate 2, so that both the scaling and the owe reduction are checked in
        /// each layout.
        /// </summary>
        [Fact]
        public void AutoAllocate_ScalesByRateRoundingUpAndReducesOweByTheUnscaledAmount()
        {
            using (var d = new Driver())
            {
                d.Query("W01", false, "C001");
                // Quantities are scaled by the rate and rounded up, so a half rate still gives at
                // least 1 for any size that has owe.
                d.Get<SpinEdit>("seRate").Value = 0.5m;
                d.Allocate(0);
                DataRow row = d.Table("dgDetail").Select("Goods_No='G001'").Single();
                // In the vertical view sizes are the columns S1 to S5 of one row per goods, and
                // this checks the allocated amount for each size.
                Assert.Equal(new[] { 1, 2, 1, 0, 1 }, Enumerable.Range(1, 5).Select(i => Convert.ToInt32(row["S" + i])));
                DataRow owe = d.Table("dgOtherInfo").Select("Goods_No='G001' AND ItemKey='OrderOweDetail'").Single();
                // The owe rows left afterwards must equal the owe less the unscaled amount, not
                // less the scaled one written to the detail.
                Assert.Equal(new[] { 0, 0, 2, 3, 0 }, Enumerable.Range(1, 5).Select(i => Convert.ToInt32(owe["S" + i])));
            }
            using (var d = new Driver())
            {
                d.Query("W01", true, "C001", "C002");
                d.Get<SpinEdit>("seRate").Value = 2;
                d.Allocate(0);
                // In the horizontal view each size is a row named by FieldName and each customer
                // is a column, so S5 for C001 is read from the C001 column.
                Assert.Equal(2, d.Table("dgDetailHorz").Select("Goods_No='G001' AND ColorID='01' AND FieldName='S5'").Single()["C001"]);
                DataRow owe = d.Table("dgOtherInfoHorz").Select("Goods_No='G001' AND ColorID='01' AND Size='XXL' AND ItemKey='OrderOweDetail'").Single();
                // At rate 2 the XXL owe of both customers drops to zero.
                Assert.Equal(new[] { 0, 0 }, new[] { Convert.ToInt32(owe["C001"]), Convert.ToInt32(owe["C002"]) });
            }
        }

        [Fact]
        public void CreditRows_FollowTheAllocatedAmount_BothViews()
        {
            // Both layouts must give the same credit figures for the same edit.
            foreach (bool horizontal in new[] { false, true })
            {
                using (var d = new Driver())
                {
                    d.Query("W01", horizontal, "C003");
                    DataTable detail = horizontal ? d.Table("dgDetailHorz") : d.Table("dgDetail");
                    // Selecting the row index lets Edit act through the grid view, where the size
                    // is a column in one layout and a row filter in the other.
                    int row = detail.Rows.IndexOf(detail.Select("Goods_No='G001'" + (horizontal ? " AND FieldName='S3'" : "")).Single());
                    Assert.True(horizontal ? d.Edit("gvDetailHorz", row, "C003", 2) : d.Edit("gvDetail", row, "S3", 2));
                    Func<string, decimal> item = name => Convert.ToDecimal(d.Table("dgCustomerCredit").Select("Customer_ID='C003' AND ItemName='" + name + "'").Single()["ItemValue"]);
                    // Entering 2 in S3 should make the current allocation item 298.5.
                    Assert.Equal(298.5m, item("本次配货"));
                    // The deposit item is the allocation multiplied by the customer's ratio item.
                    Assert.Equal(298.5m * item("出货订金代付比例"), item("订金代付"));
                    // The available credit is the limit, less receivables and the allocation, plus
                    // the deposit.
                    Assert.Equal(item("信用额度") - item("累计应收") - 298.5m + item("订金代付"), item("可用信用"));
                }
            }
        }

        /// <summary>
        /// Stock is lowered after allocation, so the check at save time must use current stock
        /// rather than the figures shown when the query ran.
        /// </summary>
        [Fact]
        public void Save_PastCurrentStock_ListsTheExcessAndSavesNothing()
        {
            using (var d = new Driver())
            {
                d.Query("W01", false, "C002");
                d.Allocate(0);
                DataRow stock = Driver.Data.Tables["Stock"].Select("Warehouse_No='W01' AND Goods_No='G001' AND ColorID='01'").Single();
                // Size S of G001 colour 01 is cut to 1.
                stock["S1"] = 1;
                DataTable excess = d.SaveShowingExcess();
                DataRow line = excess.Rows.Cast<DataRow>().Single();
                // The excess line shows the size, the sorted quantity, the owe, the stock and the
                // amount that can still be sorted.
                Assert.Equal(new object[] { "G001", "S", "1", "1", "0", "0" }, new[] { line["Goods_No"], line["Size"], line["SortingQty"], line["OwnQty"], line["StockQty"], line["CanSortingQty"] });
                // The Sorting table keeps its 3 rows, which shows the save wrote nothing.
                Assert.Equal(3, Driver.Data.Tables["Sorting"].Rows.Count);
            }
        }

        /// <summary>
        /// C002's own owe and stock must be used for its row, not those of another customer shown
        /// in the same view.
        /// </summary>
        [Fact]
        public void Save_PastOwe_ComparesEachChannelWithItsOwnFigures_BothViews()
        {
            foreach (bool horizontal in new[] { false, true })
            {
                using (var d = new Driver())
                {
                    d.Query("W01", horizontal, "C001", "C002");
                    DataTable detail = horizontal ? d.Table("dgDetailHorz") : d.Table("dgDetail");
                    int row = detail.Rows.IndexOf(detail.Select("Goods_No='G001' AND ColorID='01' AND " + (horizontal ? "FieldName='S2'" : "Customer_ID='C002'")).Single());
                    Assert.True(horizontal ? d.Edit("gvDetailHorz", row, "C002", 3) : d.Edit("gvDetail", row, "S2", 3));
                    // Yes is queued for the question asked during the save.
                    d.Answers.Enqueue(DialogResult.Yes);
                    DataTable excess = d.SaveShowingExcess();
                    DataRow line = excess.Rows.Cast<DataRow>().Single();
                    // 3 in size M exceeds C002's owe of 1 even though stock is 4.
                    Assert.Equal(new object[] { "G001", "M", "3", "1", "4" }, new[] { line["Goods_No"], line["Size"], line["SortingQty"], line["OwnQty"], line["StockQty"] });
                    Assert.Equal(3, Driver.Data.Tables["Sorting"].Rows.Count);
                }
            }
            using (var d = new Driver())
            {
                // Warehouse W02 is checked on its own figures.
                d.Query("W02", false, "C001");
                Assert.True(d.Edit("gvDetail", 0, "S1", 6));
                d.Answers.Enqueue(DialogResult.Yes);
                DataTable excess = d.SaveShowingExcess();
                DataRow line = excess.Rows.Cast<DataRow>().Single();
                // 6 is over the owe of 5 while stock is 10, and the sortable amount is 5.
                Assert.Equal(new object[] { "6", "5", "10", "5" }, new[] { line["SortingQty"], line["OwnQty"], line["StockQty"], line["CanSortingQty"] });
            }
        }

        /// <summary>
        /// U001 saves when it answers Yes. U002 saves on Yes only when the option is 1.
        /// </summary>
        [Theory]
        [InlineData("U001", "0", DialogResult.No, false)]
        [InlineData("U001", "0", DialogResult.Yes, true)]
        [InlineData("U002", "0", DialogResult.Yes, false)]
        [InlineData("U002", "1", DialogResult.Yes, true)]
        public void Save_OverCredit_TheAnswerThenTheOptionOrTheRightDecide(string user, string option, DialogResult answer, bool saved)
        {
            // The constructor callback sets the option before the form loads it.
            using (var d = new Driver(user, data => data.Tables["Options"].Select("Name='AllowSaveWhenSortingOverAbate'").Single()["Data"] = option))
            {
                d.Query("W01", false, "C001");
                d.Allocate(0);
                d.Answers.Enqueue(answer);
                d.Click("btnSaveSorting");
                Assert.Contains("信用", d.Messages[0]);
                // A disposed form is taken as a completed save.
                Assert.Equal(saved, d.Form.IsDisposed);
                Assert.Equal(saved ? 1 : 0, Driver.Data.Tables["Sorting"].Select("Customer_ID='C001' AND SortingID='PH0004'").Length);
                // A refused save ends with a message naming the customer whose credit is short.
                if (!saved) Assert.Equal("C001/北京店 渠道信用余额不足！", d.Messages.Last());
            }
        }

        [Fact]
        public void TempDocument_LoadsBackConditionsOptionsAndQuantities_BothViews()
        {
            foreach (bool horizontal in new[] { false, true })
            {
                string file;
                using (var d = new Driver())
                {
                    // The file is kept so that the second Driver can open what the first one
                    // wrote.
                    file = d.File;
                    d.Query("W01", horizontal, "C001", "C003");
                    d.Get<SpinEdit>("seRate").Value = 0.5m;
                    DataTable detail = horizontal ? d.Table("dgDetailHorz") : d.Table("dgDetail");
                    int row = detail.Rows.IndexOf(detail.Select("Goods_No='G001' AND ColorID='02'" + (horizontal ? " AND FieldName='S3'" : "")).Single());
                    Assert.True(horizontal ? d.Edit("gvDetailHorz", row, "C003", 2) : d.Edit("gvDetail", row, "S3", 2));
                    d.Click("btnTempSave");
                }
                using (var d = new Driver(file: file))
                {
                    // The conditions queried here are deliberately different, so the values
                    // checked below can only have come from the temporary document.
                    d.Query("W01", false, "C001", "C002");
                    var temp = d.Get<ButtonEdit>("bteTemp");
                    // The picker dialog is answered by choosing the row LS0001.
                    d.OnDialog = f => Driver.CheckAndAccept(f, r => r["SmartSortingID"].ToString() == "LS0001");
                    temp.PerformClick(temp.Properties.Buttons[0]);
                    // Loading the document switches the form to page 1.
                    Assert.Equal(1, d.Page);
                    Assert.Equal("W01", d.Get<SelectControl>("sltWarehouse").Value);
                    Assert.Equal("C001,C003", d.Get<ButtonEdit>("customerTreeButtonEdit1").Text);
                    Assert.Equal(horizontal, d.Get<CheckEdit>("chkCustomerHorz").Checked);
                    Assert.Equal(0.5m, d.Get<SpinEdit>("seRate").Value);
                    DataRow line = horizontal
                        ? d.Table("dgDetailHorz").Select("Goods_No='G001' AND ColorID='02' AND FieldName='S3'").Single()
                        : d.Table("dgDetail").Select("Goods_No='G001' AND ColorID='02'").Single();
                    // The edited quantity of 2 comes back in the layout that was saved.
                    Assert.Equal(2, line[horizontal ? "C003" : "S3"]);
                }
            }
        }
    }
}
