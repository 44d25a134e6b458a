using Microsoft.Office.Interop.Outlook;
using Microsoft.Office.Tools.Outlook;
using Microsoft.Office.Tools.Outlook.Extensions;
using System.Collections.Generic;

namespace ZalviTro.Outlook {
    [System.Diagnostics.DebuggerNonUserCode()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "14.0.0.0")]
    internal sealed partial class Globals {
        private static Microsoft.Office.Tools.Outlook.Factory _factory;

        private static Addin _Addin;

        private static ThisRibbonCollection _ThisRibbonCollection;

        private static ThisFormRegionCollection _ThisFormRegionCollection;

        private Globals() {
        }

        internal static Addin Addin {
            get { return Globals._Addin; }
            set {
                if (_Addin == null) {
                    _Addin = value;
                }
                else {
                    throw new System.NotSupportedException();
                }
            }
        }

        internal static Microsoft.Office.Tools.Outlook.Factory Factory {
            get {
                return _factory;
            }
            set {
                if (_factory == null) {
                    _factory = value;
                }
                else {
                    throw new System.NotSupportedException();
                }
            }
        }

        internal static ThisRibbonCollection Ribbons {
            get {
                if (_ThisRibbonCollection == null) {
                    _ThisRibbonCollection = new ThisRibbonCollection(_factory.GetRibbonFactory());
                }
                return _ThisRibbonCollection;
            }
        }

        internal static ThisFormRegionCollection FormRegions {
            get {
                if (_ThisFormRegionCollection == null) {
                    _ThisFormRegionCollection = new ThisFormRegionCollection(Addin.GetFormRegions());
                }
                return _ThisFormRegionCollection;
            }
        }
    }

    [System.Diagnostics.DebuggerNonUserCode()]
    internal sealed class ThisFormRegionCollection : FormRegionCollectionBase {
        internal WindowFormRegionCollection this[Explorer explorer] {
            get {
                return (WindowFormRegionCollection)(Globals.Addin.GetFormRegions(explorer, typeof(WindowFormRegionCollection)));
            }
        }

        internal WindowFormRegionCollection this[Inspector inspector] {
            get {
                return (WindowFormRegionCollection)(Globals.Addin.GetFormRegions(inspector, typeof(WindowFormRegionCollection)));
            }
        }
        public ThisFormRegionCollection(System.Collections.Generic.IList<Microsoft.Office.Tools.Outlook.IFormRegion> list) : 
                base(list) {
        }
    }

    [System.Diagnostics.DebuggerNonUserCodeAttribute()]
    internal sealed class WindowFormRegionCollection : Microsoft.Office.Tools.Outlook.FormRegionCollectionBase {
        
        public WindowFormRegionCollection(System.Collections.Generic.IList<Microsoft.Office.Tools.Outlook.IFormRegion> list) : 
                base(list) {
        }
    }
}
