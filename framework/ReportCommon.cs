/*
 * Holds a report result DataSet and filters output items down to those a scheme selects.
 */
using System.Data;
using System.Linq;
using Torvoza.Core;

namespace Torvoza.Report.Common
{
    /// <summary>
    /// 报表服务返回结果
    /// </summary>
    public class ResultDataSet
    {
        /// <summary>
        /// 结果数据
        /// </summary>
        public DataSet Result { get; set; }
    }

    /// <summary>
    /// 报表通用方法
    /// </summary>
    public static class ReportCommon
    {
        /// <summary>
        /// 按方案字段取已选输出项目（全部项目中 ID 在方案内的行）
        /// </summary>
        public static DataTable ConvertSelectedOutputItem(DataTable outputItems, DataTable schemeFields)
        {
            // Clone copies columns only; rows keep outputItems order, IDs compare as strings, and
            // duplicate scheme IDs add nothing. IDs 1,2,3 against scheme 3,1 give rows 1 and 3.
            DataTable result = outputItems.Clone();
            var ids = schemeFields.Rows.Cast<DataRow>().Select(r => ConvertService.ConvertToString(r["ID"])).ToList();
            foreach (DataRow row in outputItems.Rows)
            {
                if (ids.Contains(ConvertService.ConvertToString(row["ID"]))) result.ImportRow(row);
            }
            return result;
        }
    }
}
