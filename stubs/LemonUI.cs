// Stand-in for LemonUI (not served): menus, items, checkboxes and the pool keep their state and
// raise their events when the player selects an item; nothing is drawn.
using System;
using System.Collections.Generic;
using System.Drawing;
using LemonUI.Elements;
using LemonUI.Menus;

namespace LemonUI
{
    public class ObjectPool : List<NativeMenu>
    {
        // Drawing the open menu and reading the player's controls are the game's part
        public void Process()
        {
        }
        public void HideAll()
        {
            ForEach(menu => menu.Visible = false);
        }
    }
}

namespace LemonUI.Elements
{
    public interface I2Dimensional
    {
    }
    public class ScaledRectangle : I2Dimensional
    {
        /// <summary>
        /// Position and size are dropped here, unlike LemonUI, which keeps them in the element to
        /// draw it.
        /// </summary>
        public ScaledRectangle(PointF position, SizeF size) { }
        public Color Color { get; set; }
    }
    public class ScaledTexture : I2Dimensional
    {
        public ScaledTexture(PointF position, SizeF size, string dictionary, string texture) { }
    }
}

namespace LemonUI.Menus
{
    public class NativeItem
    {
        public NativeItem(string title)
        {
            Title = title;
        }
        public string Title { get; set; }
        public string Description { get; set; } = "";
        public event EventHandler Activated;
        // The player selects the item
        public virtual void Activate()
        {
            Activated?.Invoke(this, EventArgs.Empty);
        }
    }
    public class NativeCheckboxItem : NativeItem
    {
        public NativeCheckboxItem(string title, bool check) : base(title)
        {
            Checked = check;
        }
        public bool Checked { get; set; }
        public event EventHandler CheckboxChanged;
        public override void Activate()
        {
            Checked = !Checked;
            CheckboxChanged?.Invoke(this, EventArgs.Empty);
            base.Activate();
        }
    }
    public class NativeSubmenuItem : NativeItem
    {
        readonly NativeMenu Parent;
        public NativeSubmenuItem(NativeMenu menu, NativeMenu parent) : base(menu.Subtitle)
        {
            Menu = menu;
            Parent = parent;
            Description = menu.Description;
        }
        public NativeMenu Menu { get; }
        public override void Activate()
        {
            Parent.Visible = false;
            Menu.Visible = true;
            base.Activate();
        }
    }
    public class NativeMenu
    {
        public NativeMenu(string title, string subtitle)
        {
            Title = title;
            Subtitle = subtitle;
        }
        public string Title { get; set; }
        public string Subtitle { get; set; }
        public string Description { get; set; } = "";
        public string NoItemsText { get; set; } = "";
        public bool Visible { get; set; }
        public I2Dimensional Banner { get; set; }
        public List<NativeItem> Items { get; } = new List<NativeItem>();
        public void Add(NativeItem item)
        {
            Items.Add(item);
        }
        public NativeSubmenuItem AddSubMenu(NativeMenu menu)
        {
            NativeSubmenuItem item = new NativeSubmenuItem(menu, this);
            Add(item);
            return item;
        }
        public void Clear()
        {
            Items.Clear();
        }
    }
}
