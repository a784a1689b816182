using System.Windows;

namespace Velnera
{
  /// <summary>
  /// Interaction logic for App.xaml
  /// </summary>
  public partial class App : Application
  {

  }
}
