// Replacement of the ERP application server agents Torvoza.Fgs.Agent.Customer, Right, Goods and GoodsPicture, answering from the data file.
using System.IO;
using System.Linq;
using static Torvoza.Fgs.Agent.Db;

namespace Torvoza.Fgs.Agent
{
    /// <summary>渠道</summary>
    public static class Customer
    {
        /// <summary>结算方式（经销 / 寄售 / 买断）</summary>
        public static string GetCustomerMathod(string customerID) => S(Find("Customer", "Customer_ID", customerID), "Method");
    }

    /// <summary>权限</summary>
    public static class Right
    {
        public static bool IsHasOverCreditPower(string userNo) =>
            Rows("UserRight").Any(r => S(r, "UserNo") == userNo && S(r, "RightName") == "SortingOverCredit");
    }

    /// <summary>货品</summary>
    public static class Goods
    {
        /// <summary>货品尺码组的尺码名称，按 SizeNo（S1 起）</summary>
        public static string[] GetGoodsSizeList(string goodsNo)
        {
            string sizeClass = S(Find("Goods", "Goods_No", goodsNo), "Size_Class");
            return Rows("SizeClass").Where(r => S(r, "Size_Class") == sizeClass).OrderBy(r => I(r, "SizeNo")).Select(r => S(r, "SizeName")).ToArray();
        }
    }

    /// <summary>货品图片</summary>
    public static class GoodsPicture
    {
        public class PictureData
        {
            public string Url { get; set; }
        }

        /// <summary>图片地址；相对路径按数据文件所在目录解析为完整文件路径；无图片为 null</summary>
        public static PictureData GetGoodsPictureData(string goodsNo, string colorID, bool isThumbnail)
        {
            var r = Rows("GoodsPicture").FirstOrDefault(p => S(p, "Goods_No") == goodsNo && S(p, "ColorID") == colorID);
            if (r == null) return null;
            string url = S(r, "Url");
            return new PictureData { Url = url.Contains("://") || Path.IsPathRooted(url) ? url : Path.GetFullPath(Path.Combine(Path.GetDirectoryName(Path.GetFullPath(DataStore.FilePath)), url)) };
        }
    }
}
