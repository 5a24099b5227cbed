// Stand-in for DevExpress.Utils and DevExpress.Data, written on WinForms.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace DevExpress.Data
{
    /// <summary>合计类型</summary>
    public enum SummaryItemType { None, Sum }
}

namespace DevExpress.Utils
{
    /// <summary>显示格式类型</summary>
    public enum FormatType { None, Numeric }

    /// <summary>显示格式</summary>
    public class FormatInfo
    {
        /// <summary>
        /// This stub's FormatType has only None and Numeric; DevExpress also has DateTime and
        /// Custom.
        /// </summary>
        public FormatType FormatType { get; set; }
        public string FormatString { get; set; }

        internal string Format(object value)
        {
            if (value == null || value is DBNull) return "";
            if (FormatType == FormatType.Numeric && value is IFormattable f) return f.ToString(FormatString, null);
            return value.ToString();
        }
    }

    /// <summary>单元格外观</summary>
    public class AppearanceObject
    {
        public Color ForeColor { get; set; }
        public Color BackColor { get; set; }
    }

    /// <summary>等待窗口：创建即显示的小窗口，显示 Caption</summary>
    public class WaitDialogForm : Form
    {
        private readonly Label label = new Label { Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleCenter };

        public WaitDialogForm()
        {
            FormBorderStyle = FormBorderStyle.FixedToolWindow;
            StartPosition = FormStartPosition.CenterScreen;
            ShowInTaskbar = false;
            ControlBox = false;
            ClientSize = new Size(260, 60);
            Controls.Add(label);
            Caption = "请稍候...";
            Show();
        }

        public string Caption
        {
            get { return label.Text; }
            set
            {
                label.Text = value;
                if (IsHandleCreated) label.Refresh();
            }
        }
    }
}
