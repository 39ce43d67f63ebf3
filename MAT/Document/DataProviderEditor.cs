/*
 * Stands in for the missing property grid editor of DataProvider properties: it drops down a list
 * of the providers of the edited object's data provider domain, each drawn with its colour and
 * name (DataProvider.DrawListboxItem), and returns the one clicked.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace MAT.Document
{
    public class DataProviderEditor : UITypeEditor
    {
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.DropDown;
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            // The domain is found the same way the converter finds it, so this list matches the
            // converter's standard values.
            IDataProviderDomain domain = DataProviderConverter.GetDomain(context);
            IWindowsFormsEditorService service = provider == null ? null : provider.GetService(typeof(IWindowsFormsEditorService)) as IWindowsFormsEditorService;
            // Without a domain or an editor service no list can be shown, so the value comes back
            // unchanged.
            if (domain == null || service == null)
                return value;

            // Starts as the incoming value, so closing the drop-down without a click or Return
            // returns the old provider.
            object result = value;
            using (ListBox listBox = new ListBox())
            {
                listBox.BorderStyle = BorderStyle.None;
                listBox.DrawMode = DrawMode.OwnerDrawFixed;
                listBox.DrawItem += DataProvider.DrawListboxItem;
                listBox.Items.AddRange(domain.DataProviders.ToArray());
                // Sized to show every provider without scrolling, and at least one row high: with
                // 3 providers and an ItemHeight of 13 it is 3*13+2 = 41 pixels, and an empty
                // domain still gives 1*13+2 = 15.
                listBox.Height = Math.Max(1, listBox.Items.Count) * listBox.ItemHeight + 2;
                if (value != null)
                    listBox.SelectedItem = value;
                // A click takes the selected provider, if any, and closes the drop-down, which
                // ends the DropDownControl call below.
                listBox.Click += delegate
                {
                    if (listBox.SelectedItem != null)
                        result = listBox.SelectedItem;
                    service.CloseDropDown();
                };
                listBox.KeyDown += delegate(object sender, KeyEventArgs e)
                {
                    if (e.KeyCode == Keys.Return)
                    {
                        if (listBox.SelectedItem != null)
                            result = listBox.SelectedItem;
                        service.CloseDropDown();
                    }
                };
                // Blocks until the drop-down is closed; the handlers above set result in the
                // meantime.
                service.DropDownControl(listBox);
            }
            return result;
        }
    }
}
