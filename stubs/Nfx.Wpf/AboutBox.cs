// Stand-in for the maker's About box (Nfx.Wpf): the name and version of the running program.
using System.Reflection;
using System.Windows;
using System.Windows.Controls;

namespace Ellemex.Framework.Wpf.UI
{
    public class AboutBox : Window
    {
        public AboutBox()
        {
            AssemblyName program = Assembly.GetEntryAssembly().GetName();
            Title = "About " + program.Name;
            SizeToContent = SizeToContent.WidthAndHeight;
            ResizeMode = ResizeMode.NoResize;
            ShowInTaskbar = false;
            Content = new TextBlock { Text = program.Name + " " + program.Version, Margin = new Thickness(24) };
        }
    }
}
