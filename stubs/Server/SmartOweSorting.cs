// Replacement of the ERP application server agent Torvoza.Fgs.Agent.SmartOweSorting (智能欠数配货), answering from the data file.
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using static Torvoza.Fgs.Agent.Db;
using Key = System.ValueTuple<string, string, string, string>;

namespace Torvoza.Fgs.Agent
{
    /// <summary>智能欠数配货</summary>
    public static partial class SmartOweSorting
    {
        /// <summary>欠数查询（按渠道行）</summary>
        public static DataSet SelectSortingData(string warehouse, DataSet customerParam, DataSet goodsParam, DataSet filter, DataSet otherInfoItem, string type)
        {
            var f = NewFigures(warehouse, filter, type);
            var chans = Channels(customerParam);
            var lines = Lines(f, chans, goodsParam, filter);
            var ds = new DataSet();
            var main = Table(ds, "SortingData", f.N, "Goods_No,Goods_Name,Size_Class,ColorID,Color,Long,Customer_ID,Abbrev,S*,Quantity:i,DpPrice:d,Discount:d,UnitPrice:d,Amount:d");
            var outFields = OutFields(filter, main);
            var info = Table(ds, "GoodsInformation", f.N, "Goods_No,ColorID,Long,Customer_ID,ItemKey,ItemName,S*,Quantity:i,DpPrice:d,Discount:d,BalancePrice:d,BalanceAmount:d");
            var totals = new HashSet<string>();
            foreach (var k in lines)
            {
                var g = Find("Goods", "Goods_No", k.Item2);
                var r = main.Rows.Add(k.Item2, g["Goods_Name"], g["Size_Class"], k.Item3, ColorName(k.Item3), k.Item4, k.Item1, Find("Customer", "Customer_ID", k.Item1)["Abbrev"]);
                r["DpPrice"] = f.Price("DpPrice", k);
                r["Discount"] = f.Price("Discount", k);
                r["UnitPrice"] = f.Price("BalancePrice", k);
                foreach (var c in outFields) r[c] = g[c];
                foreach (DataRow it in otherInfoItem.Tables[0].Rows)
                {
                    string key = S(it, "ItemName");
                    bool total = key.StartsWith("Total");
                    if (total && !totals.Add(key + Figures.Line(k))) continue;
                    var ir = info.Rows.Add(k.Item2, k.Item3, k.Item4, total ? "" : k.Item1, key, it["ItemCaption"]);
                    var q = f.Qty(key, k);
                    if (q != null)
                    {
                        for (int i = 0; i < f.N; i++) ir["S" + (i + 1)] = q[i];
                        ir["Quantity"] = q.Sum();
                        ir["BalanceAmount"] = q.Sum() * f.Price("BalancePrice", k);
                    }
                    else if (info.Columns.Contains(key))
                    {
                        ir[key] = (object)f.Price(key, k) ?? DBNull.Value;
                    }
                }
            }
            AddCredit(ds, chans);
            AddSizeCancel(ds, lines);
            return ds;
        }

        /// <summary>欠数查询（渠道横排：每款色长尺码一行，每渠道一列）</summary>
        public static DataSet SelectSortingDataForCustomerHorizontal(string warehouse, DataSet customerParam, DataSet goodsParam, DataSet filter, DataSet otherInfoItem, string type)
        {
            var f = NewFigures(warehouse, filter, type);
            var chans = Channels(customerParam);
            var lines = Lines(f, chans, goodsParam, filter).Select(Figures.Line).Distinct().ToList();
            var ds = new DataSet();
            var main = Table(ds, "SortingData", f.N, "Goods_No,Goods_Name,Size_Class,ColorID,Color,Long,Size,FieldName,UsableStockQuantity:i,SumAssignQuantity:i");
            var outFields = OutFields(filter, main);
            var customer = Table(ds, "Customer", 0, "Customer_ID,Abbrev");
            var info = Table(ds, "GoodsInformation", 0, "Goods_No,Goods_Name,ColorID,Color,Long,Size,ItemKey,ItemName");
            foreach (var c in chans)
            {
                main.Columns.Add(c, typeof(int)).DefaultValue = 0;
                info.Columns.Add(c, typeof(decimal));
                customer.Rows.Add(c, Find("Customer", "Customer_ID", c)["Abbrev"]);
            }
            foreach (var l in lines)
            {
                var g = Find("Goods", "Goods_No", l.Item2);
                var sizes = Goods.GetGoodsSizeList(l.Item2);
                var usable = f.Get(f.Usable, l);
                for (int i = 0; i < f.N; i++)
                {
                    if (!chans.Any(c => f.Get(f.Owed, (c, l.Item2, l.Item3, l.Item4))[i] > 0)) continue;
                    string size = i < sizes.Length ? sizes[i] : "";
                    var r = main.Rows.Add(l.Item2, g["Goods_Name"], g["Size_Class"], l.Item3, ColorName(l.Item3), l.Item4, size, "S" + (i + 1), usable[i]);
                    foreach (var c in outFields) r[c] = g[c];
                    foreach (DataRow it in otherInfoItem.Tables[0].Rows)
                    {
                        string key = S(it, "ItemName");
                        var ir = info.Rows.Add(l.Item2, g["Goods_Name"], l.Item3, r["Color"], l.Item4, size, key, it["ItemCaption"]);
                        foreach (var c in chans)
                        {
                            Key k = (c, l.Item2, l.Item3, l.Item4);
                            var q = f.Qty(key, k);
                            ir[c] = q != null ? q[i] : f.Price(key, k) ?? 0;
                        }
                    }
                }
            }
            AddCredit(ds, chans);
            AddSizeCancel(ds, lines);
            return ds;
        }

        /// <summary>当前欠数与可用库存（保存前检查），每渠道每款色长每个尺码一行</summary>
        public static DataSet GetOweAndUsableStockData(string warehouse, DataSet channelIDs, DataSet goodsNos, DataSet filter)
        {
            var f = NewFigures(warehouse, filter, Convert.ToString(FilterValue(filter, "Type")));
            var goods = goodsNos.Tables[0].Rows.Cast<DataRow>().Select(r => S(r, "Goods_No")).ToList();
            var lines = f.Ordered.Keys.Concat(f.Stock.Keys).Select(Figures.Line).Where(l => goods.Contains(l.Item2)).Distinct().ToList();
            var t = Table(new DataSet(), "OweAndUsableStock", 0, "Goods_No,ColorID,Long,Customer_ID,FieldName,OweQt:i,UsableStockQt:i");
            foreach (var c in channelIDs.Tables[0].Rows.Cast<DataRow>().Select(r => S(r, "Customer_ID")).Distinct())
            {
                foreach (var l in lines)
                {
                    var owe = f.Get(f.Owed, (c, l.Item2, l.Item3, l.Item4));
                    var usable = f.Get(f.Usable, l);
                    for (int i = 0; i < f.N; i++) t.Rows.Add(l.Item2, l.Item3, l.Item4, c, "S" + (i + 1), owe[i], usable[i]);
                }
            }
            return t.DataSet;
        }

        /// <summary>保存配货单（按渠道行），每渠道一张，返回单号（逗号分隔）</summary>
        public static string Save(string warehouse, DateTime billDate, string type, DataSet saveData, string userNo, string manualID, string remark)
        {
            var ids = new List<string>();
            foreach (var grp in saveData.Tables[0].Rows.Cast<DataRow>().GroupBy(r => S(r, "Customer_ID")))
            {
                var id = NewSorting(warehouse, billDate, type, grp.Key, saveData.Tables["AccountingData"], userNo, manualID, remark);
                foreach (var r in grp)
                {
                    var q = Enumerable.Range(1, MaxSize).Select(i => I(r, "S" + i)).ToArray();
                    AddSortingDetail(id, r, q, D(r, "DpPrice"), D(r, "Discount"), D(r, "UnitPrice"));
                }
                ids.Add(id);
            }
            DataStore.Save();
            return string.Join(",", ids);
        }

        /// <summary>保存配货单（渠道横排），价格取自 balanceData 的 BalancePrice / Discount 行</summary>
        public static string SaveForCustomerHorizontal(string warehouse, DateTime billDate, string type, DataSet customers, DataSet saveData, DataSet balanceData, string userNo, string manualID, string remark)
        {
            var ids = new List<string>();
            var rows = saveData.Tables[0].Rows.Cast<DataRow>().ToList();
            var prices = balanceData.Tables[0].Rows.Cast<DataRow>().ToList();
            foreach (var c in customers.Tables[0].Rows.Cast<DataRow>().Select(r => S(r, "Customer_ID")))
            {
                var mine = rows.Where(r => saveData.Tables[0].Columns.Contains(c) && I(r, c) != 0).ToList();
                if (mine.Count == 0) continue;
                var id = NewSorting(warehouse, billDate, type, c, saveData.Tables["AccountingData"], userNo, manualID, remark);
                foreach (var grp in mine.GroupBy(r => (S(r, "Goods_No"), S(r, "ColorID"), S(r, "Long"))))
                {
                    var q = new int[MaxSize];
                    foreach (var r in grp) q[int.Parse(S(r, "FieldName").Substring(1)) - 1] += I(r, c);
                    var first = grp.First();
                    decimal Price(string item) => prices.Where(p => S(p, "ItemKey") == item && S(p, "Goods_No") == S(first, "Goods_No") && S(p, "ColorID") == S(first, "ColorID")
                        && S(p, "Long") == S(first, "Long")).Select(p => D(p, c)).FirstOrDefault();
                    AddSortingDetail(id, first, q, D(Find("Goods", "Goods_No", S(first, "Goods_No")), "DpPrice"), Price("Discount"), Price("BalancePrice"));
                }
                ids.Add(id);
            }
            DataStore.Save();
            return string.Join(",", ids);
        }

        private static string NewSorting(string warehouse, DateTime billDate, string type, string customerID, DataTable accounting, string userNo, string manualID, string remark)
        {
            var h = T("Sorting").NewRow();
            var acc = accounting?.Rows.Cast<DataRow>().FirstOrDefault(r => S(r, "Customer_ID") == customerID);
            if (acc != null) CopyRow(acc, h, false);
            string id = NextID("Sorting", "SortingID", "PH");
            Set(h, "SortingID,Warehouse_No,Customer_ID,BillDate,Type,Manual_ID,Remark,Operator,Input_Time,Status", id, warehouse, customerID, billDate, type, manualID, remark, userNo, DateTime.Now, 0);
            T("Sorting").Rows.Add(h);
            return id;
        }

        private static void AddSortingDetail(string id, DataRow line, int[] q, decimal dpPrice, decimal discount, decimal unitPrice)
        {
            var d = T("SortingDetail").NewRow();
            for (int i = 0; i < q.Length; i++) d["S" + (i + 1)] = q[i];
            Set(d, "SortingID,Goods_No,ColorID,Long,Quantity,DpPrice,Discount,UnitPrice,Amount", id, line["Goods_No"], line["ColorID"], line["Long"], q.Sum(), dpPrice, discount, unitPrice, q.Sum() * unitPrice);
            T("SortingDetail").Rows.Add(d);
        }

        private static object FilterValue(DataSet filter, string name) =>
            filter.Tables[0].Rows.Cast<DataRow>().Where(r => S(r, "FieldName") == name).Select(r => r["Data"]).FirstOrDefault();

        private static Figures NewFigures(string warehouse, DataSet filter, string type) =>
            new Figures(warehouse, type, Convert.ToDateTime(FilterValue(filter, "order_datebegin")), Convert.ToDateTime(FilterValue(filter, "order_dateend")));

        internal static List<string> Channels(DataSet customerParam) =>
            customerParam == null ? new List<string>() : customerParam.Tables["__customer__$customer_id$"].Rows.Cast<DataRow>().Select(r => S(r, "Customer_ID")).Distinct().ToList();

        /// <summary>所选渠道有欠数的款色长（未选货号为全部货号；不含零库存时去掉无可用库存的）</summary>
        private static List<Key> Lines(Figures f, List<string> chans, DataSet goodsParam, DataSet filter)
        {
            var goods = goodsParam?.Tables["__goods__$goods_no$"].Rows.Cast<DataRow>().Select(r => S(r, "Goods_No")).ToList();
            string stockEmpty = Convert.ToString(FilterValue(filter, "chkstockempty"));
            bool withEmpty = stockEmpty == "1" || stockEmpty.Equals("true", StringComparison.OrdinalIgnoreCase);
            return f.Owed.Where(p => chans.Contains(p.Key.Item1) && (goods == null || goods.Contains(p.Key.Item2)) && p.Value.Sum() > 0
                    && (withEmpty || f.Get(f.Usable, Figures.Line(p.Key)).Sum() > 0))
                .Select(p => p.Key).OrderBy(k => k.Item2).ThenBy(k => k.Item3).ThenBy(k => k.Item4).ThenBy(k => chans.IndexOf(k.Item1)).ToList();
        }

        /// <summary>所选货品输出项目（OutPutFilter$Goods$）加为明细列</summary>
        private static List<string> OutFields(DataSet filter, DataTable main)
        {
            var fields = filter.Tables.Contains("OutPutFilter$Goods$")
                ? filter.Tables["OutPutFilter$Goods$"].Rows.Cast<DataRow>().Select(r => S(r, "FieldName")).Where(c => T("Goods").Columns.Contains(c) && !main.Columns.Contains(c)).Distinct().ToList()
                : new List<string>();
            foreach (var c in fields) main.Columns.Add(c, T("Goods").Columns[c].DataType);
            return fields;
        }

        private static void AddCredit(DataSet ds, List<string> chans)
        {
            var t = Table(ds, "CreditInformation", 0, "Customer_ID,ItemName,ItemValue:d");
            foreach (var c in chans)
            {
                var v = SmartSorting.Credit(c);
                t.Rows.Add(c, "累计应收", v["AllCustomerAccount"]);
                t.Rows.Add(c, "信用额度", v["CreditAmount"]);
                t.Rows.Add(c, "本次配货", 0);
                t.Rows.Add(c, "出货订金代付比例", v["PrepaidRatio"]);
                t.Rows.Add(c, "订金代付", 0);
                t.Rows.Add(c, "可用信用", v["CreditAmount"] - v["AllCustomerAccount"]);
            }
        }

        private static void AddSizeCancel(DataSet ds, IEnumerable<Key> lines)
        {
            var set = new HashSet<Key>(lines.Select(Figures.Line));
            var rows = Rows("GoodsSizeCancel").Where(r => set.Contains(("", S(r, "Goods_No"), S(r, "ColorID"), S(r, "Long")))).ToList();
            if (rows.Count == 0) return;
            var t = Table(ds, "GoodsSizeCancelDetail", 0, "Goods_No,ColorID,Long,FieldName");
            foreach (var r in rows) t.Rows.Add(r["Goods_No"], r["ColorID"], r["Long"], r["FieldName"]);
        }

        private static object ColorName(string colorID) => Find("Color", "ColorID", colorID)?["Color"];

        /// <summary>建表：列以逗号分隔，":i" 整数、":d" 金额（缺省 0），"S*" 为 S1..Sn</summary>
        private static DataTable Table(DataSet ds, string name, int n, string columns)
        {
            var t = ds.Tables.Add(name);
            foreach (var c in columns.Split(',').SelectMany(c => c == "S*" ? Enumerable.Range(1, n).Select(i => "S" + i + ":i") : new[] { c }))
            {
                var p = c.Split(':');
                var col = t.Columns.Add(p[0], p.Length == 1 ? typeof(string) : p[1] == "i" ? typeof(int) : typeof(decimal));
                if (p.Length > 1) col.DefaultValue = 0;
            }
            return t;
        }
    }
}
