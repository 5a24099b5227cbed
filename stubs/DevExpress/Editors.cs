// Stand-in for DevExpress XtraEditors, written on WinForms.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraEditors.Controls
{
    public enum ButtonPredefines { Ellipsis, Combo, Glyph, Plus, Minus, Delete, OK, Close, Search }

    /// <summary>编辑框右侧按钮</summary>
    public class EditorButton
    {
        internal EditorButtonCollection Owner;

        public EditorButton() { }

        public EditorButton(ButtonPredefines kind) { Kind = kind; }

        public ButtonPredefines Kind { get; set; }
        public string Caption { get; set; } = "";
        public int Index => Owner == null ? -1 : Owner.IndexOf(this);
        public event EventHandler Click;

        internal void RaiseClick() => Click?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>按钮集合，变更时重新排列按钮</summary>
    public class EditorButtonCollection : IEnumerable<EditorButton>
    {
        private readonly List<EditorButton> list = new List<EditorButton>();
        internal event EventHandler Changed;

        public EditorButton this[int index] => list[index];
        public int Count => list.Count;

        public int Add(EditorButton button)
        {
            Insert(list.Count, button);
            return list.Count - 1;
        }

        public void Insert(int index, EditorButton button)
        {
            button.Owner = this;
            list.Insert(index, button);
            Changed?.Invoke(this, EventArgs.Empty);
        }

        public void Clear()
        {
            list.Clear();
            Changed?.Invoke(this, EventArgs.Empty);
        }

        public int IndexOf(EditorButton button) => list.IndexOf(button);
        public IEnumerator<EditorButton> GetEnumerator() => list.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => list.GetEnumerator();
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

        public object Value { get; set; }
        public bool Valid { get; set; } = true;
        public string ErrorText { get; set; } = "";
    }
}

namespace DevExpress.XtraEditors.Repository
{
    public class RepositoryItem
    {
        internal event EventHandler Changed;

        internal void OnChanged() => Changed?.Invoke(this, EventArgs.Empty);
    }

    public class RepositoryItemTextEdit : RepositoryItem
    {
        private TextEditStyles style;

        public TextEditStyles TextEditStyle
        {
            get { return style; }
            set { style = value; OnChanged(); }
        }
    }

    public class RepositoryItemButtonEdit : RepositoryItemTextEdit
    {
        public RepositoryItemButtonEdit() { Buttons.Add(new EditorButton(ButtonPredefines.Ellipsis)); }

        public EditorButtonCollection Buttons { get; } = new EditorButtonCollection();
        public event ButtonPressedEventHandler ButtonClick;

        internal void RaiseButtonClick(object sender, ButtonPressedEventArgs e) => ButtonClick?.Invoke(sender, e);
    }

    public class RepositoryItemComboBox : RepositoryItem
    {
        internal RepositoryItemComboBox(ComboBox box) { Items = box.Items; }

        public ComboBox.ObjectCollection Items { get; }
    }
}

namespace DevExpress.XtraEditors
{
    public enum SplitPanelVisibility { Both, Panel1, Panel2 }

    public enum TextEditStyles { Standard, DisableTextEditor, HideTextEditor }

    public class XtraForm : Form { }

    /// <summary>编辑器基类：EditValue 读写显示的值</summary>
    public class BaseEdit : Control
    {
        public virtual object EditValue
        {
            get { return Text; }
            set { Text = IsEmpty(value) ? "" : value.ToString(); }
        }

        public event EventHandler EditValueChanged;

        public override string Text
        {
            get { return base.Text; }
            set { base.Text = value; }
        }

        protected override Size DefaultSize => new Size(100, 20);

        protected void OnEditValueChanged() => EditValueChanged?.Invoke(this, EventArgs.Empty);

        internal static bool IsEmpty(object value) => value == null || value is DBNull;
    }

    /// <summary>文本框</summary>
    public class TextEdit : BaseEdit
    {
        protected readonly TextBox Box = new TextBox { Dock = DockStyle.Fill };
        private readonly RepositoryItemTextEdit properties;

        public TextEdit()
        {
            properties = CreateProperties();
            properties.Changed += (s, e) => ApplyStyle();
            Controls.Add(Box);
            Box.TextChanged += (s, e) => { OnTextChanged(e); OnEditValueChanged(); };
        }

        public RepositoryItemTextEdit Properties => properties;

        public override string Text
        {
            get { return Box.Text; }
            set { Box.Text = value; }
        }

        protected virtual RepositoryItemTextEdit CreateProperties() => new RepositoryItemTextEdit();

        private void ApplyStyle()
        {
            Box.Visible = properties.TextEditStyle != TextEditStyles.HideTextEditor;
            Box.ReadOnly = properties.TextEditStyle == TextEditStyles.DisableTextEditor;
        }
    }

    /// <summary>多行文本框</summary>
    public class MemoEdit : TextEdit
    {
        public MemoEdit()
        {
            Box.Multiline = true;
            Box.ScrollBars = ScrollBars.Vertical;
        }

        protected override Size DefaultSize => new Size(100, 96);
    }

    /// <summary>带按钮的文本框：每个 EditorButton 一个小按钮</summary>
    public class ButtonEdit : TextEdit
    {
        private static readonly string[] Glyphs = { "…", "▼", "", "+", "-", "×", "OK", "×", "?" };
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
            var e = new ButtonPressedEventArgs(button);
            Properties.RaiseButtonClick(this, e);
            ButtonClick?.Invoke(this, e);
            button.RaiseClick();
        }

        protected override RepositoryItemTextEdit CreateProperties() => new RepositoryItemButtonEdit();

        private void LayoutButtons()
        {
            foreach (Button b in buttons) Controls.Remove(b);
            buttons.Clear();
            foreach (EditorButton eb in Properties.Buttons)
            {
                var b = new Button { Dock = DockStyle.Right, Width = 22, Padding = Padding.Empty, Font = new Font(FontFamily.GenericSansSerif, 8f), Text = eb.Caption != "" ? eb.Caption : Glyphs[(int)eb.Kind], TabStop = false };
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
            box.TextChanged += (s, e) => { OnTextChanged(e); OnEditValueChanged(); };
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
            picker.ValueChanged += (s, e) => { SetEmpty(false); OnEditValueChanged(); };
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
                if (IsEmpty(value))
                {
                    SetEmpty(true);
                    OnEditValueChanged();
                }
                else
                {
                    DateTime d = Convert.ToDateTime(value);
                    bool same = d == picker.Value;
                    SetEmpty(false);
                    picker.Value = d;
                    if (same) OnEditValueChanged();
                }
            }
        }

        public override string Text
        {
            get { return empty ? "" : picker.Value.ToString("yyyy-MM-dd"); }
            set { EditValue = string.IsNullOrEmpty(value) ? null : value; }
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
            box.CheckedChanged += (s, e) => { CheckedChanged?.Invoke(this, e); OnEditValueChanged(); };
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
            set
            {
                string s = IsEmpty(value) ? "" : value.ToString().Trim();
                box.Checked = s == "1" || s.Equals("true", StringComparison.OrdinalIgnoreCase);
            }
        }

        public override string Text
        {
            get { return box.Text; }
            set { box.Text = value; }
        }

        protected override Size DefaultSize => new Size(75, 19);
    }

    /// <summary>数字框：Value 为 decimal，EditValue 转换所给的值</summary>
    public class SpinEdit : BaseEdit
    {
        private readonly NumericUpDown box = new NumericUpDown { Dock = DockStyle.Fill, DecimalPlaces = 2, Minimum = -1000000000, Maximum = 1000000000 };

        public SpinEdit()
        {
            Controls.Add(box);
            box.ValueChanged += (s, e) => OnEditValueChanged();
        }

        public decimal Value
        {
            get { return box.Value; }
            set { box.Value = value; }
        }

        public override object EditValue
        {
            get { return box.Value; }
            set { box.Value = IsEmpty(value) || value.ToString().Trim() == "" ? 0 : Convert.ToDecimal(value); }
        }

        public override string Text
        {
            get { return box.Text; }
            set { EditValue = value; }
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
            set { box.Image = value; OnEditValueChanged(); }
        }

        public override object EditValue
        {
            get { return Image; }
            set { Image = value as Image; }
        }

        protected override Size DefaultSize => new Size(100, 96);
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
        private SplitPanelVisibility visibility;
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

        public SplitPanelVisibility PanelVisibility
        {
            get { return visibility; }
            set
            {
                visibility = value;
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
            Icon sysIcon = icon == MessageBoxIcon.Question ? SystemIcons.Question : icon == MessageBoxIcon.Information ? SystemIcons.Information
                : icon == MessageBoxIcon.Warning ? SystemIcons.Warning : icon == MessageBoxIcon.Error ? SystemIcons.Error : null;
            Controls.Add(label);
            if (sysIcon != null) Controls.Add(new PictureBox { Image = sysIcon.ToBitmap(), Dock = DockStyle.Left, Width = 48, SizeMode = PictureBoxSizeMode.CenterImage });
            Controls.Add(flow);
            DialogResult[] results = ResultsOf(buttons);
            for (int i = results.Length - 1; i >= 0; i--)
            {
                var b = new Button { Name = results[i].ToString(), Text = CaptionOf(results[i]), DialogResult = results[i] };
                flow.Controls.Add(b);
                if (i == (int)defaultButton / 256 || i == 0 && (int)defaultButton / 256 >= results.Length) AcceptButton = b;
                if (results[i] == DialogResult.Cancel) CancelButton = b;
            }
            ControlBox = CancelButton != null || results.Length == 1;
            Shown += (s, e) => ((Button)AcceptButton)?.Focus();
        }

        private static DialogResult[] ResultsOf(MessageBoxButtons buttons)
        {
            switch (buttons)
            {
                case MessageBoxButtons.OKCancel: return new[] { DialogResult.OK, DialogResult.Cancel };
                case MessageBoxButtons.AbortRetryIgnore: return new[] { DialogResult.Abort, DialogResult.Retry, DialogResult.Ignore };
                case MessageBoxButtons.YesNoCancel: return new[] { DialogResult.Yes, DialogResult.No, DialogResult.Cancel };
                case MessageBoxButtons.YesNo: return new[] { DialogResult.Yes, DialogResult.No };
                case MessageBoxButtons.RetryCancel: return new[] { DialogResult.Retry, DialogResult.Cancel };
                default: return new[] { DialogResult.OK };
            }
        }

        private static string CaptionOf(DialogResult r)
        {
            switch (r)
            {
                case DialogResult.OK: return "确定";
                case DialogResult.Cancel: return "取消";
                case DialogResult.Yes: return "是";
                case DialogResult.No: return "否";
                case DialogResult.Abort: return "中止";
                case DialogResult.Retry: return "重试";
                default: return "忽略";
            }
        }
    }

    /// <summary>模态消息框，返回所按按钮的 DialogResult</summary>
    public static class XtraMessageBox
    {
        public static DialogResult Show(string text) => Show(text, "", MessageBoxButtons.OK, MessageBoxIcon.None);

        public static DialogResult Show(string text, string caption) => Show(text, caption, MessageBoxButtons.OK, MessageBoxIcon.None);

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
