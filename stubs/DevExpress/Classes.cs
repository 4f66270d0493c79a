// Stand-in for DevExpress ASP.NET controls (commercial; no registry serves them): the callback
// plumbing and client script that the stand-in controls share. Built on System.Web's own controls.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Web.Script.Serialization;
using System.Web.UI;

namespace DevExpress.Web.ASPxClasses
{
    public class CallbackEventArgsBase : EventArgs
    {
        public CallbackEventArgsBase(string parameter) { Parameter = parameter; }
        public string Parameter { get; private set; }
    }

    public delegate void CallbackEventHandlerBase(object source, CallbackEventArgsBase e);

    public class ClientSideEvents
    {
        public string EndCallback { get; set; }
        public string SelectedIndexChanged { get; set; }
        public string DateChanged { get; set; }

        internal string ToScript()
        {
            var parts = new List<string>();
            if (!string.IsNullOrEmpty(EndCallback)) parts.Add("EndCallback:" + EndCallback);
            if (!string.IsNullOrEmpty(SelectedIndexChanged)) parts.Add("SelectedIndexChanged:" + SelectedIndexChanged);
            if (!string.IsNullOrEmpty(DateChanged)) parts.Add("DateChanged:" + DateChanged);
            return "{" + string.Join(",", parts) + "}";
        }
    }

    // The client side: each control gets a global object named by ClientInstanceName (or its ClientID),
    // made before the page's startup scripts run;
    // PerformCallback(arg) posts the form's current values as an ASP.NET client callback, and the answer
    // "json of JS properties|new html" replaces the control's element, sets the properties and raises EndCallback.
    public static class DxClient
    {
        const string Script = @"var dx={obj:function(n,id,uid,ev,p){var o={id:id,uid:uid,
PerformCallback:function(a){dx.cb(this,a);},
el:function(){return document.getElementById(this.id);},
GetValue:function(){var e=this.el();return e?e.value:null;},
SetValue:function(v){var e=this.el();if(e)e.value=v;},
GetText:function(){var e=this.el();return e&&e.options?(e.selectedIndex<0?'':e.options[e.selectedIndex].text):(e?e.value:'');},
GetSelectedIndex:function(){var e=this.el();return e?e.selectedIndex:-1;},
SetSelectedIndex:function(i){var e=this.el();if(e)e.selectedIndex=i;}};
dx.set(o,ev);dx.set(o,p);window[n]=o;return o;},
set:function(o,p){for(var k in p)o[k]=p[k];},
cb:function(o,a){if(typeof(WebForm_InitCallback)=='function'){__theFormPostData='';__theFormPostCollection=[];WebForm_InitCallback();}
WebForm_DoCallback(o.uid,a,function(r){var i=r.indexOf('|'),p=JSON.parse(r.substr(0,i)),e=o.el();if(e)e.outerHTML=r.substr(i+1);
dx.set(o,p);if(o.EndCallback)o.EndCallback(o,{});},null,null,true);}};";

        static string Name(Control control, string clientInstanceName)
        {
            return string.IsNullOrEmpty(clientInstanceName) ? control.ClientID : clientInstanceName;
        }

        /// <summary>The control's client object, in script.</summary>
        public static string Reference(Control control, string clientInstanceName)
        {
            return "window['" + Name(control, clientInstanceName) + "']";
        }

        /// <summary>Script that raises the client event on the control's client object.</summary>
        public static string RaiseEvent(Control control, string clientInstanceName, string clientEvent)
        {
            return "var o=" + Reference(control, clientInstanceName) + ";o." + clientEvent + "(o,{});";
        }

        /// <summary>Makes the control's client object with its client events and, if given, its JS properties.</summary>
        public static void Register(Control control, string clientInstanceName, ClientSideEvents events, Dictionary<string, object> properties = null)
        {
            Page page = control.Page;
            page.ClientScript.RegisterClientScriptBlock(typeof(DxClient), "dx", Script, true);
            if (control is ICallbackEventHandler)
                page.ClientScript.GetCallbackEventReference(control, "a", "dx", "null");
            page.ClientScript.RegisterClientScriptBlock(typeof(DxClient), control.ClientID,
                "dx.obj('" + Name(control, clientInstanceName) + "','" + control.ClientID + "','" + control.UniqueID + "',"
                + (events ?? new ClientSideEvents()).ToScript() + "," + new JavaScriptSerializer().Serialize(properties ?? new Dictionary<string, object>()) + ");", true);
        }

        public static string CallbackResult(Control control, Dictionary<string, object> properties)
        {
            var html = new StringWriter();
            control.RenderControl(new HtmlTextWriter(html));
            return new JavaScriptSerializer().Serialize(properties) + "|" + html;
        }
    }
}
