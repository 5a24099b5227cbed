// Replacement of the ERP application server: the data file that the agents answer from.
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Xml;

namespace Torvoza.Fgs.Agent
{
    /// <summary>数据文件（DataSet XML，含架构）</summary>
    public static class DataStore
    {
        private static string filePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SeedData.xml");
        private static DataSet data;

        public static string FilePath
        {
            get { return filePath; }
            set { filePath = value; data = null; }
        }

        public static DataSet Data
        {
            get
            {
                if (data == null)
                {
                    data = new DataSet();
                    data.ReadXml(filePath, XmlReadMode.ReadSchema);
                }
                return data;
            }
        }

        public static void Save()
        {
            using (var w = XmlWriter.Create(filePath, new XmlWriterSettings { Indent = true, IndentChars = " " }))
            {
                Data.WriteXml(w, XmlWriteMode.WriteSchema);
            }
        }
    }

    /// <summary>数据读取辅助</summary>
    internal static class Db
    {
        public static DataTable T(string name) => DataStore.Data.Tables[name];

        public static IEnumerable<DataRow> Rows(string name) => T(name).Rows.Cast<DataRow>();

        public static string S(DataRow r, string col) => Convert.ToString(r[col]);

        public static int I(DataRow r, string col) => r[col] is DBNull ? 0 : Convert.ToInt32(r[col]);

        public static decimal D(DataRow r, string col) => r[col] is DBNull ? 0 : Convert.ToDecimal(r[col]);

        public static int MaxSize => int.Parse(Option("MaxSizeCount"));

        public static string Option(string name) => Rows("Options").Where(r => S(r, "Name") == name).Select(r => S(r, "Data")).FirstOrDefault();

        public static DataRow Find(string table, string col, string value) => Rows(table).FirstOrDefault(r => S(r, col) == value);

        /// <summary>新单号：前缀 + 最大序号 + 1</summary>
        public static string NextID(string table, string col, string prefix)
        {
            int max = Rows(table).Select(r => S(r, col)).Where(s => s.StartsWith(prefix))
                .Select(s => int.TryParse(s.Substring(prefix.Length), out int n) ? n : 0).DefaultIfEmpty().Max();
            return prefix + (max + 1).ToString("D4");
        }

        /// <summary>把行的同名列值拷入目标行，addColumns 时目标缺列则补列</summary>
        public static void CopyRow(DataRow from, DataRow to, bool addColumns)
        {
            foreach (DataColumn c in from.Table.Columns)
            {
                if (!to.Table.Columns.Contains(c.ColumnName))
                {
                    if (!addColumns) continue;
                    to.Table.Columns.Add(c.ColumnName, c.DataType);
                }
                to[c.ColumnName] = from[c];
            }
        }

        /// <summary>按逗号分隔的列名依次赋值</summary>
        public static void Set(DataRow r, string columns, params object[] values)
        {
            var cols = columns.Split(',');
            for (int i = 0; i < cols.Length; i++) r[cols[i]] = values[i];
        }

        public static DataSet Wrap(DataTable t)
        {
            var ds = new DataSet();
            ds.Tables.Add(t);
            return ds;
        }
    }
}
