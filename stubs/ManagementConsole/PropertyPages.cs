// Stands in for the MMC 3.0 managed API (Microsoft.ManagementConsole): property pages and the sheet
// that holds them; ConsoleHost opens sheets and presses Apply, OK and Cancel.
using System.Collections.ObjectModel;
using System.Windows.Forms;

namespace Microsoft.ManagementConsole
{
    public class PropertyPage
    {
        public string Title { get; set; }
        /// <summary>The page's content; the host puts it on the sheet.</summary>
        public Control Control { get; set; }
        /// <summary>Unapplied changes (the host enables Apply while true).</summary>
        public bool Dirty { get; set; }
        public PropertySheet ParentSheet { get; internal set; }

        protected internal virtual void OnInitialize() { }
        protected internal virtual bool OnApply() => true;
        protected internal virtual bool OnOK() => OnApply();
        protected internal virtual bool QueryCancel() => true;
        protected internal virtual void OnCancel() { }
        protected internal virtual void OnDestroy() { }
    }

    public class PropertyPageCollection : Collection<PropertyPage> { }

    public class PropertySheet
    {
        internal PropertySheet(string title, object selectionObject, PropertyPageCollection pages)
        {
            Title = title;
            SelectionObject = selectionObject;
            Pages = new ReadOnlyCollection<PropertyPage>(pages);
        }

        public string Title { get; }
        /// <summary>The scope node, or the view's selection object (SelectionData.Update), the sheet is for.</summary>
        public object SelectionObject { get; }
        public ReadOnlyCollection<PropertyPage> Pages { get; }
    }
}
