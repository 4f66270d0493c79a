/*
 * Binds a combo box to a table's text and value columns, selecting the given index, or -1 when the
 * table has too few rows.
 */
using System.Data;
using DevExpress.Web.ASPxEditors;

/// <summary>Binding helpers for the DevExpress editors.</summary>
public class AspxHelper
{
    public void Bind_Combo(ASPxComboBox combo, DataTable table, string textField, string valueField, int selectedIndex)
    {
        combo.DataSource = table;
        combo.TextField = textField;
        combo.ValueField = valueField;
        combo.DataBind();
        combo.SelectedIndex = table.Rows.Count > selectedIndex ? selectedIndex : -1;
    }
}
