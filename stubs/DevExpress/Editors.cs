// Stand-in for DevExpress XtraEditors, written on WinForms.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraEditors.Controls
{
    public enum ButtonPredefines { Ellipsis, Combo }

    /// <summary>编辑框右侧按钮</summary>
    public class EditorButton
    {
        internal EditorButtonCollection Owner;

        public ButtonPredefines Kind { get; set; }
        public int Index => Owner.IndexOf(this);
        public event EventHandler Click;

        internal void RaiseClick() => Click?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>按钮集合，变更时重新排列按钮</summary>
    public class EditorButtonCollection
    {
        private readonly List<EditorButton> list = new List<EditorButton>();
        internal event EventHandler Changed;

        public EditorButton this[int index] => list[index];

        public void Insert(int index, EditorButton button)
        {
            button.Owner = this;
            list.Insert(index, button);
            Changed?.Invoke(this, EventArgs.Empty);
        }

        public int IndexOf(EditorButton button) => list.IndexOf(button);
        public IEnumerator<EditorButton> GetEnumerator() => list.GetEnumerator();
    }

    public delegate void ButtonPressedEventHandler(object sender, ButtonPressedEventArgs e);

    public class ButtonPressedEventArgs : EventArgs
    {
        public ButtonPressedEventArgs(EditorButton button) { Button = button; }

        public EditorButton Button { get; }
    }

    public delegate void BaseContainerValidateEditorEventHandler(object sender, BaseContainerValidateEditorEventArgs e);

    /// <summary>单元格编辑值校验参数</summary>
    public class BaseContainerValidateEditorEventArgs : EventArgs
    {
        public BaseContainerValidateEditorEventArgs(object value) { Value = value; }

        /// <summary>
        /// A handler cannot replace Value in this stub, unlike DevExpress, where the
        /// ValidatingEditor handler may assign a new Value.
        /// </summary>
        public object Value { get; }
        public bool Valid { get; set; } = true;
        public string ErrorText { get; set; } = "";
    }
}

namespace DevExpress.XtraEditors.Repository
{
    public class RepositoryItemTextEdit
    {
        internal TextBox Box;

        /// <summary>DisableTextEditor 时文字只读</summary>
        public TextEditStyles TextEditStyle
        {
            get { return Box.ReadOnly ? TextEditStyles.DisableTextEditor : TextEditStyles.Standard; }
            set { Box.ReadOnly = value == TextEditStyles.DisableTextEditor; }
        }
    }

    public class RepositoryItemButtonEdit : RepositoryItemTextEdit
    {
        public RepositoryItemButtonEdit() { Buttons.Insert(0, new EditorButton()); }

        public EditorButtonCollection Buttons { get; } = new EditorButtonCollection();
    }

    public class RepositoryItemComboBox
    {
        internal RepositoryItemComboBox(ComboBox box) { Items = box.Items; }

        public ComboBox.ObjectCollection Items { get; }
    }
}

namespace DevExpress.XtraEditors
{
    public enum SplitPanelVisibility { Panel1, Panel2 }

    public enum TextEditStyles { Standard, DisableTextEditor }

    /// <summary>编辑器基类：EditValue 读写显示的值</summary>
    public class BaseEdit : Control
    {
        public virtual object EditValue
        {
            // Here EditValue reads back Text as a string, and a null or DBNull value reads back as
            // an empty string, unlike DevExpress editors, which keep the assigned object.
            get { return Text; }
            set { Text = IsEmpty(value) ? "" : value.ToString(); }
        }

        internal static bool IsEmpty(object value) => value == null || value is DBNull;
    }

    /// <summary>文本框</summary>
    public class TextEdit : BaseEdit
    {
        protected readonly TextBox Box = new TextBox { Dock = DockStyle.Fill };

        public TextEdit()
        {
            Properties = CreateProperties();
            Properties.Box = Box;
            Controls.Add(Box);
            Box.TextChanged += (s, e) => EditValueChanged?.Invoke(this, e);
        }

        public RepositoryItemTextEdit Properties { get; }

        public event EventHandler EditValueChanged;

        public override string Text
        {
            get { return Box.Text; }
            set { Box.Text = value; }
        }

        protected virtual RepositoryItemTextEdit CreateProperties() => new RepositoryItemTextEdit();
    }

    /// <summary>多行文本框</summary>
    public class MemoEdit : TextEdit
    {
        public MemoEdit()
        {
            Box.Multiline = true;
            Box.ScrollBars = ScrollBars.Vertical;
        }
    }

    /// <summary>带按钮的文本框：每个 EditorButton 一个小按钮</summary>
    public class ButtonEdit : TextEdit
    {
        private readonly List<Button> buttons = new List<Button>();

        public ButtonEdit()
        {
            Properties.Buttons.Changed += (s, e) => LayoutButtons();
            LayoutButtons();
        }

        public new RepositoryItemButtonEdit Properties => (RepositoryItemButtonEdit)base.Properties;

        public event ButtonPressedEventHandler ButtonClick;

        /// <summary>同用户点击按钮：先 ButtonClick，再按钮自身的 Click</summary>
        public void PerformClick(EditorButton button)
        {
            ButtonClick?.Invoke(this, new ButtonPressedEventArgs(button));
            button.RaiseClick();
        }

        protected override RepositoryItemTextEdit CreateProperties() => new RepositoryItemButtonEdit();

        private void LayoutButtons()
        {
            foreach (Button b in buttons) Controls.Remove(b);
            buttons.Clear();
            foreach (EditorButton eb in Properties.Buttons)
            {
                var b = new Button { Dock = DockStyle.Right, Width = 22, Padding = Padding.Empty, Font = new Font(FontFamily.GenericSansSerif, 8f), Text = eb.Kind == ButtonPredefines.Combo ? "▼" : "…", TabStop = false };
                EditorButton target = eb;
                b.Click += (s, e) => PerformClick(target);
                buttons.Add(b);
                Controls.Add(b);
            }
        }
    }

    /// <summary>下拉框：Text/EditValue 为显示的文字</summary>
    public class ComboBoxEdit : BaseEdit
    {
        private readonly ComboBox box = new ComboBox { Dock = DockStyle.Fill };

        public ComboBoxEdit()
        {
            Properties = new RepositoryItemComboBox(box);
            Controls.Add(box);
        }

        public RepositoryItemComboBox Properties { get; }

        public override string Text
        {
            get { return box.Text; }
            set { box.Text = value; }
        }
    }

    /// <summary>日期框：空值显示为空</summary>
    public class DateEdit : BaseEdit
    {
        private readonly DateTimePicker picker = new DateTimePicker { Dock = DockStyle.Fill, Format = DateTimePickerFormat.Custom, CustomFormat = " " };
        private bool empty = true;

        public DateEdit()
        {
            Controls.Add(picker);
            picker.ValueChanged += (s, e) => SetEmpty(false);
        }

        public DateTime DateTime
        {
            get { return empty ? DateTime.MinValue : picker.Value; }
            set { EditValue = value; }
        }

        public override object EditValue
        {
            get { return empty ? null : (object)picker.Value; }
            set
            {
                SetEmpty(IsEmpty(value));
                if (!empty) picker.Value = Convert.ToDateTime(value);
            }
        }

        private void SetEmpty(bool value)
        {
            empty = value;
            picker.CustomFormat = value ? " " : "yyyy-MM-dd";
        }
    }

    /// <summary>复选框：EditValue 为 bool，Text 为标题</summary>
    public class CheckEdit : BaseEdit
    {
        private readonly CheckBox box = new CheckBox { Dock = DockStyle.Fill };

        public CheckEdit()
        {
            Controls.Add(box);
            box.CheckedChanged += (s, e) => CheckedChanged?.Invoke(this, e);
        }

        public bool Checked
        {
            get { return box.Checked; }
            set { box.Checked = value; }
        }

        public event EventHandler CheckedChanged;

        public override object EditValue
        {
            get { return box.Checked; }
            set { box.Checked = true.Equals(value); }
        }

        public override string Text
        {
            get { return box.Text; }
            set { box.Text = value; }
        }
    }

    /// <summary>数字框：Value 为 decimal，EditValue 转换所给的值</summary>
    public class SpinEdit : BaseEdit
    {
        /// <summary>
        /// The range is fixed at plus or minus 1,000,000,000 with two decimals. A Value outside
        /// that range makes NumericUpDown throw ArgumentOutOfRangeException. DevExpress's SpinEdit
        /// sets no limit while MinValue and MaxValue stay at their default of 0.
        /// </summary>
        private readonly NumericUpDown box = new NumericUpDown { Dock = DockStyle.Fill, DecimalPlaces = 2, Minimum = -1000000000, Maximum = 1000000000 };

        public SpinEdit() { Controls.Add(box); }

        public decimal Value
        {
            get { return box.Value; }
            set { box.Value = value; }
        }

        public override object EditValue
        {
            get { return box.Value; }
            // Null, DBNull and blank text become 0 in this stub, whereas DevExpress's SpinEdit can
            // hold a null EditValue and show it empty.
            set { box.Value = IsEmpty(value) || value.ToString().Trim() == "" ? 0 : Convert.ToDecimal(value); }
        }
    }

    /// <summary>图片框：双击图片引发 DoubleClick</summary>
    public class PictureEdit : BaseEdit
    {
        private readonly PictureBox box = new PictureBox { Dock = DockStyle.Fill, SizeMode = PictureBoxSizeMode.Zoom, BorderStyle = BorderStyle.FixedSingle };

        public PictureEdit()
        {
            Controls.Add(box);
            box.DoubleClick += (s, e) => OnDoubleClick(e);
        }

        public Image Image
        {
            get { return box.Image; }
            set { box.Image = value; }
        }
    }

    public class SimpleButton : Button { }

    public class GroupControl : GroupBox { }

    public class PanelControl : Panel
    {
        public PanelControl() { BorderStyle = BorderStyle.FixedSingle; }
    }

    /// <summary>分隔面板：Horizontal 为 true 时左右排列</summary>
    public class SplitContainerControl : SplitContainer
    {
        private int position;

        public SplitContainerControl()
        {
            FixedPanel = FixedPanel.Panel1;
            SplitterMoved += (sender, e) => position = SplitterDistance;
        }

        public bool Horizontal
        {
            get { return Orientation == Orientation.Vertical; }
            set { Orientation = value ? Orientation.Vertical : Orientation.Horizontal; }
        }

        /// <summary>
        /// This stub has no Both value, so every setting collapses one panel, unlike DevExpress,
        /// whose SplitPanelVisibility also has Both for showing both panels.
        /// </summary>
        public SplitPanelVisibility PanelVisibility
        {
            get { return Panel1Collapsed ? SplitPanelVisibility.Panel2 : SplitPanelVisibility.Panel1; }
            set
            {
                Panel1Collapsed = value == SplitPanelVisibility.Panel2;
                Panel2Collapsed = value == SplitPanelVisibility.Panel1;
            }
        }

        /// <summary>Panel1 的大小；在容器放得下时生效，之后尺寸改变仍保持</summary>
        public int SplitterPosition
        {
            get { return SplitterDistance; }
            set
            {
                position = value;
                ApplyPosition();
            }
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            ApplyPosition();
        }

        private void ApplyPosition()
        {
            if (position > 0 && position <= (Horizontal ? Width : Height) - SplitterWidth - Panel2MinSize) SplitterDistance = position;
        }
    }

    /// <summary>消息框窗体：按钮以 DialogResult 名称命名</summary>
    public class XtraMessageBoxForm : Form
    {
        public XtraMessageBoxForm(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton defaultButton)
        {
            Text = caption;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            MinimizeBox = MaximizeBox = ShowInTaskbar = false;
            AutoSize = true;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;
            var flow = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, AutoSize = true, Padding = new Padding(8) };
            var label = new Label { Text = text, AutoSize = true, MaximumSize = new Size(420, 0), Padding = new Padding(12, 16, 12, 16), Dock = DockStyle.Fill };
            // Only the question icon is kept. Every other MessageBoxIcon, including Error and
            // Warning, shows the information icon in this stub, unlike XtraMessageBox, which shows
            // the requested icon.
            Icon sysIcon = icon == MessageBoxIcon.Question ? SystemIcons.Question : SystemIcons.Information;
            Controls.Add(label);
            Controls.Add(new PictureBox { Image = sysIcon.ToBitmap(), Dock = DockStyle.Left, Width = 48, SizeMode = PictureBoxSizeMode.CenterImage });
            Controls.Add(flow);
            // Only YesNo gets two buttons. Every other MessageBoxButtons value, such as OKCancel
            // or YesNoCancel, gives a single OK button in this stub, unlike XtraMessageBox.
            DialogResult[] results = buttons == MessageBoxButtons.YesNo ? new[] { DialogResult.Yes, DialogResult.No } : new[] { DialogResult.OK };
            for (int i = results.Length - 1; i >= 0; i--)
            {
                var b = new Button { Name = results[i].ToString(), Text = results[i] == DialogResult.Yes ? "是" : results[i] == DialogResult.No ? "否" : "确定", DialogResult = results[i] };
                flow.Controls.Add(b);
                if (i == (int)defaultButton / 256) AcceptButton = b;
            }
            ControlBox = results.Length == 1;
            Shown += (s, e) => ((Button)AcceptButton).Focus();
        }
    }

    /// <summary>模态消息框，返回所按按钮的 DialogResult</summary>
    public static class XtraMessageBox
    {
        public static DialogResult Show(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
            => Show(text, caption, buttons, icon, MessageBoxDefaultButton.Button1);

        public static DialogResult Show(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton defaultButton)
        {
            using (var form = new XtraMessageBoxForm(text, caption, buttons, icon, defaultButton))
            {
                return form.ShowDialog();
            }
        }
    }
}
