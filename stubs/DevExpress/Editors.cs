// Stand-in for DevExpress ASP.NET editors, page control and callback panel (commercial; no registry
// serves them): only the members the pages and their markup use, built on System.Web's own controls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Data;
using System.Globalization;
using System.Web.UI;
using System.Web.UI.WebControls;
using DevExpress.Web.ASPxClasses;

namespace DevExpress.Web.ASPxEditors
{
    public class ListEditItem
    {
        public ListEditItem() { }
        public ListEditItem(string text, object value) { Text = text; Value = value; }
        public string Text { get; set; }
        public object Value { get; set; }
    }

    public class ListEditItemCollection : List<ListEditItem>
    {
        public void Add(string text, object value) { Add(new ListEditItem(text, value)); }
    }

    [ParseChildren(true), PersistChildren(false)]
    public class ASPxComboBox : WebControl, IPostBackDataHandler
    {
        readonly ListEditItemCollection items = new ListEditItemCollection();
        readonly ClientSideEvents clientSideEvents = new ClientSideEvents();
        public ASPxComboBox() : base(HtmlTextWriterTag.Select) { }

        [PersistenceMode(PersistenceMode.InnerProperty)]
        public ListEditItemCollection Items { get { return items; } }
        [PersistenceMode(PersistenceMode.InnerProperty)]
        public ClientSideEvents ClientSideEvents { get { return clientSideEvents; } }
        public string ClientInstanceName { get; set; }
        public object DataSource { get; set; }
        public string TextField { get; set; }
        public string ValueField { get; set; }

        public int SelectedIndex
        {
            // With no index stored, this stub selects the first item whenever there are items; a
            // DevExpress ASPxComboBox starts with no selection (-1).
            get { return ViewState["SelectedIndex"] == null ? (items.Count > 0 ? 0 : -1) : (int)ViewState["SelectedIndex"]; }
            set { ViewState["SelectedIndex"] = value; }
        }
        public ListEditItem SelectedItem { get { int i = SelectedIndex; return i >= 0 && i < items.Count ? items[i] : null; } }
        public object Value
        {
            get { return SelectedItem == null ? null : SelectedItem.Value; }
            set { SelectedIndex = items.FindIndex(i => Convert.ToString(i.Value) == Convert.ToString(value)); }
        }

        public override void DataBind()
        {
            base.DataBind();
            if (DataSource == null) return;
            items.Clear();
            IEnumerable rows = DataSource is DataTable ? ((DataTable)DataSource).DefaultView : (IEnumerable)DataSource;
            foreach (object row in rows)
                items.Add(Convert.ToString(DataBinder.Eval(row, TextField)), DataBinder.Eval(row, ValueField));
        }

        protected override object SaveViewState()
        {
            var list = new ArrayList();
            foreach (ListEditItem i in items) list.Add(new string[] { i.Text, Convert.ToString(i.Value) });
            return new Pair(base.SaveViewState(), list);
        }
        protected override void LoadViewState(object state)
        {
            var pair = (Pair)state;
            base.LoadViewState(pair.First);
            items.Clear();
            foreach (string[] i in (ArrayList)pair.Second) items.Add(i[0], i[1]);
        }

        public bool LoadPostData(string postDataKey, NameValueCollection postCollection)
        {
            string posted = postCollection[postDataKey];
            if (posted == null) return false;
            int old = SelectedIndex;
            Value = posted;
            return old != SelectedIndex;
        }
        /// <summary>
        /// Empty here: this stub has no server-side SelectedIndexChanged event, which DevExpress
        /// raises on postback when the selection changed.
        /// </summary>
        public void RaisePostDataChangedEvent() { }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            Page.RegisterRequiresPostBack(this);
            DxClient.Register(this, ClientInstanceName, clientSideEvents);
        }
        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            writer.AddAttribute(HtmlTextWriterAttribute.Name, UniqueID);
            if (clientSideEvents.SelectedIndexChanged != null)
                writer.AddAttribute("onchange", DxClient.RaiseEvent(this, ClientInstanceName, "SelectedIndexChanged"));
            base.AddAttributesToRender(writer);
        }
        protected override void RenderContents(HtmlTextWriter writer)
        {
            for (int i = 0; i < items.Count; i++)
            {
                if (i == SelectedIndex) writer.AddAttribute(HtmlTextWriterAttribute.Selected, "selected");
                writer.AddAttribute(HtmlTextWriterAttribute.Value, Convert.ToString(items[i].Value));
                writer.RenderBeginTag(HtmlTextWriterTag.Option);
                writer.WriteEncodedText(items[i].Text ?? "");
                writer.RenderEndTag();
            }
        }
    }

    [ParseChildren(true), PersistChildren(false)]
    public class ASPxDateEdit : WebControl, IPostBackDataHandler
    {
        readonly ClientSideEvents clientSideEvents = new ClientSideEvents();
        public ASPxDateEdit() : base(HtmlTextWriterTag.Input) { }

        [PersistenceMode(PersistenceMode.InnerProperty)]
        public ClientSideEvents ClientSideEvents { get { return clientSideEvents; } }
        public string ClientInstanceName { get; set; }
        public string EditFormatString { get { return (string)ViewState["EditFormatString"] ?? "MM/dd/yyyy"; } set { ViewState["EditFormatString"] = value; } }
        public object Value { get { return ViewState["Value"]; } set { ViewState["Value"] = value == null ? null : (object)Convert.ToDateTime(value); } }
        public DateTime Date { get { return Value == null ? DateTime.MinValue : (DateTime)Value; } }

        public bool LoadPostData(string postDataKey, NameValueCollection postCollection)
        {
            string posted = postCollection[postDataKey];
            if (posted == null) return false;
            DateTime date;
            if (posted.Trim() == "") Value = null;
            else if (DateTime.TryParseExact(posted.Trim(), EditFormatString, CultureInfo.InvariantCulture, DateTimeStyles.None, out date)
                || DateTime.TryParse(posted, out date)) Value = date;
            return false;
        }
        public void RaisePostDataChangedEvent() { }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            DxClient.Register(this, ClientInstanceName, clientSideEvents);
        }
        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            writer.AddAttribute(HtmlTextWriterAttribute.Type, "text");
            writer.AddAttribute(HtmlTextWriterAttribute.Name, UniqueID);
            writer.AddAttribute(HtmlTextWriterAttribute.Value, Value == null ? "" : Date.ToString(EditFormatString, CultureInfo.InvariantCulture));
            if (clientSideEvents.DateChanged != null)
                writer.AddAttribute("onchange", DxClient.RaiseEvent(this, ClientInstanceName, "DateChanged"));
            base.AddAttributesToRender(writer);
        }
    }
}

namespace DevExpress.Web.ASPxTabControl
{
    [ParseChildren(false)]
    public class TabPage : Control
    {
        public string Name { get; set; }
        public string Text { get; set; }
    }

    public class TabPageCollection : List<TabPage>
    {
        public TabPage FindByName(string name) { return Find(p => p.Name == name); }
    }

    [ParseChildren(true), PersistChildren(false)]
    public class ASPxPageControl : WebControl, INamingContainer
    {
        readonly TabPageCollection tabPages = new TabPageCollection();
        public ASPxPageControl() : base(HtmlTextWriterTag.Div) { }
        [PersistenceMode(PersistenceMode.InnerProperty)]
        public TabPageCollection TabPages { get { return tabPages; } }

        protected override void CreateChildControls()
        {
            foreach (TabPage page in tabPages) Controls.Add(page);
        }
        protected override void OnInit(EventArgs e) { base.OnInit(e); EnsureChildControls(); }
        /// <summary>
        /// Every visible page's content is written out, and the tab headers are plain list items
        /// with no switching; DevExpress shows only the active tab's page and switches it on a
        /// click.
        /// </summary>
        protected override void RenderContents(HtmlTextWriter writer)
        {
            writer.Write("<ul class=\"dxtcTabs\">");
            foreach (TabPage page in tabPages)
                if (page.Visible) writer.Write("<li data-name=\"" + page.Name + "\">" + page.Text + "</li>");
            writer.Write("</ul>");
            foreach (TabPage page in tabPages)
                if (page.Visible)
                {
                    writer.Write("<div class=\"dxtcPage\" id=\"" + page.ClientID + "\">");
                    page.RenderControl(writer);
                    writer.Write("</div>");
                }
        }
    }
}

namespace DevExpress.Web.ASPxCallbackPanel
{
    [ParseChildren(false), PersistChildren(true)]
    public class ASPxCallbackPanel : WebControl, ICallbackEventHandler, INamingContainer
    {
        readonly ClientSideEvents clientSideEvents = new ClientSideEvents();
        readonly Dictionary<string, object> jsProperties = new Dictionary<string, object>();
        public ASPxCallbackPanel() : base(HtmlTextWriterTag.Div) { }

        [PersistenceMode(PersistenceMode.InnerProperty)]
        public ClientSideEvents ClientSideEvents { get { return clientSideEvents; } }
        public string ClientInstanceName { get; set; }
        public Dictionary<string, object> JSProperties { get { return jsProperties; } }
        public event CallbackEventHandlerBase Callback;

        public void RaiseCallbackEvent(string eventArgument)
        {
            if (Callback != null) Callback(this, new CallbackEventArgsBase(eventArgument));
        }
        public string GetCallbackResult() { return DxClient.CallbackResult(this, jsProperties); }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            DxClient.Register(this, ClientInstanceName, clientSideEvents);
        }
    }
}

namespace DevExpress.Web.Data
{
    public class ASPxDataInsertingEventArgs : CancelEventArgs
    {
        readonly OrderedDictionary newValues = new OrderedDictionary(StringComparer.OrdinalIgnoreCase);
        public OrderedDictionary NewValues { get { return newValues; } }
    }

    public class ASPxDataUpdatingEventArgs : CancelEventArgs
    {
        readonly OrderedDictionary keys = new OrderedDictionary(StringComparer.OrdinalIgnoreCase);
        readonly OrderedDictionary newValues = new OrderedDictionary(StringComparer.OrdinalIgnoreCase);
        public OrderedDictionary Keys { get { return keys; } }
        public OrderedDictionary NewValues { get { return newValues; } }
    }

    public delegate void ASPxDataInsertingEventHandler(object sender, ASPxDataInsertingEventArgs e);
    public delegate void ASPxDataUpdatingEventHandler(object sender, ASPxDataUpdatingEventArgs e);
}

// Namespaces the pages name only in a using: nothing in them is used.
namespace DevExpress.XtraPrinting { static class Unused { } }
namespace DevExpress.Web.ASPxGridView.Export { static class Unused { } }
namespace DevExpress.Web.ASPxPopupControl { static class Unused { } }
namespace DevExpress.Web.ASPxCallback { static class Unused { } }
namespace DevExpress.Web.ASPxHiddenField { static class Unused { } }
