// Replacement of the ERP application server: owed, stock and delivery figures computed from the data file.
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using static Torvoza.Fgs.Agent.Db;
using Key = System.ValueTuple<string, string, string, string>;

namespace Torvoza.Fgs.Agent
{
    /// <summary>
    /// 按 (渠道, 货号, 颜色, 内长) 汇总的尺码数字。订单日期 = 今天 - OrderDayOffset 天；
    /// 配货单 Status：0 已保存未发货，1 已发货在途，2 已收货。
    /// </summary>
    internal class Figures
    {
        public readonly int N = MaxSize;
        public readonly Dictionary<Key, int[]> Ordered, Owed, FutureOwed, Stock, Usable, Sales, Wait, Way, History, TotalOrdered, TotalOwed;
        private readonly string wh, type;

        public Figures(string warehouse, string orderType, DateTime from, DateTime to)
        {
            wh = warehouse;
            type = orderType;
            Ordered = Sum(Orders(type, r => InRange(r, from, to)));
            Owed = Minus(Ordered, Sum(Sorted(h => S(h, "Type") == type)));
            FutureOwed = Minus(Sum(Orders("期货", r => true)), Sum(Sorted(h => S(h, "Type") == "期货")));
            Stock = Sum(Rows("Stock").Where(r => S(r, "Warehouse_No") == wh).Select(r => (K("", r), r)));
            Wait = Sum(Sorted(h => I(h, "Status") == 0));
            Usable = Minus(Stock, Total(Wait));
            Way = Sum(Sorted(h => I(h, "Status") == 1));
            History = Sum(Sorted(h => I(h, "Status") >= 1));
            Sales = Sum(Rows("Sales").Select(r => (K(S(r, "Customer_ID"), r), r)));
            TotalOrdered = Total(Ordered);
            TotalOwed = Total(Owed);
        }

        public static Key Line(Key k) => ("", k.Item2, k.Item3, k.Item4);

        public int[] Get(Dictionary<Key, int[]> d, Key k) => d.TryGetValue(k, out var v) ? v : new int[N];

        /// <summary>其他信息项目的尺码数字；价格项目为 null</summary>
        public int[] Qty(string item, Key k)
        {
            switch (item)
            {
                case "UsableStock": return Get(Usable, Line(k));
                case "OrderOweDetail": return Get(Owed, k);
                case "OrderDetail": return Get(Ordered, k);
                case "StockData": return Get(Stock, Line(k));
                case "SalesData": return Get(Sales, k);
                case "WaitDelivery": return Get(Wait, k);
                case "DeliveryForWay": return Get(Way, k);
                case "FuturesNoSorting": return Get(FutureOwed, k);
                case "HistoryDelivery": return Get(History, k);
                case "TotalOrderDetail": return Get(TotalOrdered, Line(k));
                case "TotalOrderOweDetail": return Get(TotalOwed, Line(k));
                default: return null;
            }
        }

        /// <summary>吊牌价、折扣（订单的，否则渠道的）、结算价</summary>
        public decimal? Price(string item, Key k)
        {
            decimal dp = D(Find("Goods", "Goods_No", k.Item2), "DpPrice");
            var order = Rows("Orders").FirstOrDefault(r => S(r, "Warehouse_No") == wh && S(r, "Type") == type && K(S(r, "Customer_ID"), r).Equals(k) && !(r["Discount"] is DBNull));
            decimal disc = order != null ? D(order, "Discount") : D(Find("Customer", "Customer_ID", k.Item1), "Discount");
            switch (item)
            {
                case "DpPrice": return dp;
                case "Discount": return disc;
                case "BalancePrice": return Math.Round(dp * disc, 2);
                default: return null;
            }
        }

        private static bool InRange(DataRow r, DateTime from, DateTime to)
        {
            var date = DateTime.Today.AddDays(-I(r, "OrderDayOffset"));
            return date >= from.Date && date <= to.Date;
        }

        private static Key K(string customer, DataRow r) => (customer, S(r, "Goods_No"), S(r, "ColorID"), S(r, "Long"));

        private IEnumerable<(Key, DataRow)> Orders(string orderType, Func<DataRow, bool> when) =>
            Rows("Orders").Where(r => S(r, "Warehouse_No") == wh && S(r, "Type") == orderType && when(r)).Select(r => (K(S(r, "Customer_ID"), r), r));

        /// <summary>本仓配货单明细，键带单据的渠道</summary>
        private IEnumerable<(Key, DataRow)> Sorted(Func<DataRow, bool> head)
        {
            var heads = Rows("Sorting").Where(h => S(h, "Warehouse_No") == wh && head(h)).ToDictionary(h => S(h, "SortingID"), h => S(h, "Customer_ID"));
            return Rows("SortingDetail").Where(d => heads.ContainsKey(S(d, "SortingID"))).Select(d => (K(heads[S(d, "SortingID")], d), d));
        }

        private Dictionary<Key, int[]> Sum(IEnumerable<(Key, DataRow)> items)
        {
            var result = new Dictionary<Key, int[]>();
            foreach (var (k, r) in items)
            {
                if (!result.TryGetValue(k, out var a)) result[k] = a = new int[N];
                for (int i = 0; i < N; i++) a[i] += I(r, "S" + (i + 1));
            }
            return result;
        }

        private Dictionary<Key, int[]> Total(Dictionary<Key, int[]> d) =>
            d.GroupBy(p => Line(p.Key)).ToDictionary(g => g.Key, g => Enumerable.Range(0, N).Select(i => g.Sum(p => p.Value[i])).ToArray());

        private Dictionary<Key, int[]> Minus(Dictionary<Key, int[]> a, Dictionary<Key, int[]> b) =>
            a.ToDictionary(p => p.Key, p => p.Value.Select((v, i) => Math.Max(0, v - Get(b, p.Key)[i])).ToArray());
    }
}
