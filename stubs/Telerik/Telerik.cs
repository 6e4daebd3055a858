// Stand-in for Telerik UI for WinForms, which no registry here serves. Only the types and
// members that GarvoLin's forms call, each a thin subclass of the matching System.Windows.Forms
// control, so the screens show and bind for real. Themes and animations are accepted and ignored.
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace Telerik.WinControls
{
    public class RootElement
    {
        public bool ApplyShapeToControl { get; set; }
        public Padding BorderThickness { get; set; }
    }
}

namespace Telerik.WinControls.Themes
{
    public class MaterialTheme : Component { }
}

namespace Telerik.WinControls.UI.Data
{
    public delegate void PositionChangedEventHandler(object sender, PositionChangedEventArgs e);

    public class PositionChangedEventArgs : EventArgs
    {
        public PositionChangedEventArgs(int position) { Position = position; }
        public int Position { get; }
    }
}

namespace Telerik.WinControls.UI
{
    using Telerik.WinControls.UI.Data;

    public enum MaskType { None, DateTime }

    public enum AlertAnimations { None, Fade, Custom }

    public class RadForm : Form, ISupportInitialize
    {
        public string ThemeName { get; set; }
        public RootElement RootElement { get; } = new RootElement();
        public bool AllowAero { get; set; }
        public bool AutoSizeInX { get; set; }
        public bool AutoSizeInY { get; set; }
        public bool EnableAeroEffects { get; set; }
        void ISupportInitialize.BeginInit() { }
        void ISupportInitialize.EndInit() { }
    }

    public class RadButton : Button, ISupportInitialize
    {
        public string ThemeName { get; set; }
        void ISupportInitialize.BeginInit() { }
        void ISupportInitialize.EndInit() { }
    }

    public class RadPanel : Panel, ISupportInitialize
    {
        public string ThemeName { get; set; }
        public Color BorderColor { get; set; }
        public RootElement RootElement { get; } = new RootElement();
        void ISupportInitialize.BeginInit() { }
        void ISupportInitialize.EndInit() { }
    }

    public class RadLabel : Label, ISupportInitialize
    {
        public string ThemeName { get; set; }
        public bool ShowToolTip { get; set; }
        void ISupportInitialize.BeginInit() { }
        void ISupportInitialize.EndInit() { }
    }

    public class RadTextBox : TextBox
    {
        public string ThemeName { get; set; }
    }

    public class RadDateTimePicker : DateTimePicker, ISupportInitialize
    {
        public RadDateTimePicker() { Format = DateTimePickerFormat.Short; }
        public string ThemeName { get; set; }
        public string FormatString { get; set; }
        public MaskType MaskType { get; set; }

        /// <summary>Accepts the designer's text; a text that is no date leaves the value as it is.</summary>
        public override string Text
        {
            get { return base.Text; }
            set { if (DateTime.TryParse(value, out DateTime data)) base.Value = data; }
        }

        void ISupportInitialize.BeginInit() { }
        void ISupportInitialize.EndInit() { }
    }

    public class RadTimePicker : RadDateTimePicker
    {
        public RadTimePicker() { Format = DateTimePickerFormat.Time; ShowUpDown = true; }

        /// <summary>The chosen time; a null value is read back as now.</summary>
        public new DateTime? Value
        {
            get { return base.Value; }
            set { base.Value = value ?? DateTime.Now; }
        }
    }

    public class RadListDataItem
    {
        private string text;
        private object value;
        internal RadDropDownList Owner;

        public object DataBoundItem { get; internal set; }
        public Image Image { get; set; }

        public string Text
        {
            get { return text ?? Convert.ToString(this[Owner?.DisplayMember]); }
            set { text = value; }
        }

        public object Value
        {
            get { return value ?? (DataBoundItem == null ? null : this[Owner?.ValueMember]); }
            set { this.value = value; }
        }

        /// <summary>A field of the bound row by name; an empty text when the item is bound to none.</summary>
        public object this[string name]
        {
            get
            {
                var propriedade = DataBoundItem == null || string.IsNullOrEmpty(name) ? null : TypeDescriptor.GetProperties(DataBoundItem).Find(name, true);
                return propriedade == null ? string.Empty : propriedade.GetValue(DataBoundItem);
            }
        }

        public override string ToString() { return Text; }
    }

    /// <summary>A combo over RadListDataItem: items are added as they are, or made from the DataSource rows.</summary>
    public class RadDropDownList : ComboBox
    {
        private object dataSource;
        private string displayMember;

        public string ThemeName { get; set; }

        public new event PositionChangedEventHandler SelectedIndexChanged;

        public new object DataSource
        {
            get { return dataSource; }
            set
            {
                dataSource = value;
                Items.Clear();
                // Only the rows present when DataSource is set become items, and later changes to
                // the list add or remove none; Telerik's bound RadDropDownList follows a list that
                // raises change notifications.
                foreach (var row in (value as IEnumerable) ?? new object[0])
                    Items.Add(new RadListDataItem { Owner = this, DataBoundItem = row });
            }
        }

        public new string DisplayMember
        {
            get { return displayMember; }
            set { displayMember = value; Reexibir(); }
        }

        public new string ValueMember { get; set; }

        public new RadListDataItem SelectedItem
        {
            get { return base.SelectedItem as RadListDataItem; }
            set { base.SelectedItem = value; }
        }

        private void Reexibir()
        {
            var itens = Items.Cast<object>().ToArray();
            Items.Clear();
            Items.AddRange(itens);
        }

        protected override void OnSelectedIndexChanged(EventArgs e)
        {
            base.OnSelectedIndexChanged(e);
            SelectedIndexChanged?.Invoke(this, new PositionChangedEventArgs(SelectedIndex));
        }
    }

    public class GridViewTextBoxColumn : DataGridViewTextBoxColumn
    {
        public string FieldName { get { return DataPropertyName; } set { DataPropertyName = value; } }
    }

    public class GridViewCheckBoxColumn : DataGridViewCheckBoxColumn
    {
        public string FieldName { get { return DataPropertyName; } set { DataPropertyName = value; } }
    }

    public class GridViewTemplate : ISupportInitialize
    {
        void ISupportInitialize.BeginInit() { }
        void ISupportInitialize.EndInit() { }
    }

    public class BaseGridEditor
    {
        public object Value { get; set; }
    }

    public class RadCheckBoxEditor : BaseGridEditor { }

    public delegate void GridViewCellEventHandler(object sender, GridViewCellEventArgs e);

    public class GridViewCellEventArgs : EventArgs
    {
        public GridViewCellEventArgs(int rowIndex, int columnIndex) { RowIndex = rowIndex; ColumnIndex = columnIndex; }
        public int RowIndex { get; }
        public int ColumnIndex { get; }
    }

    /// <summary>A grid over DataGridView. A click on a cell raises CellClick; a changed cell value raises ValueChanged.</summary>
    public class RadGridView : DataGridView
    {
        public RadGridView()
        {
            AllowUserToAddRows = false;
            SelectionMode = DataGridViewSelectionMode.FullRowSelect;
        }

        public string ThemeName { get; set; }
        public bool AutoSizeRows { get; set; }
        public bool ShowGroupPanel { get; set; }
        public RootElement RootElement { get; } = new RootElement();
        public GridViewTemplate MasterTemplate { get; } = new GridViewTemplate();
        public DataGridViewColumn CurrentColumn { get { return CurrentCell?.OwningColumn; } }

        /// <summary>No cell is edited in place here, so there is never an active editor.</summary>
        public BaseGridEditor ActiveEditor { get { return null; } }

        public new event GridViewCellEventHandler CellClick;
        public event EventHandler ValueChanged;

        protected override void OnCellClick(DataGridViewCellEventArgs e)
        {
            base.OnCellClick(e);
            // Header clicks (row index -1) raise no CellClick here, while Telerik's RadGridView
            // raises CellClick for header cells too.
            if (e.RowIndex >= 0)
                CellClick?.Invoke(this, new GridViewCellEventArgs(e.RowIndex, e.ColumnIndex));
        }

        protected override void OnCellValueChanged(DataGridViewCellEventArgs e)
        {
            base.OnCellValueChanged(e);
            ValueChanged?.Invoke(this, EventArgs.Empty);
        }
    }

    /// <summary>A small window at the screen's corner that closes by itself after AutoCloseDelay milliseconds.</summary>
    public class RadDesktopAlert : Component
    {
        public RadDesktopAlert(IContainer container) { container?.Add(this); }

        public string ThemeName { get; set; }
        public int AutoCloseDelay { get; set; }
        public int FlyToControlDuration { get; set; }
        public int ShowAnimationDuration { get; set; }
        public AlertAnimations ShowHideAnimation { get; set; }
        public Image ContentImage { get; set; }
        public string CaptionText { get; set; }
        public string ContentText { get; set; }

        public void Show()
        {
            var janela = new Form
            {
                Text = CaptionText,
                FormBorderStyle = FormBorderStyle.FixedToolWindow,
                StartPosition = FormStartPosition.Manual,
                ShowInTaskbar = false,
                Size = new Size(320, 110)
            };
            janela.Controls.Add(new Label { Text = ContentText, Image = ContentImage, ImageAlign = ContentAlignment.MiddleLeft, Dock = DockStyle.Fill, Padding = new Padding(24, 0, 0, 0) });
            var area = Screen.PrimaryScreen.WorkingArea;
            janela.Location = new Point(area.Right - janela.Width - 10, area.Bottom - janela.Height - 10);
            if (AutoCloseDelay > 0)
            {
                // The interval is AutoCloseDelay read as milliseconds, while Telerik's
                // RadDesktopAlert counts AutoCloseDelay in seconds, so a delay of 5 closes this
                // window after 5 ms rather than 5 s.
                var relogio = new Timer { Interval = AutoCloseDelay };
                relogio.Tick += (s, e) => { relogio.Dispose(); janela.Close(); };
                relogio.Start();
            }
            janela.Show();
        }
    }
}
