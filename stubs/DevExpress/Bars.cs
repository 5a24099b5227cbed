// Stand-in for DevExpress XtraBars, written on WinForms (ContextMenuStrip).
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace DevExpress.XtraBars
{
    public class BarManager : Component
    {
        public BarManager(IContainer container) { container.Add(this); }

        public Control Form { get; set; }
    }

    public class BarDockControl : Control { }

    public delegate void ItemClickEventHandler(object sender, ItemClickEventArgs e);

    public class ItemClickEventArgs : EventArgs { }

    public class BarItem : Component
    {
        public string Caption { get; set; } = "";
        public event ItemClickEventHandler ItemClick;

        public void PerformClick() => ItemClick?.Invoke(this, new ItemClickEventArgs());
    }

    public class BarButtonItem : BarItem { }

    /// <summary>弹出菜单：ShowPopup 在屏幕位置显示各项</summary>
    public class PopupMenu : Component
    {
        private readonly List<BarItem> items = new List<BarItem>();
        private readonly ContextMenuStrip strip = new ContextMenuStrip();

        public PopupMenu(IContainer container) { container.Add(this); }

        public BarManager Manager { get; set; }

        /// <summary>已加入的项（按加入顺序）</summary>
        public IReadOnlyList<BarItem> Items => items;

        public void AddItem(BarItem item)
        {
            items.Add(item);
            // The caption is copied when the item is added, so later Caption changes do not show
            // in this stub, unlike DevExpress, whose menu links follow the item.
            strip.Items.Add(item.Caption, null, (s, e) => item.PerformClick());
        }

        public void ShowPopup(BarManager manager, Point screenPoint) => strip.Show(screenPoint);

        protected override void Dispose(bool disposing)
        {
            if (disposing) strip.Dispose();
            base.Dispose(disposing);
        }
    }
}
