// Replacement of the ERP report server agent Torvoza.Report.Agent (output items and schemes), answering from the data file.
using System.Data;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using Newtonsoft.Json;
using Torvoza.Fgs.Agent;
using static Torvoza.Fgs.Agent.Db;

namespace Torvoza.Report.Agent
{
    /// <summary>报表服务入口</summary>
    public static class Service
    {
        public static ReportService.ReportService GetReportService(bool isNew) => new ReportService.ReportService();
    }

    /// <summary>输出项目方案（表 ReportScheme、ReportSchemeField）</summary>
    public static class ReportScheme
    {
        public static DataTable SelectSchemeListByModuleIDAndUserNo(string moduleID, string userNo)
        {
            var t = T("ReportScheme").Clone();
            foreach (var r in Rows("ReportScheme").Where(r => S(r, "ModuleID") == moduleID && S(r, "UserNo") == userNo)) t.ImportRow(r);
            return t;
        }

        public static DataSet SelectSchemeFieldBySchemeID(string schemeID)
        {
            var t = T("ReportSchemeField").Clone();
            foreach (var r in Rows("ReportSchemeField").Where(r => S(r, "SchemeID") == schemeID)) t.ImportRow(r);
            t.Columns.Remove("SchemeID");
            return Wrap(t);
        }

        public static void SaveAsScheme(string schemeName, string moduleID, string userNo, bool isDefault, DataSet fields)
        {
            string id = NextID("ReportScheme", "SchemeID", "FA");
            T("ReportScheme").Rows.Add(id, schemeName, moduleID, userNo, isDefault);
            SaveScheme(id, fields);
        }

        /// <summary>以传入字段替换方案字段</summary>
        public static void SaveScheme(string schemeID, DataSet fields)
        {
            foreach (var r in Rows("ReportSchemeField").Where(r => S(r, "SchemeID") == schemeID).ToList()) T("ReportSchemeField").Rows.Remove(r);
            foreach (DataRow r in fields.Tables[0].Rows)
            {
                var n = T("ReportSchemeField").NewRow();
                CopyRow(r, n, false);
                n["SchemeID"] = schemeID;
                T("ReportSchemeField").Rows.Add(n);
            }
            DataStore.Save();
        }
    }
}

namespace Torvoza.Report.Agent.ReportService
{
    /// <summary>报表服务</summary>
    public class ReportService
    {
        /// <summary>输出项目：gzip 压缩的 UTF-8 JSON { Result = DataSet(OutputItem) }</summary>
        public byte[] GetOutputItem(string reportDll, string moduleID, string userNo)
        {
            string json = JsonConvert.SerializeObject(new { Result = Wrap(T("OutputItem").Copy()) });
            using (var ms = new MemoryStream())
            {
                using (var gz = new GZipStream(ms, CompressionMode.Compress))
                {
                    var bytes = Encoding.UTF8.GetBytes(json);
                    gz.Write(bytes, 0, bytes.Length);
                }
                return ms.ToArray();
            }
        }
    }
}
