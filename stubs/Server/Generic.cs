// Replacement of the ERP application server agent Torvoza.Fgs.Agent.Generic, answering from the data file.
using System;
using System.Data;
using System.Linq;
using static Torvoza.Fgs.Agent.Db;

namespace Torvoza.Fgs.Agent
{
    /// <summary>通用服务</summary>
    public static class Generic
    {
        public static DateTime GetServerDate() => DateTime.Now;

        /// <summary>用户的输出设置，按 OrdLst 排序</summary>
        public static DataSet SelectOutSettingData(string userNo, string moduleName)
        {
            var t = T("OutSetting").Clone();
            foreach (var r in Rows("OutSetting").Where(r => S(r, "UserNo") == userNo && S(r, "ModuleName") == moduleName).OrderBy(r => I(r, "OrdLst")))
            {
                t.ImportRow(r);
            }
            return Wrap(t);
        }

        /// <summary>以传入行替换该用户该模块的输出设置</summary>
        public static void SaveOutSettingData(DataSet ds)
        {
            var keys = ds.Tables[0].Rows.Cast<DataRow>().Select(r => S(r, "UserNo") + "\n" + S(r, "ModuleName")).Distinct().ToList();
            foreach (var r in Rows("OutSetting").Where(r => keys.Contains(S(r, "UserNo") + "\n" + S(r, "ModuleName"))).ToList())
            {
                T("OutSetting").Rows.Remove(r);
            }
            foreach (DataRow r in ds.Tables[0].Rows)
            {
                var n = T("OutSetting").NewRow();
                CopyRow(r, n, false);
                T("OutSetting").Rows.Add(n);
            }
            DataStore.Save();
        }

        /// <summary>取表数据：where 为拼在 "1=1" 之后的条件文本，按原样求值</summary>
        public static DataSet GetTableData(string tableName, string fieldList, string where)
        {
            var t = T(tableName).Clone();
            foreach (var r in T(tableName).Select("1=1" + where))
            {
                t.ImportRow(r);
            }
            if (fieldList.Trim() != "*")
            {
                t = new DataView(t).ToTable(tableName, false, fieldList.Split(',').Select(f => f.Trim()).ToArray());
            }
            return Wrap(t);
        }

        public static void RecordOperateLog(string userNo, int operateType, string fileName, string moduleName, string operateName, string billID, string remark)
        {
            T("OperateLog").Rows.Add(userNo, operateType, fileName, moduleName, operateName, billID, remark, DateTime.Now);
            DataStore.Save();
        }
    }
}
