using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraGrid.Views.Grid;
using Torvoza.Eip;
using Torvoza.Fgs.Agent;

namespace SmartOweSorting.Tests
{
    /// <summary>
    /// Opens the real form on a temporary copy of the seed data, drives its controls and handlers,
    /// and answers the message boxes and dialogs it shows.
    /// </summary>
    internal sealed class Driver : IDisposable
    {
        public readonly SmartOweSortingForm Form;
        public readonly List<string> Messages = new List<string>();
        /// <summary>Answers for Yes/No boxes, in order; with none left a box is answered No.</summary>
        public readonly Queue<DialogResult> Answers = new Queue<DialogResult>();
        /// <summary>Handles any other modal window; gets it and closes it.</summary>
        public Action<Form> OnDialog;
        private readonly Timer timer = new Timer { Interval = 20 };

        public readonly string File;

        /// <summary>Opens the form on a new copy of the seed data, or on the given data file.</summary>
        public Driver(string user = "U001", Action<DataSet> change = null, string file = null)
        {
            if (file == null)
            {
                string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "sos-" + Guid.NewGuid().ToString("N"))).FullName;
                foreach (string name in new[] { "SeedData.xml", "blank.png" })
                {
                    System.IO.File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, name), Path.Combine(folder, name));
                }
                file = Path.Combine(folder, "SeedData.xml");
            }
            File = file;
            DataStore.FilePath = file;
            if (change != null)
            {
                change(DataStore.Data);
                DataStore.Save();
            }
            Torvoza.Common.GlobalObject.UserID = user;
            timer.Tick += (s, e) => AnswerOpenDialogs();
            timer.Start();
            Form = new SmartOweSortingForm();
            Form.Show();
            Application.DoEvents();
        }

        public static DataSet Data => DataStore.Data;

        public T Get<T>(string field) => (T)typeof(SmartOweSortingForm).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(Form);

        public object Call(string method, params object[] args) => typeof(SmartOweSortingForm).GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).Invoke(Form, args);

        public void Click(string button) => Get<SimpleButton>(button).PerformClick();

        public GridView View(string name) => Get<GridView>(name);

        public DataTable Table(string grid) => (DataTable)Get<DevExpress.XtraGrid.GridControl>(grid).DataSource;

        public int Page => Get<DevExpress.XtraTab.XtraTabControl>("xtraTabControl1").SelectedTabPageIndex;

        /// <summary>Picks the warehouse and the channels as a user does, then goes to page 2.</summary>
        public void Query(string warehouse, bool horizontal, params string[] channels)
        {
            Get<Torvoza.Controls.SelectControl>("sltWarehouse").SetValue(warehouse);
            Get<CheckEdit>("chkCustomerHorz").Checked = horizontal;
            PickChannels(channels);
            Click("btnNext");
        }

        public void PickChannels(params string[] channels)
        {
            var edit = Get<Torvoza.Eip.Controls.ButtonEditSelect>("customerTreeButtonEdit1");
            OnDialog = f => CheckAndAccept(f, r => channels.Contains(r["Customer_ID"].ToString()));
            edit.PerformClick(edit.Properties.Buttons[0]);
        }

        /// <summary>Checks (or, in a single-choice list, selects) the rows of a list dialog that match, then presses OK.</summary>
        public static void CheckAndAccept(Form f, Func<DataRow, bool> match)
        {
            var grid = Find<DataGridView>(f).First();
            foreach (DataGridViewRow row in grid.Rows)
            {
                if (!match((DataRow)row.Tag)) continue;
                if (grid.Columns[0] is DataGridViewCheckBoxColumn) row.Cells[0].Value = true;
                else grid.CurrentCell = row.Cells[0];
            }
            Find<Button>(f).First(b => b.Name == "OK").PerformClick();
        }

        /// <summary>Runs one entry of the 出货完成 popup menu as a user does.</summary>
        public void Allocate(int item)
        {
            Click("btnSorting");
            Get<DevExpress.XtraBars.PopupMenu>("popupMenu1").Items[item].PerformClick();
        }

        /// <summary>Presses 保存配货 and returns the rows of the 超出可配数明细 list it shows.</summary>
        public DataTable SaveShowingExcess()
        {
            DataTable excess = null;
            OnDialog = f =>
            {
                excess = ((Torvoza.Controls.GridViewerForm)f).DataTable;
                f.Close();
            };
            Click("btnSaveSorting");
            return excess;
        }

        /// <summary>Moves the focus to a cell and types a value into it.</summary>
        public bool Edit(string view, int row, string field, object value)
        {
            GridView v = View(view);
            v.FocusedRowHandle = row;
            v.FocusedColumn = v.Columns[field];
            return v.SetFocusedValue(value);
        }

        public static IEnumerable<T> Find<T>(Control root) where T : Control
        {
            foreach (Control c in root.Controls)
            {
                if (c is T t) yield return t;
                foreach (T inner in Find<T>(c)) yield return inner;
            }
        }

        private void AnswerOpenDialogs()
        {
            foreach (Form f in Application.OpenForms.Cast<Form>().ToList())
            {
                if (!f.Modal || f.IsDisposed) continue;
                if (f is XtraMessageBoxForm)
                {
                    Messages.Add(string.Join("", Find<Label>(f).Select(l => l.Text)));
                    var names = Find<Button>(f).Select(b => b.Name).ToList();
                    f.DialogResult = names.Contains("Yes") ? (Answers.Count > 0 ? Answers.Dequeue() : DialogResult.No) : DialogResult.OK;
                }
                else if (OnDialog != null)
                {
                    OnDialog(f);
                }
            }
        }

        public void Dispose()
        {
            if (!Form.IsDisposed)
            {
                Answers.Clear();
                Answers.Enqueue(DialogResult.Yes);
                Form.Close();
                Form.Dispose();
            }
            timer.Dispose();
        }
    }
}
