/*
 * Sets the shared user number and data file path from app settings before running the sorting
 * form, because the forms read both from static state.
 */
using System;
using System.Configuration;
using System.IO;
using System.Windows.Forms;

namespace SmartOweSorting.Example
{
    /// <summary>
    /// 宿主程序的部分：登录设置中的用户，指向数据文件，打开智能欠数配货
    /// </summary>
    internal static class Program
    {
        [STAThread]
        private static void Main()
        {
            Application.EnableVisualStyles();
            Torvoza.Common.GlobalObject.UserID = ConfigurationManager.AppSettings["UserNo"];
            // A relative DataFile setting resolves under the program directory.
            Torvoza.Fgs.Agent.DataStore.FilePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ConfigurationManager.AppSettings["DataFile"]);
            Application.Run(new Torvoza.Eip.SmartOweSortingForm());
        }
    }
}
