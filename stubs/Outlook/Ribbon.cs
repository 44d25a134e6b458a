// Stand-in for the Office ribbon of the VSTO runtime (Microsoft.Office.Tools.Ribbon and
// Microsoft.Office.Core.RibbonControlSize), which no registry serves. Outlook draws nothing here:
// the controls keep what the add-in sets on them, and the host raises Load, Click and
// ItemsLoading where Outlook would.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;

namespace Microsoft.Office.Core
{
    public enum RibbonControlSize { RibbonControlSizeRegular, RibbonControlSizeLarge }
}

namespace Microsoft.Office.Tools.Ribbon
{
    using Microsoft.Office.Core;

    public delegate void RibbonUIEventHandler(object sender, RibbonUIEventArgs e);
    public delegate void RibbonControlEventHandler(object sender, RibbonControlEventArgs e);

    public class RibbonUIEventArgs : EventArgs { }
    public class RibbonControlEventArgs : EventArgs { }

    public enum RibbonControlIdType { Custom, Office }

    public class RibbonControlId
    {
        public RibbonControlIdType ControlIdType { get; set; }
        public string OfficeId { get; set; }
    }

    public class RibbonPosition
    {
        internal RibbonPosition(string officeId) { OfficeId = officeId; }
        public string OfficeId { get; }
        public RibbonPosition BeforeOfficeId(string officeId) => new RibbonPosition(officeId);
    }

    public class RibbonFactory
    {
        public RibbonPosition RibbonPosition { get; } = new RibbonPosition(null);
        public RibbonTab CreateRibbonTab() => new RibbonTab();
        public RibbonGroup CreateRibbonGroup() => new RibbonGroup();
        public RibbonButton CreateRibbonButton() => new RibbonButton();
        public RibbonToggleButton CreateRibbonToggleButton() => new RibbonToggleButton();
        public RibbonMenu CreateRibbonMenu() => new RibbonMenu();
        public RibbonSeparator CreateRibbonSeparator() => new RibbonSeparator();
        public RibbonDropDownItem CreateRibbonDropDownItem() => new RibbonDropDownItem();
    }

    public abstract class RibbonComponent : Component
    {
        public string Name { get; set; }
        // Nothing is drawn, so there is no layout to suspend or perform.
        public void SuspendLayout() { }
        public void ResumeLayout(bool performLayout) { }
        public void PerformLayout() { }
    }

    public abstract class RibbonBase : RibbonComponent
    {
        protected RibbonBase(RibbonFactory factory) { Factory = factory; }
        public RibbonFactory Factory { get; }
        public string RibbonType { get; set; }
        public IList<RibbonTab> Tabs { get; } = new List<RibbonTab>();
        public event RibbonUIEventHandler Load;
        public void PerformLoad() => Load?.Invoke(this, new RibbonUIEventArgs());
    }

    public class RibbonControl : RibbonComponent
    {
        internal RibbonControl() { }
        public string Label { get; set; }
        public object Tag { get; set; }
        public bool Enabled { get; set; } = true;
    }

    public class RibbonTab : RibbonControl
    {
        public RibbonControlId ControlId { get; } = new RibbonControlId();
        public IList<RibbonGroup> Groups { get; } = new List<RibbonGroup>();
        public RibbonPosition Position { get; set; }
    }

    public class RibbonGroup : RibbonControl
    {
        public IList<RibbonControl> Items { get; } = new List<RibbonControl>();
        public RibbonPosition Position { get; set; }
    }

    public class RibbonSeparator : RibbonControl { }

    public class RibbonDropDownItem : RibbonControl { }

    public class RibbonButton : RibbonControl
    {
        public RibbonControlSize ControlSize { get; set; }
        public Image Image { get; set; }
        public string OfficeImageId { get; set; }
        public bool ShowImage { get; set; }
        public event RibbonControlEventHandler Click;

        // The user's click: a disabled control raises nothing.
        public virtual void PerformClick()
        {
            if (Enabled)
                Click?.Invoke(this, new RibbonControlEventArgs());
        }
    }

    public class RibbonToggleButton : RibbonButton
    {
        public bool Checked { get; set; }

        public override void PerformClick()
        {
            if (Enabled)
                Checked = !Checked;
            base.PerformClick();
        }
    }

    public class RibbonMenu : RibbonButton
    {
        public bool Dynamic { get; set; }
        public IList<RibbonControl> Items { get; } = new List<RibbonControl>();
        public event RibbonControlEventHandler ItemsLoading;
        // The user opens the menu.
        public void PerformItemsLoading() => ItemsLoading?.Invoke(this, new RibbonControlEventArgs());
        public void PerformDynamicLayout() { }
    }
}
