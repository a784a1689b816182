using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Navigation;
using System.Reflection;
using System.Diagnostics;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Documents;

namespace Velnera {
  /// <summary>
  /// Logique d'interaction pour WAbout.xaml
  /// </summary>
  public partial class WAbout : Window {
    static string m_BaseUrl = "http://homepage.example";
    static string m_UpdateUrl = string.Format("{0}/Download", m_BaseUrl);

    public WAbout() {
      InitializeComponent();
    }

    private void Window_Loaded(object sender, RoutedEventArgs e) {
      Object[] attributes = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(AssemblyTitleAttribute), false);
      // Each attribute may be missing; its text block is then left as it was.
      if (attributes.Length > 0) {
        AssemblyTitleAttribute titleAttribute = (AssemblyTitleAttribute)attributes[0];
        textBlock_AppName.Text = titleAttribute.Title;
      }
      attributes = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(AssemblyCopyrightAttribute), false);
      if (attributes.Length > 0) {
        AssemblyCopyrightAttribute copyrightAttribute = (AssemblyCopyrightAttribute)attributes[0];
        textBlock_AppCopyright.Text = copyrightAttribute.Copyright;
      }
      textBlock_AppVersion.Text = Assembly.GetExecutingAssembly().GetName().Version.ToString();
    }

    private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e) {
      this.Close();
    }

    private void Window_KeyDown(object sender, KeyEventArgs e) {
      if (e.Key == Key.Escape) this.Close();
    }

    private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e) {
      Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri));
      // Marking the event handled stops the hyperlink's own navigation after the shell has opened
      // the URI.
      e.Handled = true;
    }

    private void Hyperlink_MouseRightButtonDown(object sender, MouseButtonEventArgs e) {
      // Copies the text shown by the link's first inline, not its target URI.
      Clipboard.SetText(((Hyperlink)sender).Inlines.ElementAt<Inline>(0).GetValue(Run.TextProperty).ToString());
    }

    private void StackPanel_MouseRightButtonDown(object sender, MouseButtonEventArgs e) {
      Clipboard.SetText(textBlock_AppVersion.Text);
    }

    private void textBlock_AppVersion_MouseLeftButtonDown(object sender, MouseButtonEventArgs e) {
      MainWindow.AppUpdate();
    }
  }
}
