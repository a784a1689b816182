/*
 * Modal confirmation window that shows a message and builds its buttons at load time from a
 * ButtonTypes choice. A button click, Enter or Escape records a ConfirmWindowResults in m_result
 * and sets DialogResult to true, which closes the window. ShowDialog then returns that value. If
 * the window closes any other way, ShowDialog falls back to the first of Cancel, No, OK or Yes
 * that the button set contains. The Has methods are the single mapping from ButtonTypes to
 * buttons, shared by button building, key handling and that fallback.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;

namespace Velnera
{
    /// <summary>
    /// Interaction logic for WConfirm.xaml
    /// </summary>
    public partial class WConfirm : Window
    {
        private readonly string m_Message;
        /// <summary>
        /// Kept as OK when the one-argument constructor is used.
        /// </summary>
        private readonly ButtonTypes m_Buttons = ButtonTypes.OK;
        /// <summary>
        /// Read only when DialogResult is true, and every path that sets DialogResult to true
        /// writes this first.
        /// </summary>
        private ConfirmWindowResults m_result = ConfirmWindowResults.Cancel;

        public WConfirm(string message)
        {
            InitializeComponent();
            m_Message = message;
        }

        /// <summary>
        /// The chained constructor runs first, so m_Buttons is assigned after InitializeComponent.
        /// </summary>
        public WConfirm(string message, ButtonTypes buttons)
            : this(message)
        {
            m_Buttons = buttons;
        }

        public enum ButtonTypes
        {
            OK, Cancel, OKCancel,
            Yes, No, YesNo, YesNoCancel
        }

        public enum ConfirmWindowResults
        {
            OK, Cancel, Yes, No
        }

        /// <summary>
        /// Buttons are built here rather than in a constructor, because the two-argument
        /// constructor sets m_Buttons only after the chained constructor has run.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            this.txtBlock_Message.Text = m_Message;
            SetButtons();
        }

        /// <summary>
        /// Escape picks the first available of Cancel, No and OK, so a Yes-only set ignores it.
        /// Enter picks OK, then Yes, so a No-only or Cancel-only set ignores it.
        /// </summary>
        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                if (HasCancel())
                {
                    m_result = ConfirmWindowResults.Cancel;
                    DialogResult = true;
                }
                else if (HasNo())
                {
                    m_result = ConfirmWindowResults.No;
                    DialogResult = true;
                }
                else if (HasOK())
                {
                    m_result = ConfirmWindowResults.OK;
                    DialogResult = true;
                }
            }
            else if (e.Key == Key.Return)
            {
                if (HasOK())
                {
                    m_result = ConfirmWindowResults.OK;
                    DialogResult = true;
                }
                else if (HasYes())
                {
                    m_result = ConfirmWindowResults.Yes;
                    DialogResult = true;
                }
            }
        }

        /// <summary>
        /// Hides Window.ShowDialog with new, so a call through a Window reference still returns
        /// bool?. For example, a YesNo window closed from the title bar returns No.
        /// </summary>
        public new ConfirmWindowResults ShowDialog()
        {
            if (base.ShowDialog() == true)
                return m_result;
            else if (HasCancel())
                return ConfirmWindowResults.Cancel;
            else if (HasNo())
                return ConfirmWindowResults.No;
            else if (HasOK())
                return ConfirmWindowResults.OK;
            else
                return ConfirmWindowResults.Yes;
        }

        /// <summary>
        /// Buttons are added in the fixed order OK, Yes, No, Cancel. For example, YesNoCancel shows
        /// Yes, No, Cancel, each handler setting its own result before closing.
        /// </summary>
        private void SetButtons()
        {
            if (HasOK())
            {
                Button b = new Button()
                {
                    Content = Properties.Resources.OK,
                    Margin = new Thickness(5, 0, 5, 0),
                    Padding = new Thickness(15, 5, 15, 5),
                    FontWeight = FontWeights.Bold
                };
                b.Click += (sender, e) =>
                {
                    m_result = ConfirmWindowResults.OK;
                    DialogResult = true;
                };
                this.unf_Buttons.Children.Add(b);
            }

            if (HasYes())
            {
                Button b = new Button()
                {
                    Content = Properties.Resources.Yes,
                    Margin = new Thickness(5, 0, 5, 0),
                    Padding = new Thickness(15, 5, 15, 5),
                    FontWeight = FontWeights.Bold
                };
                b.Click += (sender, e) =>
                {
                    m_result = ConfirmWindowResults.Yes;
                    DialogResult = true;
                };
                this.unf_Buttons.Children.Add(b);
            }

            if (HasNo())
            {
                Button b = new Button()
                {
                    Content = Properties.Resources.No,
                    Margin = new Thickness(5, 0, 5, 0),
                    Padding = new Thickness(15, 5, 15, 5),
                    FontWeight = FontWeights.Bold
                };
                b.Click += (sender, e) =>
                {
                    m_result = ConfirmWindowResults.No;
                    DialogResult = true;
                };
                this.unf_Buttons.Children.Add(b);
            }

            if (HasCancel())
            {
                Button b = new Button()
                {
                    Content = Properties.Resources.Cancel,
                    Margin = new Thickness(5, 0, 5, 0),
                    Padding = new Thickness(15, 5, 15, 5),
                    FontWeight = FontWeights.Bold
                };
                b.Click += (sender, e) =>
                {
                    m_result = ConfirmWindowResults.Cancel;
                    DialogResult = true;
                };
                this.unf_Buttons.Children.Add(b);
            }
        }

        /// <summary>
        /// Each Has method checks whether m_Buttons is one of the enum values that include that
        /// button. OK belongs only to OK and OKCancel, and Cancel to Cancel, OKCancel and
        /// YesNoCancel.
        /// </summary>
        private bool HasCancel()
        {
            if (m_Buttons == ButtonTypes.Cancel || m_Buttons == ButtonTypes.OKCancel || m_Buttons == ButtonTypes.YesNoCancel)
                return true;
            else
                return false;
        }
        private bool HasOK()
        {
            if (m_Buttons == ButtonTypes.OK || m_Buttons == ButtonTypes.OKCancel)
                return true;
            else
                return false;
        }
        private bool HasYes()
        {
            if (m_Buttons == ButtonTypes.Yes || m_Buttons == ButtonTypes.YesNo || m_Buttons == ButtonTypes.YesNoCancel)
                return true;
            else
                return false;
        }
        private bool HasNo()
        {
            if (m_Buttons == ButtonTypes.No || m_Buttons == ButtonTypes.YesNo || m_Buttons == ButtonTypes.YesNoCancel)
                return true;
            else
                return false;

        }
    }
}
