// Stand-in for DevExpress XtraTab, written on WinForms (TabControl).
using System;
using System.Windows.Forms;

namespace DevExpress.XtraTab
{
    public class XtraTabPage : TabPage { }

    public class XtraTabPageCollection
    {
        private readonly XtraTabControl owner;

        internal XtraTabPageCollection(XtraTabControl owner) { this.owner = owner; }

        public XtraTabPage this[int index] => (XtraTabPage)owner.Tabs.TabPages[index];
        public int Count => owner.Tabs.TabPages.Count;

        public void AddRange(XtraTabPage[] pages)
        {
            foreach (XtraTabPage page in pages) owner.AddPage(page);
        }

        public int IndexOf(XtraTabPage page) => owner.Tabs.TabPages.IndexOf(page);
    }

    public delegate void TabPageChangingEventHandler(object sender, TabPageChangingEventArgs e);

    public class TabPageChangingEventArgs : EventArgs
    {
        /// <summary>
        /// Unlike DevExpress, whose changing-event arguments also carry the target Page, this stub
        /// gives only PrevPage, so a handler cannot see which page is about to be selected.
        /// </summary>
        public TabPageChangingEventArgs(XtraTabPage prevPage) { PrevPage = prevPage; }

        public XtraTabPage PrevPage { get; }
        public bool Cancel { get; set; }
    }

    public delegate void TabPageChangedEventHandler(object sender, TabPageChangedEventArgs e);

    /// <summary>
    /// This stub's arguments are empty, while the DevExpress class carries Page and PrevPage.
    /// </summary>
    public class TabPageChangedEventArgs : EventArgs { }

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
                if (!setting && e.TabPage is XtraTabPage page && page != selected) e.Cancel = Changing();
            };
            Tabs.Selected += (s, e) =>
            {
                if (setting || !(e.TabPage is XtraTabPage page) || page == selected) return;
                selected = page;
                Changed();
            };
        }

        public XtraTabPageCollection TabPages { get; }

        public XtraTabPage SelectedTabPage
        {
            get { return selected; }
            set
            {
                if (value == selected || Changing()) return;
                selected = value;
                setting = true;
                Tabs.SelectedTab = value;
                setting = false;
                Changed();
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

        internal void AddPage(XtraTabPage page)
        {
            setting = true;
            Tabs.TabPages.Add(page);
            setting = false;
            if (selected == null) selected = page;
        }

        /// <summary>引发 SelectedPageChanging，返回是否取消</summary>
        private bool Changing()
        {
            var args = new TabPageChangingEventArgs(selected);
            SelectedPageChanging?.Invoke(this, args);
            return args.Cancel;
        }

        private void Changed() => SelectedPageChanged?.Invoke(this, new TabPageChangedEventArgs());
    }
}
