// Stand-in for Outlook itself: it does Outlook's part in loading the add-in (one compose window,
// the real Addin created and started, its ribbon loaded) and then reads typed commands, one a
// line, that stand for the user's clicks. OutlookHost.exe.config points the library at the
// service stand-in on 127.0.0.1.
//   mono OutlookHost.exe [--version 16.0.0.0] [--account me@zalvitro.test]
using System;
using System.Linq;
using Microsoft.Office.Interop.Outlook;
using Microsoft.Office.Tools.Outlook;
using Microsoft.Office.Tools.Ribbon;

static class Program
{
    [STAThread]
    static void Main(string[] args)
    {
        string Option(string name, string fallback)
        {
            var i = Array.IndexOf(args, name);
            return i >= 0 && i + 1 < args.Length ? args[i + 1] : fallback;
        }
        var application = new Application(Option("--version", "16.0.0.0"), Option("--account", "me@zalvitro.test"));
        var addin = new ZalviTro.Outlook.Addin(new Factory(), application);
        addin.Start();
        var ribbon = addin.Ribbon;
        ribbon.PerformLoad();
        var group = ribbon.Tabs[0].Groups[0];
        T Control<T>(string name) where T : RibbonControl => group.Items.OfType<T>().FirstOrDefault(c => c.Name == name);
        var menu = Control<RibbonMenu>("email_list");
        string Describe(RibbonControl control) =>
            $"{control.Name}: {control.Label}" + (control is RibbonToggleButton toggle ? (toggle.Checked ? " [on]" : " [off]") : "");

        Console.WriteLine("Outlook stand-in ready; commands: to ADDRESS, subject TEXT, ribbon, menu, pick LABEL, toggle NAME, send, mail, quit");
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            var words = line.Trim().Split(new[] { ' ' }, 2);
            var argument = words.Length > 1 ? words[1] : "";
            var mail = (MailItem)application.ActiveInspector().CurrentItem;
            switch (words[0])
            {
                case "to":
                    mail.Recipients.Add(argument);
                    break;
                case "subject":
                    mail.Subject = argument;
                    break;
                case "ribbon":
                    foreach (var control in group.Items)
                        Console.WriteLine(Describe(control));
                    break;
                case "menu":
                    menu.PerformItemsLoading();
                    foreach (var item in menu.Items)
                        Console.WriteLine(item.Label + (item.Enabled ? "" : " (disabled)"));
                    break;
                case "pick":
                    var template = menu.Items.OfType<RibbonButton>().FirstOrDefault(b => b.Label == argument);
                    if (template == null)
                        Console.WriteLine($"No template \"{argument}\" in the menu.");
                    template?.PerformClick();
                    break;
                case "toggle":
                    var toggled = Control<RibbonToggleButton>(argument);
                    toggled?.PerformClick();
                    Console.WriteLine(toggled == null ? "Toggles: openNotify, clickNotify, sendPreview." : Describe(toggled));
                    break;
                case "send":
                    Control<RibbonButton>("nr_send").PerformClick();
                    break;
                case "mail":
                    Console.WriteLine(mail);
                    break;
                case "quit":
                    return;
                default:
                    Console.WriteLine("Commands: to ADDRESS, subject TEXT, ribbon, menu, pick LABEL, toggle NAME, send, mail, quit");
                    break;
            }
        }
    }
}
