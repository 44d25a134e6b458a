namespace ZalviTro.Outlook.Properties {
    using System.Drawing;
    using System.Resources;

    internal class Resources {
        private static ResourceManager resourceMan;

        internal static ResourceManager ResourceManager {
            get {
                if (resourceMan == null) {
                    resourceMan = new ResourceManager("ZalviTro.Outlook.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        internal static Bitmap nr_logo_send {
            get { return (Bitmap)ResourceManager.GetObject("nr_logo_send"); }
        }

        internal static Bitmap nr_logo_template {
            get { return (Bitmap)ResourceManager.GetObject("nr_logo_template"); }
        }
    }
}
