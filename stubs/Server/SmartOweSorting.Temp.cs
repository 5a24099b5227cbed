// Replacement of the ERP application server agent Torvoza.Fgs.Agent.SmartOweSorting: temporary documents (临时保存) in the data file.
using System;
using System.Data;
using System.Linq;
using static Torvoza.Fgs.Agent.Db;

namespace Torvoza.Fgs.Agent
{
    public static partial class SmartOweSorting
    {
        private static readonly string[] TempTables = { "SmartSorting", "SmartSortingOptions", "SmartSortingFilter", "CustomerCondition", "GoodsCondition", "SmartSortingDetail" };

        /// <summary>临时单；"" 为空结构，未知单号为 null</summary>
        public static DataSet SelectSmartSortingByID(string id)
        {
            if (id != "" && Find("SmartSorting", "SmartSortingID", id) == null) return null;
            var ds = new DataSet();
            foreach (var name in TempTables)
            {
                var t = T(name).Clone();
                foreach (var r in Rows(name).Where(r => S(r, "SmartSortingID") == id)) t.ImportRow(r);
                if (name != "SmartSorting") t.Columns.Remove("SmartSortingID");
                ds.Tables.Add(t);
            }
            return ds;
        }

        /// <summary>存新临时单（明细为按渠道行），返回单号</summary>
        public static string SaveSmartSorting(DataSet ds)
        {
            string id = NextID("SmartSorting", "SmartSortingID", "LS");
            foreach (var name in TempTables.Where(ds.Tables.Contains))
            {
                bool conditions = name.EndsWith("Condition");
                foreach (DataRow r in ds.Tables[name].Rows)
                {
                    if (name == "SmartSortingDetail" && Enumerable.Range(1, MaxSize).All(i => I(r, "S" + i) == 0)) continue;
                    var n = T(name).NewRow();
                    CopyRow(r, n, conditions);
                    n["SmartSortingID"] = id;
                    T(name).Rows.Add(n);
                }
            }
            Set(Find("SmartSorting", "SmartSortingID", id), "Input_Time,BillType", DateTime.Now, "欠数配货");
            DataStore.Save();
            return id;
        }

        /// <summary>存新临时单（明细为渠道横排：渠道列按 Customer_ID 命名，FieldName 为 S1..），先转为按渠道行</summary>
        public static string SaveSmartSortingForCustomerHorizontal(DataSet ds, DataSet dsCustomer)
        {
            var horz = ds.Tables["SmartSortingDetail"];
            var rows = T("SmartSortingDetail").Clone();
            rows.Columns.Remove("SmartSortingID");
            foreach (var c in dsCustomer.Tables[0].Rows.Cast<DataRow>().Select(r => S(r, "Customer_ID")).Where(horz.Columns.Contains))
            {
                foreach (var r in horz.Rows.Cast<DataRow>().Where(r => I(r, c) != 0))
                {
                    var row = rows.Rows.Cast<DataRow>().FirstOrDefault(x => S(x, "Customer_ID") == c && S(x, "Goods_No") == S(r, "Goods_No") && S(x, "ColorID") == S(r, "ColorID") && S(x, "Long") == S(r, "Long"));
                    if (row == null)
                    {
                        row = rows.Rows.Add();
                        CopyRow(r, row, false);
                        row["Customer_ID"] = c;
                        for (int i = 1; i <= MaxSize; i++) row["S" + i] = 0;
                    }
                    row[S(r, "FieldName")] = I(r, c);
                }
            }
            ds.Tables.Remove(horz);
            rows.TableName = "SmartSortingDetail";
            ds.Tables.Add(rows);
            return SaveSmartSorting(ds);
        }

        public static void DeleteByID(string id)
        {
            foreach (var name in TempTables)
            {
                foreach (var r in Rows(name).Where(r => S(r, "SmartSortingID") == id).ToList()) T(name).Rows.Remove(r);
            }
            DataStore.Save();
        }

        /// <summary>用户的临时单列表</summary>
        public static DataSet SelectSmartSortingList(string userNo)
        {
            var t = new DataTable("SmartSortingList");
            foreach (var c in "SmartSortingID,Manual_ID,BillDate,OrderBeginDate,OrderEndDate,Warehouse_No,Warehouse_Na,Remark,Input_Time,Operator,UserName,Type,BillType".Split(','))
            {
                t.Columns.Add(c, T("SmartSorting").Columns.Contains(c) ? T("SmartSorting").Columns[c].DataType : typeof(string));
            }
            foreach (var r in Rows("SmartSorting").Where(r => S(r, "Operator") == userNo))
            {
                var n = t.Rows.Add();
                CopyRow(r, n, false);
                n["Warehouse_Na"] = Find("Warehouse", "Warehouse_No", S(r, "Warehouse_No"))?["Warehouse_Na"];
                n["UserName"] = Find("Users", "UserNo", userNo)?["UserName"];
            }
            return Wrap(t);
        }
    }
}
