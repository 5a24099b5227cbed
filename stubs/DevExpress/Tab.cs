// Stand-in for DevExpress XtraTab, written on WinForms (TabControl).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace DevExpress.XtraTab
{
    public class XtraTabPage : TabPage { }

    public class XtraTabPageCollection : IEnumerable<XtraTabPage>
    {
        private readonly XtraTabControl owner;

        internal XtraTabPageCollection(XtraTabControl owner) { this.owner = owner; }

        public XtraTabPage this[int index] => (XtraTabPage)owner.Tabs.TabPages[index];
        public int Count => owner.Tabs.TabPages.Count;

        public void Add(XtraTabPage page) => owner.AddPage(page);

        public void AddRange(XtraTabPage[] pages)
        {
            foreach (XtraTabPage page in pages) owner.AddPage(page);
        }

        public int IndexOf(XtraTabPage page) => owner.Tabs.TabPages.IndexOf(page);

        public IEnumerator<XtraTabPage> GetEnumerator()
        {
            foreach (TabPage page in owner.Tabs.TabPages) yield return (XtraTabPage)page;
        }

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public delegate void TabPageChangingEventHandler(object sender, TabPageChangingEventArgs e);

    public class TabPageChangingEventArgs : EventArgs
    {
        public TabPageChangingEventArgs(XtraTabPage prevPage, XtraTabPage page)
        {
            PrevPage = prevPage;
            Page = page;
        }

        public XtraTabPage PrevPage { get; }
        public XtraTabPage Page { get; }
        public bool Cancel { get; set; }
    }

    public delegate void TabPageChangedEventHandler(object sender, TabPageChangedEventArgs e);

    public class TabPageChangedEventArgs : EventArgs
    {
        public TabPageChangedEventArgs(XtraTabPage prevPage, XtraTabPage page)
        {
            PrevPage = prevPage;
            Page = page;
        }

        public XtraTabPage PrevPage { get; }
        public XtraTabPage Page { get; }
    }

    /// <summary>分页控件：切换页先引发 SelectedPageChanging（可取消），再引发 SelectedPageChanged</summary>
    public class XtraTabControl : Control
    {
        internal readonly TabControl Tabs = new TabControl { Dock = DockStyle.Fill };
        private XtraTabPage selected;
        private bool setting;

        public XtraTabControl()
        {
            TabPages = new XtraTabPageCollection(this);
            Controls.Add(Tabs);
            Tabs.Selecting += (s, e) =>
            {
                if (setting || !(e.TabPage is XtraTabPage page) || page == selected) return;
                var args = new TabPageChangingEventArgs(selected, page);
                SelectedPageChanging?.Invoke(this, args);
                e.Cancel = args.Cancel;
            };
            Tabs.Selected += (s, e) =>
            {
                if (setting || !(e.TabPage is XtraTabPage page) || page == selected) return;
                XtraTabPage prev = selected;
                selected = page;
                SelectedPageChanged?.Invoke(this, new TabPageChangedEventArgs(prev, page));
            };
        }

        public XtraTabPageCollection TabPages { get; }

        public XtraTabPage SelectedTabPage
        {
            get { return selected; }
            set
            {
                if (value == selected) return;
                var args = new TabPageChangingEventArgs(selected, value);
                SelectedPageChanging?.Invoke(this, args);
                if (args.Cancel) return;
                XtraTabPage prev = selected;
                selected = value;
                setting = true;
                Tabs.SelectedTab = value;
                setting = false;
                SelectedPageChanged?.Invoke(this, new TabPageChangedEventArgs(prev, value));
            }
        }

        /// <summary>超出页范围的序号被忽略</summary>
        public int SelectedTabPageIndex
        {
            get { return TabPages.IndexOf(selected); }
            set
            {
                if (value >= 0 && value < TabPages.Count) SelectedTabPage = TabPages[value];
            }
        }

        public event TabPageChangingEventHandler SelectedPageChanging;
        public event TabPageChangedEventHandler SelectedPageChanged;

        protected override Size DefaultSize => new Size(300, 300);

        internal void AddPage(XtraTabPage page)
        {
            setting = true;
            Tabs.TabPages.Add(page);
            setting = false;
            if (selected == null) selected = page;
        }
    }
}
