/*
 * Exercises the SmartOweSortingForm screen end to end. Each test builds a Driver, which copies the
 * seed data into a fresh temporary folder, points DataStore at it and opens the real form, then
 * presses buttons, picks dialog rows and types into grid cells as a user would. Message box texts
 * are collected in Driver.Messages. Yes/No boxes are answered from Driver.Answers, or No when it
 * is empty, and any other modal dialog goes to OnDialog. Results are read from the form's private
 * controls through reflection, or from DataStore.Data after a save. Tests that check what is
 * stored open a second Driver on the first one's File, so the reopened form sees what the first
 * one wrote.
 */
using System;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using Xunit;

namespace SmartOweSorting.Tests
{
    /// <summary>
    /// One test a job of the screen, through the form as the program opens it.
    /// </summary>
    public class JobTests
    {
        [Fact]
        public void Open_FillsConditionsAndRestoresSavedChoices()
        {
            using (var d = new Driver())
            {
                // Opening alone must fill the conditions. The warehouse list has 2 rows, the order
                // date starts one month before today and the sorting date is today. The other-info
                // and output-item editors show what is stored for U001, the Driver's default user.
                Assert.Equal(2, d.Get<Torvoza.Controls.SelectControl>("sltWarehouse").DataSource.Rows.Count);
                Assert.Equal("期货", d.Get<ComboBoxEdit>("cboOrderType").Text);
                Assert.Equal(DateTime.Now.AddMonths(-1).Date, d.Get<DateEdit>("deOrderFrom").DateTime.Date);
                Assert.Equal(DateTime.Now.Date, d.Get<DateEdit>("deSorting_Date").DateTime.Date);
                Assert.Equal("销售,总订数", d.Get<ButtonEdit>("bcsOtherInfoItem").Text);
                Assert.Equal(3, d.Get<Torvoza.Controls.ButtonEditOutputItemSelect>("buttonEditOutputItemSelect1").OutputItemData.Rows.Count);
            }
        }

        [Fact]
        public void Next_WithoutWarehouseOrChannel_StaysOnFirstPage()
        {
            using (var d = new Driver())
            {
                // With no warehouse the first refusal asks for one. Once a warehouse is set, the
                // next refusal asks for a channel, and the tab index stays 0 until a channel is
                // also picked through the selection dialog.
                d.Click("btnNext");
                Assert.Equal("请输入仓库", d.Messages.Last());
                d.Get<Torvoza.Controls.SelectControl>("sltWarehouse").SetValue("W01");
                d.Click("btnNext");
                Assert.Equal("请选择渠道", d.Messages.Last());
                Assert.Equal(0, d.Page);
                d.PickChannels("C001");
                d.Click("btnNext");
                Assert.Equal(1, d.Page);
                // btnPrevious must bring the tab control back from index 1 to 0.
                d.Click("btnPrevious");
                Assert.Equal(0, d.Page);
            }
        }

        [Fact]
        public void RowView_Query_ShowsOwedAndUsableFromData()
        {
            using (var d = new Driver())
            {
                // Querying C001 and C002 in the row view gives 4 detail rows. The other-info table
                // keeps per-size rows told apart by ItemKey, so C001's owed sizes and the usable
                // sizes on C002's row can be read directly for G001 colour 01.
                d.Query("W01", false, "C001", "C002");
                Assert.Equal(4, d.View("gvDetail").RowCount);
                var info = d.Table("dgOtherInfo");
                DataRow owe = info.Select("Goods_No='G001' AND ColorID='01' AND Customer_ID='C001' AND ItemKey='OrderOweDetail'").Single();
                DataRow usable = info.Select("Goods_No='G001' AND ColorID='01' AND Customer_ID='C002' AND ItemKey='UsableStock'").Single();
                Assert.Equal(new[] { 1, 3, 3, 3, 1 }, Enumerable.Range(1, 5).Select(i => Convert.ToInt32(owe["S" + i])));
                Assert.Equal(new[] { 2, 4, 1, 0, 1 }, Enumerable.Range(1, 5).Select(i => Convert.ToInt32(usable["S" + i])));
                Assert.Equal("XXL", d.View("gvDetail").Columns["S5"].Caption);
                Assert.NotEmpty(info.Select("ItemKey='SalesData'"));
                // The factor 11 is the sum of the owed sizes 1+3+3+3+1 asserted just above, so the
                // amount follows the owed quantity.
                Assert.Equal(11 * 159.2m, owe["BalanceAmount"]);
                var output = d.Get<Torvoza.Controls.ButtonEditOutputItemSelect>("buttonEditOutputItemSelect1");
                // Picking Brand in the output-item dialog and searching again must add a Brand
                // column to the detail table, with a value for C001's G001 row, while the
                // other-info grid stays filled.
                d.OnDialog = f => Driver.CheckAndAccept(f, r => r["FieldName"].ToString() == "Brand");
                output.PerformClick(output.Properties.Buttons[1]);
                d.Click("btnSearchDetail");
                Assert.Equal("拓沃", d.Table("dgDetail").Select("Goods_No='G001' AND Customer_ID='C001'").Single()["Brand"]);
                Assert.NotEqual(0, d.View("gvOtherInfo").RowCount);
            }
        }

        [Fact]
        public void ColumnView_Query_OneColumnPerChannel()
        {
            using (var d = new Driver())
            {
                // In the column view each chosen channel becomes a column named by its
                // Customer_ID, with the channel name as caption. Each goods, colour and size gets
                // its own row, and FieldName holds the size slot. The usable 4 and C001's owed 3
                // are the S2 figures the row-view test reads for G001 colour 01.
                d.Query("W01", true, "C001", "C002");
                var view = d.View("gvDetailHorz");
                Assert.Equal("北京店", view.Columns["C001"].Caption);
                Assert.Equal("上海店", view.Columns["C002"].Caption);
                DataRow row = d.Table("dgDetailHorz").Select("Goods_No='G001' AND ColorID='01' AND FieldName='S2'").Single();
                Assert.Equal("M", row["Size"]);
                Assert.Equal(4, row["UsableStockQuantity"]);
                DataRow owe = d.Table("dgOtherInfoHorz").Select("Goods_No='G001' AND ColorID='01' AND Size='M' AND ItemKey='OrderOweDetail'").Single();
                Assert.Equal(new[] { 3, 1 }, new[] { Convert.ToInt32(owe["C001"]), Convert.ToInt32(owe["C002"]) });
            }
        }

        [Fact]
        public void AutoAllocate_BothViews_SharesStockAmongChannels()
        {
            // Each view runs on its own fresh seed copy. Allocate(0) is first pressed on empty
            // grids, before any query, and again after it. Size by size, what both channels get
            // for G001 colour 01 must add up to 2,4,1,0,1, the UsableStock figures the row-view
            // test reads there.
            foreach (bool horizontal in new[] { false, true })
            {
                using (var d = new Driver())
                {
                    d.Get<CheckEdit>("chkCustomerHorz").Checked = horizontal;
                    d.Allocate(0);
                    d.Query("W01", horizontal, "C001", "C002");
                    d.Allocate(0);
                    DataTable detail = horizontal ? d.Table("dgDetailHorz") : d.Table("dgDetail");
                    // The column view keeps one row per size, so the total is SumAssignQuantity
                    // filtered by FieldName. The row view keeps sizes as columns S1..S5, summed
                    // over the channel rows.
                    int[] total = Enumerable.Range(1, 5).Select(i => horizontal
                        ? Convert.ToInt32(detail.Compute("SUM(SumAssignQuantity)", "Goods_No='G001' AND ColorID='01' AND FieldName='S" + i + "'"))
                        : Convert.ToInt32(detail.Compute("SUM(S" + i + ")", "Goods_No='G001' AND ColorID='01'"))).ToArray();
                    Assert.Equal(new[] { 2, 4, 1, 0, 1 }, total);
                }
            }
        }

        [Fact]
        public void AllocateByChannel_BothViews_FillsOnlyTheFocusedChannel()
        {
            // Allocate(1) gives stock only to the focused channel: in the row view the focused
            // row's Customer_ID, in the column view the focused channel column. In both views C001
            // must get nothing and C002 must get 3 of G001.
            using (var d = new Driver())
            {
                d.Query("W01", false, "C001", "C002");
                DataTable rows = d.Table("dgDetail");
                d.View("gvDetail").FocusedRowHandle = rows.Rows.IndexOf(rows.Select("Goods_No='G001' AND Customer_ID='C002'").Single());
                d.Allocate(1);
                Assert.Equal(0, Convert.ToInt32(rows.Compute("SUM(Quantity)", "Customer_ID='C001'")));
                Assert.Equal(3, Convert.ToInt32(rows.Compute("SUM(Quantity)", "Customer_ID='C002' AND Goods_No='G001'")));
            }
            using (var d = new Driver())
            {
                d.Query("W01", true, "C001", "C002");
                d.View("gvDetailHorz").FocusedColumn = d.View("gvDetailHorz").Columns["C002"];
                d.Allocate(1);
                DataTable detail = d.Table("dgDetailHorz");
                Assert.Equal(0, Convert.ToInt32(detail.Compute("SUM(C001)", "")));
                Assert.Equal(3, Convert.ToInt32(detail.Compute("SUM(C002)", "Goods_No='G001'")));
            }
        }

        [Fact]
        public void EditCell_RowView_ChecksAndUpdatesFigures()
        {
            using (var d = new Driver())
            {
                d.Query("W01", false, "C001", "C003");
                DataTable detail = d.Table("dgDetail");
                int c001 = detail.Rows.IndexOf(detail.Select("Goods_No='G001' AND Customer_ID='C001'").Single());
                int c003 = detail.Rows.IndexOf(detail.Select("Goods_No='G001' AND Customer_ID='C003'").Single());
                // Each refused edit makes SetFocusedValue return false and leaves its reason as
                // the last message. The refusals are a negative value, more than C001's usable
                // stock, and more than C003's owe.
                Assert.False(d.Edit("gvDetail", c001, "S1", -1));
                Assert.Equal("配货数不能为负数", d.Messages.Last());
                Assert.False(d.Edit("gvDetail", c001, "S1", 3));
                Assert.Equal("配货数不能大于可用库存", d.Messages.Last());
                Assert.False(d.Edit("gvDetail", c003, "S3", 3));
                Assert.Equal("配货数不能大于欠数", d.Messages.Last());
                // C003 has a single G001 row, and the other-info checks show it is colour 02.
                // Because 3 was refused as over the owe and 2 leaves owe 0 and usable 1, that size
                // started at 2 owed and 3 usable, and an accepted edit takes the value off both at
                // once.
                Assert.True(d.Edit("gvDetail", c003, "S3", 2));
                DataTable info = d.Table("dgOtherInfo");
                Assert.Equal(0, info.Select("Goods_No='G001' AND ColorID='02' AND Customer_ID='C003' AND ItemKey='OrderOweDetail'").Single()["S3"]);
                Assert.Equal(1, info.Select("Goods_No='G001' AND ColorID='02' AND Customer_ID='C003' AND ItemKey='UsableStock'").Single()["S3"]);
            }
        }

        [Fact]
        public void EditCell_ColumnView_ChecksOweForTheChannelOption()
        {
            using (var d = new Driver())
            {
                d.Query("W01", true, "C001", "C003");
                DataTable detail = d.Table("dgDetailHorz");
                // These are the same checks on the G001 colour 02 S3 row of the column view.
                // SumAssignQuantity holds the row's total across the channel columns, 2 after the
                // one accepted edit.
                int row = detail.Rows.IndexOf(detail.Select("Goods_No='G001' AND ColorID='02' AND FieldName='S3'").Single());
                Assert.False(d.Edit("gvDetailHorz", row, "C003", -1));
                Assert.Equal("配货数不能为负数", d.Messages.Last());
                Assert.False(d.Edit("gvDetailHorz", row, "C003", 3));
                Assert.Equal("配货数不能大于欠数", d.Messages.Last());
                Assert.False(d.Edit("gvDetailHorz", row, "C001", 4));
                Assert.Equal("配货数不能大于可用库存", d.Messages.Last());
                Assert.True(d.Edit("gvDetailHorz", row, "C003", 2));
                Assert.Equal(2, detail.Rows[row]["SumAssignQuantity"]);
            }
        }

        [Fact]
        public void Save_BothViews_WritesDocumentsAndReducesOweAndStock()
        {
            // Each view runs on its own fresh seed copy, so both rounds expect the same document
            // number. Saving is refused before any query and again with nothing allocated. Single
            // holds for the first check because no other box has been shown yet. A successful save
            // reports the number and closes the form, and DataStore.Data, still on this file, then
            // holds the Sorting head for C002.
            foreach (bool horizontal in new[] { false, true })
            {
                string file;
                using (var d = new Driver())
                {
                    file = d.File;
                    d.Get<CheckEdit>("chkCustomerHorz").Checked = horizontal;
                    d.Click("btnSaveSorting");
                    Assert.Equal("请输入配货数量", d.Messages.Single());
                    d.Query("W01", horizontal, "C002");
                    d.Click("btnSaveSorting");
                    Assert.Equal("请输入配货数量", d.Messages.Last());
                    d.Allocate(0);
                    d.Click("btnSaveSorting");
                    Assert.StartsWith("成功生成配货单:PH0004", d.Messages.Last());
                    Assert.True(d.Form.IsDisposed);
                }
                Assert.Single(Driver.Data.Tables["Sorting"].Select("SortingID='PH0004' AND Customer_ID='C002'"));
                // Reopening the same file shows what the save used up. C002's owed quantity for
                // G001 colour 01 is now 2, and usable stock fell from 2,4,1,0,1 to 1,3,0,0,1, one
                // piece each in S1 to S3. The row view is used in both rounds because only the
                // stored data is checked here.
                using (var d = new Driver(file: file))
                {
                    d.Query("W01", false, "C002");
                    DataTable info = d.Table("dgOtherInfo");
                    Assert.Equal(2, info.Select("Goods_No='G001' AND ColorID='01' AND ItemKey='OrderOweDetail'").Single()["Quantity"]);
                    Assert.Equal(new[] { 1, 3, 0, 0, 1 }, Enumerable.Range(1, 5).Select(i => Convert.ToInt32(info.Select("Goods_No='G001' AND ColorID='01' AND ItemKey='UsableStock'").Single()["S" + i])));
                }
            }
        }

        [Fact]
        public void TempSave_StoresTheDocumentAndShowsItsNumber()
        {
            using (var d = new Driver())
            {
                // Nothing is asserted on this first press before any query.
                d.Click("btnTempSave");
                d.Query("W01", false, "C001");
                d.Allocate(0);
                // SaveSmartSorting skips detail rows whose sizes are all zero, so C001 needs the
                // allocation above for its detail rows to be stored under the new number.
                d.Click("btnTempSave");
                Assert.Equal("临时保存成功，临时单号为：LS0001", d.Messages.Last());
                Assert.Single(Driver.Data.Tables["SmartSorting"].Select("SmartSortingID='LS0001'"));
                Assert.NotEmpty(Driver.Data.Tables["SmartSortingDetail"].Select("SmartSortingID='LS0001' AND Customer_ID='C001'"));
            }
        }

        [Fact]
        public void CreditPage_ListsEveryChosenChannel()
        {
            using (var d = new Driver())
            {
                // The second btnNext leaves the query page, and btnSearchCredit must list one row
                // per chosen channel. SmartSorting.Credit derives AllCustomerAccount as
                // PreviousStockAmount + CurrentHappentAmount - CurrentBackAmount +
                // CurrentSortingAmount, the last summed from Status 0 sorting documents.
                // OutAmountJzb must stay hidden.
                d.Query("W01", false, "C001", "C003");
                d.Click("btnNext");
                d.Click("btnSearchCredit");
                DataTable credit = d.Table("dgCreditDetail");
                Assert.Equal(2, credit.Rows.Count);
                Assert.Equal(12318.4m, Convert.ToDecimal(credit.Select("Customer_ID='C001'").Single()["AllCustomerAccount"]));
                Assert.False(d.View("gvCreditDetail").Columns["OutAmountJzb"].Visible);
            }
        }

        [Fact]
        public void OtherInfoChoice_IsSavedAndPreCheckedOnNextOpening()
        {
            string file;
            using (var d = new Driver())
            {
                file = d.File;
                var edit = d.Get<ButtonEdit>("bcsOtherInfoItem");
                // Only the dialog and the closing happen before the second Driver opens the same
                // file. StockData then appears between the two preset items rather than at the
                // end, so the text follows a stored order, not the order of picking.
                d.OnDialog = f => Driver.CheckAndAccept(f, r => r["ItemName"].ToString() == "StockData");
                edit.PerformClick(edit.Properties.Buttons[0]);
            }
            using (var d = new Driver(file: file))
            {
                Assert.Equal("销售,库存,总订数", d.Get<ButtonEdit>("bcsOtherInfoItem").Text);
            }
        }

        [Fact]
        public void OutputScheme_IsSavedRestoredAndAddsGoodsColumns()
        {
            string file;
            using (var d = new Driver())
            {
                file = d.File;
                var edit = d.Get<Torvoza.Controls.ButtonEditOutputItemSelect>("buttonEditOutputItemSelect1");
                // Brand is picked through the second button of the output-item editor, then the
                // first button is pressed. A second Driver on the same file must show the item in
                // the editor text and a Brand value for G001 in a plain query.
                d.OnDialog = f => Driver.CheckAndAccept(f, r => r["FieldName"].ToString() == "Brand");
                edit.PerformClick(edit.Properties.Buttons[1]);
                edit.PerformClick(edit.Properties.Buttons[0]);
            }
            using (var d = new Driver(file: file))
            {
                Assert.Equal("品牌", d.Get<ButtonEdit>("buttonEditOutputItemSelect1").Text);
                d.Query("W01", false, "C001");
                Assert.Equal("拓沃", d.Table("dgDetail").Select("Goods_No='G001'").Single()["Brand"]);
            }
        }

        [Fact]
        public void Picture_LoadsForTheFocusedRowAndOpensLarge()
        {
            using (var d = new Driver())
            {
                d.Query("W01", false, "C001");
                DataTable detail = d.Table("dgDetail");
                d.View("gvDetail").FocusedRowHandle = detail.Rows.IndexOf(detail.Select("Goods_No='G001'").Single());
                var picture = d.Get<PictureEdit>("pictureEdit1");
                // The picture arrives some time after the focus moves, so the loop pumps messages
                // for up to 200 rounds of 10 ms before checking.
                for (int i = 0; i < 200 && picture.Image == null; i++)
                {
                    System.Threading.Thread.Sleep(10);
                    Application.DoEvents();
                }
                Assert.NotNull(picture.Image);
                // Ctrl+3 goes through the protected Control.OnKeyDown via reflection and must open
                // a form named GoodsPictureForm. That form is closed here so it does not outlive
                // the test.
                typeof(Control).GetMethod("OnKeyDown", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(d.Form, new object[] { new KeyEventArgs(Keys.Control | Keys.D3) });
                Form large = Application.OpenForms["GoodsPictureForm"];
                Assert.NotNull(large);
                large.Close();
            }
        }

        [Fact]
        public void SwitchView_ShowsTheMatchingPanels()
        {
            using (var d = new Driver())
            {
                // Toggling chkCustomerHorz alone, without a query, switches which split panels are
                // visible.
                d.Get<CheckEdit>("chkCustomerHorz").Checked = true;
                Assert.Equal(SplitPanelVisibility.Panel2, d.Get<SplitContainerControl>("splitContainerControl4").PanelVisibility);
                d.Get<CheckEdit>("chkCustomerHorz").Checked = false;
                Assert.Equal(SplitPanelVisibility.Panel1, d.Get<SplitContainerControl>("splitContainerControl5").PanelVisibility);
            }
        }

        [Fact]
        public void Close_WithRows_AsksAndNoKeepsItOpen()
        {
            using (var d = new Driver())
            {
                d.Query("W01", false, "C001");
                // Answers is empty, so the confirmation is answered No and the form must stay
                // open. Driver.Dispose later queues a Yes so its own Close gets past the same
                // question.
                d.Click("btnCancel");
                Assert.Equal("配货未完成，请确认是否退出？", d.Messages.Last());
                Assert.False(d.Form.IsDisposed);
                Assert.True(d.Form.Visible);
            }
        }

        [Fact]
        public void Grid_BlanksZeroesMergesAndColours()
        {
            using (var d = new Driver())
            {
                d.Query("W01", false, "C001", "C002");
                var view = d.View("gvDetail");
                DataTable detail = d.Table("dgDetail");
                int row = detail.Rows.IndexOf(detail.Select("Goods_No='G001' AND Customer_ID='C001'").Single());
                // A zero quantity shows as blank text. An entered 1 shows and turns red, while an
                // untouched cell keeps its colour.
                Assert.Equal("", view.GetRowCellDisplayText(row, view.Columns["S2"]));
                Assert.True(d.Edit("gvDetail", row, "S2", 1));
                Assert.Equal("1", view.GetRowCellDisplayText(row, view.Columns["S2"]));
                Assert.Equal(Color.Red, view.GetRowCellAppearance(row, view.Columns["S2"]).ForeColor);
                Assert.NotEqual(Color.Red, view.GetRowCellAppearance(row, view.Columns["S3"]).ForeColor);
                Assert.Contains(Enumerable.Range(1, view.RowCount - 1), i => view.IsCellMerged(i, view.Columns["Goods_No"]));
                // Goods_No cells merge exactly where a row has the same goods as the row above it,
                // and size cells never merge.
                for (int i = 1; i < view.RowCount; i++)
                {
                    bool sameGoods = Equals(view.GetRowCellValue(i, "Goods_No"), view.GetRowCellValue(i - 1, "Goods_No"));
                    Assert.Equal(sameGoods, view.IsCellMerged(i, view.Columns["Goods_No"]));
                    Assert.False(view.IsCellMerged(i, view.Columns["S1"]));
                }
                Assert.True(view.Columns["UnitPrice"].Visible);
            }
            // UnitPrice visibility depends on the user: it is shown for U001 and hidden for U002.
            using (var d = new Driver("U002"))
            {
                d.Query("W01", false, "C001");
                Assert.False(d.View("gvDetail").Columns["UnitPrice"].Visible);
            }
        }
    }
}
