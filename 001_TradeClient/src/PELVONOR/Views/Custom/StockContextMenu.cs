using System.Windows.Controls;

namespace PELVONOR.Views.Custom
{
    /// <summary>
    /// Chart context menu built by name: items go in at the top level or under an item added
    /// before, and a click reports the item's name.
    /// </summary>
    public class StockContextMenu : ContextMenu
    {
        public delegate void MenuItemClickedHandler(string name);

        public event MenuItemClickedHandler OnMenuItemClicked;

        /// <summary>
        /// Adds an item named name under the item named parentName (null: top level); "-" adds a
        /// separator. Width and height are the item's minimum size.
        /// </summary>
        public void addMenu(string name, string parentName, double width, double height)
        {
            ItemCollection items = this.Items;
            if (parentName != null)
            {
                MenuItem parent = FindItem(this.Items, parentName);
                if (parent == null) return;
                items = parent.Items;
            }
            if (name == "-")
            {
                items.Add(new Separator());
                return;
            }
            MenuItem item = new MenuItem { Header = name, MinWidth = width, MinHeight = height };
            item.Click += (sender, e) =>
            {
                // A parent's Click also reaches here from its sub-items; only the item clicked reports.
                if (e.OriginalSource == item && OnMenuItemClicked != null) OnMenuItemClicked(name);
            };
            items.Add(item);
        }

        private static MenuItem FindItem(ItemCollection items, string name)
        {
            foreach (object o in items)
            {
                MenuItem item = o as MenuItem;
                if (item == null) continue;
                if (name.Equals(item.Header)) return item;
                MenuItem sub = FindItem(item.Items, name);
                if (sub != null) return sub;
            }
            return null;
        }
    }
}
