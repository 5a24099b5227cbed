/*
 * Static helpers used by the forms: a process-wide user number, DataTable lookups that return null
 * for a missing table or row instead of throwing, a grid column fit, and an image loader that
 * accepts a local path or a web address and turns any failure into null.
 */
using System;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using DevExpress.XtraGrid.Views.Grid;
using Torvoza.Core;

namespace Torvoza.Common
{
    /// <summary>
    /// 全局对象
    /// </summary>
    public static class GlobalObject
    {
        /// <summary>
        /// 登录用户编号（宿主程序登录后设置）
        /// </summary>
        public static string UserID { get; set; }
    }

    /// <summary>
    /// 单据处理方式
    /// </summary>
    public enum HandleBillType
    {
        /// <summary>
        /// 新单
        /// </summary>
        New
    }

    /// <summary>
    /// 通用方法
    /// </summary>
    public static class GenericCommon
    {
        /// <summary>
        /// 按条件取表中第一行，无则为 null
        /// </summary>
        public static DataRow GetDataRowByDataTableSelect(DataTable table, string filter)
        {
            if (table == null) return null;
            DataRow[] rows = table.Select(filter);
            // Takes the first match in Select's order, and no match gives null.
            return rows.Length > 0 ? rows[0] : null;
        }

        /// <summary>
        /// 表装入数据集
        /// </summary>
        public static DataSet GetDataTableDataSet(DataTable table)
        {
            DataSet result = new DataSet();
            // An ADO.NET table can belong to only one DataSet, so passing a table that is already
            // in one throws.
            result.Tables.Add(table);
            return result;
        }

        /// <summary>
        /// 表格列自适应宽度
        /// </summary>
        public static void GridViewBestFitColumns(GridView view)
        {
            view.BestFitColumns();
        }

        /// <summary>
        /// 表是否有行
        /// </summary>
        public static bool IsHasRow(DataTable table)
        {
            return table != null && table.Rows.Count > 0;
        }

        /// <summary>
        /// 按主键列取值，无则为 null
        /// </summary>
        public static object GetValueFromDataTableByKey(DataTable table, string valueColumn, object[] keyColumns, object[] keyValues)
        {
            if (table == null) return null;
            // keyColumns and keyValues pair by index, and every pair must match as strings, so
            // DBNull equals "" and 5 equals "5"; with keys {"A","B"} and values {1,"x"}, the first
            // row with A=1 and B="x" is returned.
            DataRow row = table.Rows.Cast<DataRow>().FirstOrDefault(r => keyColumns.Select((k, i) => ConvertService.ConvertToString(r[k.ToString()]) == ConvertService.ConvertToString(keyValues[i])).All(b => b));
            return row == null ? null : row[valueColumn];
        }

        /// <summary>
        /// 读取网址（或文件）中的图片，空地址或读取失败为 null
        /// </summary>
        public static Image GetPictureFromWebUrl(string url)
        {
            if (string.IsNullOrWhiteSpace(url)) return null;
            try
            {
                byte[] data;
                // An existing file path is read from disk, and anything else is treated as a URL
                // and downloaded.
                if (File.Exists(url))
                {
                    data = File.ReadAllBytes(url);
                }
                else
                {
                    using (WebClient client = new WebClient())
                    {
                        data = client.DownloadData(url);
                    }
                }
                return Image.FromStream(new MemoryStream(data));
            }
            catch (Exception)
            {
                // A missing file, a download error and undecodable bytes all end here.
                return null;
            }
        }
    }
}
