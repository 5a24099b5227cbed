using System;
using System.Data;
using System.Linq;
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
                d.Click("btnNext");
                Assert.Equal("请输入仓库", d.Messages.Last());
                d.Get<Torvoza.Controls.SelectControl>("sltWarehouse").SetValue("W01");
                d.Click("btnNext");
                Assert.Equal("请选择渠道", d.Messages.Last());
                Assert.Equal(0, d.Page);
                d.PickChannels("C001");
                d.Click("btnNext");
                Assert.Equal(1, d.Page);
                d.Click("btnPrevious");
                Assert.Equal(0, d.Page);
            }
        }

        [Fact]
        public void RowView_Query_ShowsOwedAndUsableFromData()
        {
            using (var d = new Driver())
            {
                d.Query("W01", false, "C001", "C002");
                Assert.Equal(4, d.View("gvDetail").RowCount);
                var info = d.Table("dgOtherInfo");
                DataRow owe = info.Select("Goods_No='G001' AND ColorID='01' AND Customer_ID='C001' AND ItemKey='OrderOweDetail'").Single();
                DataRow usable = info.Select("Goods_No='G001' AND ColorID='01' AND Customer_ID='C002' AND ItemKey='UsableStock'").Single();
                Assert.Equal(new[] { 1, 3, 3, 3, 1 }, Enumerable.Range(1, 5).Select(i => Convert.ToInt32(owe["S" + i])));
                Assert.Equal(new[] { 2, 4, 1, 0, 1 }, Enumerable.Range(1, 5).Select(i => Convert.ToInt32(usable["S" + i])));
                Assert.Equal("XXL", d.View("gvDetail").Columns["S5"].Caption);
                Assert.NotEmpty(info.Select("ItemKey='SalesData'"));
            }
        }
    }
}
