// Stand-in for DevExpress's ASPxGridView (commercial; no registry serves it): a System.Web
// DataBoundControl that keeps its bound rows in view state, renders its columns as a table, and
// answers client callbacks (CustomCallback, CustomJSProperties), with the filter row, total
// summaries, detail rows and edit rows the pages use.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using DevExpress.Web.ASPxClasses;
using DevExpress.Web.Data;
using DevExpress.Web.ASPxEditors;

namespace DevExpress.Web.ASPxGridView
{
    public class GridViewColumn
    {
        public GridViewColumn() { Visible = true; }
        public string Caption { get; set; }
        public bool Visible { get; set; }
        public int VisibleIndex { get; set; }
    }
    public class GridViewDataColumn : GridViewColumn
    {
        public string FieldName { get; set; }
    }
    public class GridViewDataTextColumn : GridViewDataColumn { }
    public class ComboBoxProperties
    {
        readonly ListEditItemCollection items = new ListEditItemCollection();
        public string DataSourceID { get; set; }
        public string TextField { get; set; }
        public string ValueField { get; set; }
        [PersistenceMode(PersistenceMode.InnerProperty)] public ListEditItemCollection Items { get { return items; } }
    }
    // Its editor offers the items, or the rows of its data source; the value posted is the item's value.
    public class GridViewDataComboBoxColumn : GridViewDataColumn
    {
        readonly ComboBoxProperties properties = new ComboBoxProperties();
        [PersistenceMode(PersistenceMode.InnerProperty)] public ComboBoxProperties PropertiesComboBox { get { return properties; } }
    }
    public class GridViewCommandColumn : GridViewColumn
    {
        public bool ShowEditButton { get; set; }
        public bool ShowNewButton { get; set; }
    }

    public class GridViewSettings { public bool ShowFilterRow { get; set; } }
    public class GridViewSettingsDetail { public bool ShowDetailRow { get; set; } }

    public enum SummaryItemType { Sum }
    public class ASPxSummaryItem
    {
        public string FieldName { get; set; }
        public SummaryItemType SummaryType { get; set; }
    }

    public class GridViewDetailRowTemplateContainer : Control, INamingContainer
    {
        public GridViewDetailRowTemplateContainer(object keyValue) { KeyValue = keyValue; }
        public object KeyValue { get; private set; }
    }
    public class GridViewTemplates
    {
        [TemplateContainer(typeof(GridViewDetailRowTemplateContainer)), PersistenceMode(PersistenceMode.InnerProperty)]
        public ITemplate DetailRow { get; set; }
    }

    public class ASPxGridViewCustomCallbackEventArgs : EventArgs
    {
        public ASPxGridViewCustomCallbackEventArgs(string parameters) { Parameters = parameters; }
        public string Parameters { get; private set; }
    }
    public class ASPxGridViewClientJSPropertiesEventArgs : EventArgs
    {
        public ASPxGridViewClientJSPropertiesEventArgs(Dictionary<string, object> properties) { Properties = properties; }
        public Dictionary<string, object> Properties { get; private set; }
    }
    public class ASPxGridViewSummaryDisplayTextEventArgs : EventArgs
    {
        public ASPxGridViewSummaryDisplayTextEventArgs(object value, string text) { Value = value; Text = text; }
        public object Value { get; private set; }
        public string Text { get; set; }
    }
    public class ASPxGridViewEditorEventArgs : EventArgs
    {
        public ASPxGridViewEditorEventArgs(GridViewDataColumn column, WebControl editor, object value) { Column = column; Editor = editor; Value = value; }
        public GridViewDataColumn Column { get; private set; }
        public WebControl Editor { get; private set; }
        public object Value { get; private set; }
    }
    public delegate void ASPxGridViewCustomCallbackEventHandler(object sender, ASPxGridViewCustomCallbackEventArgs e);
    public delegate void ASPxGridViewClientJSPropertiesEventHandler(object sender, ASPxGridViewClientJSPropertiesEventArgs e);
    public delegate void ASPxGridViewSummaryDisplayTextEventHandler(object sender, ASPxGridViewSummaryDisplayTextEventArgs e);
    public delegate void ASPxGridViewEditorEventHandler(object sender, ASPxGridViewEditorEventArgs e);

    [ParseChildren(true), PersistChildren(false)]
    public class ASPxGridView : DataBoundControl, ICallbackEventHandler, IPostBackDataHandler, INamingContainer
    {
        readonly List<GridViewColumn> columns = new List<GridViewColumn>();
        readonly List<ASPxSummaryItem> totalSummary = new List<ASPxSummaryItem>();
        readonly ClientSideEvents clientSideEvents = new ClientSideEvents();
        readonly Dictionary<string, object> jsProperties = new Dictionary<string, object>();
        readonly GridViewSettings settings = new GridViewSettings();
        readonly GridViewSettingsDetail settingsDetail = new GridViewSettingsDetail();
        readonly GridViewTemplates templates = new GridViewTemplates();
        string[] fields = new string[0];
        List<string[]> rows = new List<string[]>();
        Dictionary<string, string> filterValues = new Dictionary<string, string>();
        /// <summary>
        /// Only one row can be expanded, and only within the callback that set it, since this field
        /// is not kept in view state; DevExpress lets several master rows stay expanded by default.
        /// </summary>
        int expandedRow = -1;

        [PersistenceMode(PersistenceMode.InnerProperty)] public List<GridViewColumn> Columns { get { return columns; } }
        [PersistenceMode(PersistenceMode.InnerProperty)] public List<ASPxSummaryItem> TotalSummary { get { return totalSummary; } }
        [PersistenceMode(PersistenceMode.InnerProperty)] public ClientSideEvents ClientSideEvents { get { return clientSideEvents; } }
        [PersistenceMode(PersistenceMode.InnerProperty)] public GridViewSettings Settings { get { return settings; } }
        [PersistenceMode(PersistenceMode.InnerProperty)] public GridViewSettingsDetail SettingsDetail { get { return settingsDetail; } }
        [PersistenceMode(PersistenceMode.InnerProperty)] public GridViewTemplates Templates { get { return templates; } }
        public string KeyFieldName { get; set; }
        public string ClientInstanceName { get; set; }
        /// <summary>
        /// Here it is read as a DataTable.Select expression (see VisibleRows) and rebuilt from the
        /// filter row on each post that carries the grid's state; DevExpress reads FilterExpression
        /// in its own criteria language.
        /// </summary>
        public string FilterExpression { get; set; }
        public Dictionary<string, object> JSProperties { get { return jsProperties; } }

        public event ASPxGridViewCustomCallbackEventHandler CustomCallback;
        public event ASPxGridViewClientJSPropertiesEventHandler CustomJSProperties;
        public event ASPxGridViewSummaryDisplayTextEventHandler SummaryDisplayText;
        public event ASPxGridViewEditorEventHandler CellEditorInitialize;
        public event ASPxDataInsertingEventHandler RowInserting;
        public event ASPxDataUpdatingEventHandler RowUpdating;
        public event EventHandler BeforePerformDataSelect;

        protected override HtmlTextWriterTag TagKey { get { return HtmlTextWriterTag.Div; } }

        public object GetMasterRowKeyValue()
        {
            for (Control c = Parent; c != null; c = c.Parent)
                if (c is GridViewDetailRowTemplateContainer) return ((GridViewDetailRowTemplateContainer)c).KeyValue;
            return null;
        }
        public void CancelEdit() { editRow = null; }
        /// <summary>
        /// Empty here because this stub never sorts; in DevExpress, ClearSort removes the columns'
        /// sort order.
        /// </summary>
        public void ClearSort() { }

        protected override void PerformSelect()
        {
            if (BeforePerformDataSelect != null) BeforePerformDataSelect(this, EventArgs.Empty);
            // As on .NET (not Mono), a SqlDataSource without a select command selects nothing.
            var sql = DataSourceID == "" ? null : GetDataSource() as SqlDataSource;
            if (sql != null && string.IsNullOrEmpty(sql.SelectCommand)) { PerformDataBinding(null); return; }
            base.PerformSelect();
        }
        protected override void PerformDataBinding(IEnumerable data)
        {
            base.PerformDataBinding(data);
            rows = new List<string[]>();
            PropertyDescriptorCollection props = null;
            if (data != null)
                foreach (object item in data)
                {
                    if (props == null)
                    {
                        props = TypeDescriptor.GetProperties(item);
                        fields = props.Cast<PropertyDescriptor>().Select(p => p.Name).ToArray();
                    }
                    rows.Add(props.Cast<PropertyDescriptor>().Select(p => Convert.ToString(p.GetValue(item))).ToArray());
                }
        }

        protected override object SaveViewState() { return new Triplet(base.SaveViewState(), fields, new ArrayList(rows)); }
        protected override void LoadViewState(object state)
        {
            var t = (Triplet)state;
            base.LoadViewState(t.First);
            fields = (string[])t.Second;
            rows = ((ArrayList)t.Third).Cast<string[]>().ToList();
        }

        // State the client sends back in a hidden field: filter row shown, filter values, the edit row.
        string editRow;
        public bool LoadPostData(string postDataKey, NameValueCollection post)
        {
            string state = post[UniqueID + "$ST"];
            if (state == null) return false;
            foreach (string part in state.Split(';'))
            {
                if (part == "F") settings.ShowFilterRow = true;
                if (part.StartsWith("E:")) editRow = part.Substring(2);
            }
            var filters = new List<string>();
            foreach (var column in DataColumns())
            {
                string value = post[UniqueID + "$FR$" + column.FieldName];
                if (string.IsNullOrEmpty(value)) continue;
                filterValues[column.FieldName] = value;
                filters.Add("Convert([" + column.FieldName + "], 'System.String') LIKE '%" + value.Replace("'", "''").Replace("[", "[[]").Replace("%", "[%]").Replace("*", "[*]") + "%'");
            }
            FilterExpression = string.Join(" AND ", filters);
            return false;
        }
        public void RaisePostDataChangedEvent() { }

        string callbackArgument;
        public void RaiseCallbackEvent(string eventArgument) { callbackArgument = eventArgument; }
        public string GetCallbackResult()
        {
            // An argument starting with "DX" is taken by this stub for its own expand and edit
            // commands and never reaches CustomCallback; DevExpress passes every PerformCallback
            // argument to CustomCallback.
            if (callbackArgument.StartsWith("DXEXPAND:")) expandedRow = int.Parse(callbackArgument.Substring(9));
            else if (callbackArgument.StartsWith("DX")) HandleEditCallback(callbackArgument);
            else if (CustomCallback != null) CustomCallback(this, new ASPxGridViewCustomCallbackEventArgs(callbackArgument));
            if (!string.IsNullOrEmpty(DataSourceID) && RequiresDataBinding) DataBind();
            RaiseJSProperties();
            return DxClient.CallbackResult(this, jsProperties);
        }
        void RaiseJSProperties()
        {
            if (CustomJSProperties != null) CustomJSProperties(this, new ASPxGridViewClientJSPropertiesEventArgs(jsProperties));
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            Page.RegisterRequiresPostBack(this);
        }
        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            RaiseJSProperties();
            DxClient.Register(this, ClientInstanceName, clientSideEvents, jsProperties);
        }

        List<GridViewDataColumn> DataColumns()
        {
            var list = columns.OfType<GridViewDataColumn>().Where(c => c.Visible).OrderBy(c => c.VisibleIndex).ToList();
            if (list.Count == 0 && columns.Count == 0)
                list = fields.Select(f => new GridViewDataColumn { FieldName = f, Caption = f }).ToList();
            return list;
        }
        int FieldIndex(string field) { return Array.FindIndex(fields, f => string.Equals(f, field, StringComparison.OrdinalIgnoreCase)); }

        // The rows shown: the bound rows less those the filter expression leaves out.
        List<string[]> VisibleRows()
        {
            if (string.IsNullOrEmpty(FilterExpression)) return rows;
            var table = new DataTable();
            foreach (string f in fields) table.Columns.Add(f);
            table.Columns.Add("__index", typeof(int));
            for (int i = 0; i < rows.Count; i++) table.Rows.Add(rows[i].Cast<object>().Concat(new object[] { i }).ToArray());
            return table.Select(FilterExpression).Select(r => rows[(int)r["__index"]]).ToList();
        }

        string Cell(string[] row, string field) { int i = FieldIndex(field); return i < 0 ? "" : row[i]; }

        /// <summary>
        /// Every visible row is written on one page, and the headers do not sort; DevExpress pages
        /// the grid, ten rows a page by default, and sorts on a header click.
        /// </summary>
        protected override void RenderContents(HtmlTextWriter w)
        {
            var cols = DataColumns();
            var shown = VisibleRows();
            bool command = columns.OfType<GridViewCommandColumn>().Any(c => c.Visible);
            string state = (settings.ShowFilterRow ? "F" : "") + (editRow != null ? ";E:" + editRow : "");
            w.Write("<input type=\"hidden\" name=\"" + UniqueID + "$ST\" value=\"" + state + "\" />");
            w.Write("<table class=\"dxgvTable\"><tr class=\"dxgvHeader\">");
            if (settingsDetail.ShowDetailRow) w.Write("<th></th>");
            if (command) w.Write("<th>" + (columns.OfType<GridViewCommandColumn>().First().ShowNewButton ? Link("New", "DXADDNEW") : "") + "</th>");
            foreach (var c in cols) w.Write("<th>" + HttpUtility.HtmlEncode(c.Caption ?? c.FieldName) + "</th>");
            w.Write("</tr>");
            if (settings.ShowFilterRow)
            {
                w.Write("<tr class=\"dxgvFilterRow\">");
                EmptyCells(w, command);
                foreach (var c in cols)
                {
                    string value;
                    if (string.IsNullOrEmpty(FilterExpression) || !filterValues.TryGetValue(c.FieldName, out value)) value = "";
                    w.Write("<td><input type=\"text\" name=\"" + UniqueID + "$FR$" + c.FieldName + "\" value=\"" + HttpUtility.HtmlAttributeEncode(value)
                        + "\" onchange=\"" + Callback("DXFILTER") + "\" /></td>");
                }
                w.Write("</tr>");
            }
            if (editRow == "new") RenderEditRow(w, cols, null);
            for (int i = 0; i < shown.Count; i++)
            {
                string[] row = shown[i];
                int index = rows.IndexOf(row);
                string key = KeyFieldName == null ? "" : Cell(row, KeyFieldName);
                if (editRow != null && editRow == index.ToString()) { RenderEditRow(w, cols, row); continue; }
                w.Write("<tr class=\"dxgvDataRow\" data-key=\"" + HttpUtility.HtmlAttributeEncode(key) + "\">");
                if (settingsDetail.ShowDetailRow) w.Write("<td>" + Link("+", "DXEXPAND:" + index) + "</td>");
                if (command) RenderCommandCell(w, index);
                foreach (var c in cols) w.Write("<td>" + HttpUtility.HtmlEncode(Cell(row, c.FieldName)) + "</td>");
                w.Write("</tr>");
                if (index == expandedRow && templates.DetailRow != null)
                {
                    var container = new GridViewDetailRowTemplateContainer(key);
                    templates.DetailRow.InstantiateIn(container);
                    Controls.Add(container);
                    container.DataBind();
                    w.Write("<tr class=\"dxgvDetailRow\"><td colspan=\"" + (cols.Count + 2) + "\">");
                    container.RenderControl(w);
                    w.Write("</td></tr>");
                }
            }
            if (totalSummary.Count > 0)
            {
                w.Write("<tr class=\"dxgvFooter\">");
                EmptyCells(w, command);
                foreach (var c in cols)
                {
                    var item = totalSummary.FirstOrDefault(s => string.Equals(s.FieldName, c.FieldName, StringComparison.OrdinalIgnoreCase));
                    w.Write("<td>" + (item == null ? "" : HttpUtility.HtmlEncode(SummaryText(item, shown))) + "</td>");
                }
                w.Write("</tr>");
            }
            w.Write("</table>");
        }

        // The cells under the detail row's expand link and the command column, where the row has none.
        void EmptyCells(HtmlTextWriter w, bool command)
        {
            if (settingsDetail.ShowDetailRow) w.Write("<td></td>");
            if (command) w.Write("<td></td>");
        }

        string SummaryText(ASPxSummaryItem item, List<string[]> shown)
        {
            decimal value = shown.Select(r => Cell(r, item.FieldName)).Where(v => v != "").Sum(v => decimal.Parse(v, System.Globalization.CultureInfo.InvariantCulture));
            var e = new ASPxGridViewSummaryDisplayTextEventArgs(value, Convert.ToString(value));
            if (SummaryDisplayText != null) SummaryDisplayText(this, e);
            return e.Text;
        }

        // Edit rows: the command column's links ask for an edit row or a new row by callback; Update posts
        // its editors' values to RowUpdating (Keys by KeyFieldName) or RowInserting.
        string Callback(string argument)
        {
            return "dx.cb(" + DxClient.Reference(this, ClientInstanceName) + ",'" + argument + "')";
        }
        string Link(string text, string argument)
        {
            return "<a href=\"javascript:" + Callback(argument) + "\">" + text + "</a> ";
        }
        void RenderCommandCell(HtmlTextWriter w, int index)
        {
            var command = columns.OfType<GridViewCommandColumn>().First();
            w.Write("<td>" + (command.ShowEditButton ? Link("Edit", "DXSTARTEDIT:" + index) : "") + "</td>");
        }
        void RenderEditRow(HtmlTextWriter w, List<GridViewDataColumn> cols, string[] row)
        {
            w.Write("<tr class=\"dxgvEditingRow\">");
            if (settingsDetail.ShowDetailRow) w.Write("<td></td>");
            w.Write("<td>" + Link("Update", "DXUPDATE") + Link("Cancel", "DXCANCEL") + "</td>");
            foreach (var c in cols)
            {
                string value = row == null ? "" : Cell(row, c.FieldName);
                string name = UniqueID + "$E$" + c.FieldName;
                WebControl editor;
                var combo = c as GridViewDataComboBoxColumn;
                if (combo != null)
                {
                    var list = new DropDownList();
                    foreach (ListEditItem item in ComboItems(combo.PropertiesComboBox))
                        list.Items.Add(new ListItem(item.Text, Convert.ToString(item.Value)) { Selected = item.Text == value || Convert.ToString(item.Value) == value });
                    editor = list;
                }
                else editor = new TextBox { Text = value };
                if (CellEditorInitialize != null) CellEditorInitialize(this, new ASPxGridViewEditorEventArgs(c, editor, value));
                w.Write("<td>");
                if (editor is DropDownList)
                {
                    w.Write("<select name=\"" + name + "\">");
                    foreach (ListItem item in ((DropDownList)editor).Items)
                        w.Write("<option value=\"" + HttpUtility.HtmlAttributeEncode(item.Value) + "\"" + (item.Selected ? " selected=\"selected\"" : "") + ">" + HttpUtility.HtmlEncode(item.Text) + "</option>");
                    w.Write("</select>");
                }
                else w.Write("<input type=\"text\" name=\"" + name + "\" value=\"" + HttpUtility.HtmlAttributeEncode(((TextBox)editor).Text) + "\" />");
                w.Write("</td>");
            }
            w.Write("</tr>");
        }
        List<ListEditItem> ComboItems(ComboBoxProperties properties)
        {
            var items = new List<ListEditItem>(properties.Items);
            if (string.IsNullOrEmpty(properties.DataSourceID)) return items;
            var source = (IDataSource)(NamingContainer.FindControl(properties.DataSourceID) ?? Page.FindControl(properties.DataSourceID));
            source.GetView("").Select(DataSourceSelectArguments.Empty, data =>
            {
                foreach (object row in data)
                    items.Add(new ListEditItem(Convert.ToString(DataBinder.Eval(row, properties.TextField)), DataBinder.Eval(row, properties.ValueField)));
            });
            return items;
        }
        void HandleEditCallback(string argument)
        {
            if (argument.StartsWith("DXSTARTEDIT:")) editRow = argument.Substring(12);
            else if (argument == "DXADDNEW") editRow = "new";
            else if (argument == "DXCANCEL") editRow = null;
            else if (argument == "DXUPDATE" && editRow != null)
            {
                // Cancel is never read, nothing is written back, and the edit row stays open; in
                // DevExpress, when a handler leaves Cancel false, the grid goes on to update
                // through its data source.
                if (editRow == "new")
                {
                    var e = new ASPxDataInsertingEventArgs();
                    ReadEditors(e.NewValues);
                    if (RowInserting != null) RowInserting(this, e);
                }
                else
                {
                    var e = new ASPxDataUpdatingEventArgs();
                    // The key is taken from the row's stored text, so it is always a string;
                    // DevExpress gives the key field's value in its own type, such as an int.
                    e.Keys[KeyFieldName] = Cell(rows[int.Parse(editRow)], KeyFieldName);
                    ReadEditors(e.NewValues);
                    if (RowUpdating != null) RowUpdating(this, e);
                }
            }
        }
        // The edit row's posted editors, an empty one as null.
        void ReadEditors(OrderedDictionary newValues)
        {
            foreach (var c in DataColumns())
            {
                string value = Context.Request.Form[UniqueID + "$E$" + c.FieldName];
                newValues[c.FieldName] = string.IsNullOrEmpty(value) ? null : value;
            }
        }
    }
}
