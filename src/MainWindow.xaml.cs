/*
 * Runs a calculator window in which a RichTextBox holds one bulleted list per expression, and only
 * the Run in the newest list can be edited. On-screen buttons, mapped keys and context-menu items
 * all reach that Run through InputInTextBox or Cut, which rebuild its text around the current
 * selection. Pressing equals passes the trimmed text to CExpression, appends the result under it
 * and starts a fresh line. Every text change pushes a snapshot onto an undo stack, and each new
 * line resets that stack. In full-screen mode the menu is hidden and slides back when the mouse
 * reaches the top edge, and a window hook minimizes the window when message 167 lands on the
 * caption.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Interop;
using System.Windows.Media.Animation;
using System.Diagnostics;

namespace Velnera
{
    public partial class MainWindow : Window
    {
        /// <summary>
        /// The Run holding the line being edited. AddNewParagraph replaces it each time, and all
        /// input, cut, undo, recall and hit-test code works on it.
        /// </summary>
        private Run m_LastContentRun;
        /// <summary>
        /// Undo snapshots of the current line's text and caret offset, newest on top. The bottom
        /// entry is the empty snapshot pushed by AddNewParagraph.
        /// </summary>
        private Stack<ContentHistory> m_LastContentHistory;
        /// <summary>
        /// Expressions that evaluated without an exception, oldest first. GetPrevExpr reads them
        /// back from the end.
        /// </summary>
        private List<string> m_Expressions;
        /// <summary>
        /// Menu height captured when full-screen mode starts. ShowMainMenu animates back to it and
        /// MainWindow_MouseMove uses it as the hover band.
        /// </summary>
        private double m_MainMenuHeight;
        private bool m_isFullScreenMode;
        /// <summary>
        /// Number of top-level submenus open right now, kept by the handlers attached in
        /// Window_Loaded.
        /// </summary>
        private int m_OpenSubMenuCount;

        public MainWindow()
        {
            InitializeComponent();
            // The stack must exist before any TextChanged event, because that handler pushes onto
            // it.
            m_LastContentHistory = new Stack<ContentHistory>();
            m_Expressions = new List<string>();
        }

        #region Events

        /// <summary>
        /// The HwndSource only exists once the native window is created, so the hook is attached
        /// here and not in the constructor.
        /// </summary>
        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
            var activeWindow = PresentationSource.FromVisual(this) as HwndSource;
            activeWindow.AddHook(WndProc);
        }

        /// <summary>
        /// Watches raw window messages. When message 167 arrives with its point on the caption
        /// strip, the window is minimized. The hook always returns zero and never sets handled, so
        /// default processing still runs.
        /// </summary>
        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref Boolean handled)
        {
            if (msg == 167)
            {
                // The low word is cast to short so that a negative x on a multi-monitor layout
                // keeps its sign. The high word comes from the arithmetic shift.
                var p = new Point((short)(lParam.ToInt32() & 0xFFFF), lParam.ToInt32() >> 16);
                // PointFromScreen converts to client coordinates, so the caption lies at negative
                // Y.
                if (PointInCaption(PointFromScreen(p)))
                {
                    WindowState = System.Windows.WindowState.Minimized;
                }
            }

            return IntPtr.Zero;
        }

        /// <summary>
        /// True when the client-relative point is above the client area, within one caption height
        /// of it, and between the left edge and the width minus four border widths. For example,
        /// with a caption height of 23, a point at Y = -10 qualifies and Y = -30 does not.
        /// </summary>
        private Boolean PointInCaption(Point pos)
        {
            if (pos.Y < 0 && Math.Abs(pos.Y) < SystemParameters.CaptionHeight && pos.X > 0 && pos.X < Width - 4 * System.Windows.SystemParameters.BorderWidth)
                return true;
            return false;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Clearing the document and adding the first line also sets m_LastContentRun, which
            // the context-menu and key handlers depend on.
            FillRTxtBoxOnStart();

            // Starts with an empty menu. BuildContextMenuForElement refills it on every
            // right-button release.
            rtxtBox_Workplace.ContextMenu = new ContextMenu();

            // Only direct MenuItem children of mainMenu are counted, so nested submenus do not
            // change m_OpenSubMenuCount.
            mainMenu.Items.OfType<MenuItem>().ToList().ForEach(mi =>
                                                                {
                                                                    mi.SubmenuOpened +=
                                                                        (_sender, _e) => m_OpenSubMenuCount++;
                                                                    mi.SubmenuClosed +=
                                                                        (_sender, _e) => m_OpenSubMenuCount--;
                                                                }
                                                              );
        }

        /// <summary>
        /// Used at startup and by both Clear commands. It throws away all previous lines and
        /// results, then builds a single empty line.
        /// </summary>
        private void FillRTxtBoxOnStart()
        {
            rtxtBox_Workplace.Document.Blocks.Clear();
            AddNewParagraph();
        }

        /// <summary>
        /// Copy is always offered. Paste, Cut and Delete are added only when the clicked element is
        /// the current Run, its Paragraph or the ListItem holding it, so earlier lines and results
        /// can be copied but not edited.
        /// </summary>
        private void BuildContextMenuForElement(IInputElement el)
        {
            rtxtBox_Workplace.ContextMenu.Items.Clear();
            rtxtBox_Workplace.ContextMenu.Items.Add(new MenuItem{Header = Properties.Resources.Copy, Command = ApplicationCommands.Copy});

            bool enableEdit = false;

            // These three checks walk up from the Run to its Paragraph and then to that
            // Paragraph's parent, which AddNewParagraph makes a ListItem.
            if (el.Equals(m_LastContentRun))
                enableEdit = true;
            else if (el.Equals(m_LastContentRun.Parent))
                enableEdit = true;
            else if (el.Equals(((Paragraph) m_LastContentRun.Parent).Parent))
                enableEdit = true;

            if (enableEdit)
            {
                var miPaste = new MenuItem {Header = Properties.Resources.Paste};
                miPaste.Click += miPaste_Click;
                rtxtBox_Workplace.ContextMenu.Items.Add(miPaste);

                var miCut = new MenuItem { Header = Properties.Resources.Cut };
                miCut.Click += miCut_Click;
                rtxtBox_Workplace.ContextMenu.Items.Add(miCut);

                var miDelete = new MenuItem { Header = Properties.Resources.Delete };
                miDelete.Click += miDelete_Click;
                rtxtBox_Workplace.ContextMenu.Items.Add(miDelete);
            }
        }

        private void miPaste_Click(object sender, RoutedEventArgs e)
        {
            if (Clipboard.ContainsText())
            {
                // Removes spaces, CRLF pairs, tabs and bullet characters before inserting. Copied
                // list text can include these, and the expression line is kept as one compact
                // string; for example, "• 1 + 2\r\n" becomes "1+2".
                var str = Clipboard.GetText(TextDataFormat.UnicodeText).Replace(" ", "").Replace("\r\n", "").Replace("\t", "").Replace("•", "");
                // With a null end marker, the pasted text replaces any selection, the same way a
                // typed digit does.
                InputInTextBox(str, null);
            }
        }

        private void miCut_Click(object sender, RoutedEventArgs e)
        {
            // Cut with onlySelection returns an empty string when nothing is selected, so the
            // clipboard is left unchanged in that case.
            var cuttedText = Cut(TextRemoveType.Delete, true);
            if (!string.IsNullOrEmpty(cuttedText))
                Clipboard.SetText(cuttedText, TextDataFormat.UnicodeText);
        }

        private void miDelete_Click(object sender, RoutedEventArgs e)
        {
            // Deletes only the selected text. With an empty selection nothing is removed.
            Cut(TextRemoveType.Delete, true);
        }

        /// <summary>
        /// The preview event runs before the context menu opens, so the menu is rebuilt for the
        /// element under the pointer in time.
        /// </summary>
        private void rtxtBox_Workplace_PreviewMouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            var pos = e.GetPosition(rtxtBox_Workplace);
            var result = rtxtBox_Workplace.InputHitTest(pos);
            if (result != null)
                BuildContextMenuForElement(result);
        }

        private void rtxtBox_Workplace_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Each change to the document, including changes made in code, records the current
            // line's text and caret. The null check covers events raised before the first line
            // exists.
            if (m_LastContentRun != null)
                m_LastContentHistory.Push(new ContentHistory(rtxtBox_Workplace, m_LastContentRun));
        }

        #endregion Events

        #region Methods

        /// <summary>
        /// Начальное заполнение RichTextBox
        /// </summary>
        private void AddNewParagraph()
        {
            // Each expression gets its own bulleted List, so its result can later be added inside
            // the same ListItem.
            var list = new List();
            list.MarkerStyle = TextMarkerStyle.Disc;
            list.Margin = new Thickness(0);
            list.Padding = new Thickness(10, 20, 0, 0);
            list.MarkerOffset = 10;
            list.Foreground = Brushes.Blue;

            // The empty Run becomes the new editing target. Earlier Runs stay in the document but
            // are no longer referenced here.
            m_LastContentRun = new Run("");
            var listItem = new ListItem(new Paragraph(m_LastContentRun));
            listItem.Margin = new Thickness(10, 0, 0, 0);
                
            list.ListItems.Add(listItem);
            rtxtBox_Workplace.Document.Blocks.Add(list);
                
            // Moves the caret to the document end, which is inside the new empty Run, so typing
            // starts on the new line.
            rtxtBox_Workplace.CaretPosition = rtxtBox_Workplace.Document.ContentEnd;
            rtxtBox_Workplace.Focus();

            // Undo history is per line. After this reset the stack holds one empty base snapshot,
            // and btn_Undo_Click never pops that entry.
            m_LastContentHistory.Clear();
            m_LastContentHistory.Push(new ContentHistory());
        }

        /// <summary>
        /// Adds a centered bold copy of result.ToString() as a second block in the expression's
        /// ListItem, then starts a new line below it. ToString uses the current culture, so the
        /// decimal separator follows the system settings.
        /// </summary>
        private void AddResultParagraph(double result)
        {
            var resultPar = new Paragraph() { TextAlignment = TextAlignment.Center };
            resultPar.Typography.Variants = FontVariants.Normal;
            resultPar.Inlines.Add(new Bold(new Run(result.ToString()) { Foreground = Brushes.DarkBlue }));

            ((ListItem)((Paragraph)m_LastContentRun.Parent).Parent).Blocks.Add(resultPar);
            AddNewParagraph();
        }

        private string GetLastExpression()
        {
            // Only leading and trailing whitespace, CRLF pairs and tabs are removed. Inner spaces
            // reach CExpression unchanged.
            return m_LastContentRun.Text.Trim().Replace("\r\n", "").Replace("\t", "");
        }

        /// <summary>
        /// Evaluates the current line. On success it shows the result and records the expression
        /// for recall. On an exception it shows the message and leaves the line in place for
        /// editing. An empty line only returns focus.
        /// </summary>
        private void CalcResult()
        {
            var expr = GetLastExpression();
            if (!string.IsNullOrEmpty(expr))
            {
                try
                {
                    // The result is added before m_Expressions.Add, so a Calc exception skips both
                    // and history keeps only expressions that evaluated.
                    AddResultParagraph(new CExpression(expr).Calc());
                    m_Expressions.Add(expr);
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                    rtxtBox_Workplace.Focus();
                    return;
                }
            }
            else
                rtxtBox_Workplace.Focus();
        }

        /// <summary>
        /// Получение предыдущего выражения
        /// </summary>
        /// <param name="step"> Шаг в истории </param>
        private string GetPrevExpr(int step = 1)
        {
            // Step counts back from the newest expression. For example, with ["1+2", "3×4"], step
            // 1 gives "3×4", step 2 gives "1+2", and step 3 gives an empty string.
            if (step <= 0)
                throw new ArgumentException();

            if (m_Expressions.Count < step)
                return string.Empty;

            return m_Expressions[m_Expressions.Count - step];
        }

        /// <summary>
        /// Очистка последней строки
        /// </summary>
        private void ClearLastRun()
        {
            // Clears only the current line. Earlier lines, results and expression history are
            // unchanged.
            m_LastContentRun.Text = string.Empty;
        }

        /// <summary>
        /// Input is allowed unless the selection starts before the current Run in document order,
        /// which means the caret is in an earlier line or result. Both offsets are measured from
        /// ContentStart so they can be compared.
        /// </summary>
        private bool canInput()
        {
            if (
                // Выход курсора за пределы последней строки (влево)
                rtxtBox_Workplace.Document.ContentStart.GetOffsetToPosition(rtxtBox_Workplace.Selection.Start) 
                    < rtxtBox_Workplace.Document.ContentStart.GetOffsetToPosition(m_LastContentRun.ContentStart)
                )
            {
                
                return false;
            }

            return true;
        }

        /// <summary>
        /// Ввод в выделенное место в тексте, если нет выделения, то ввод вставляется в текущую позицию в тексте
        /// </summary>
        private void InputInTextBox(string start, string end)
        {
            // When the caret is outside the current line, nothing changes and only focus is
            // restored.
            if(canInput())
            {
                var strText = m_LastContentRun.Text;
                var startPosition = rtxtBox_Workplace.Selection.Start;
                // Offsets from the Run's ContentStart equal character indexes inside the Run. The
                // end offset is clamped to the text length because a selection can extend past the
                // Run.
                var startPos = m_LastContentRun.ContentStart.GetOffsetToPosition(startPosition);
                var endPosition = rtxtBox_Workplace.Selection.End;
                var endPos = Math.Min(m_LastContentRun.ContentStart.GetOffsetToPosition(endPosition), strText.Length);

                string selection = string.Empty;
                if (endPos > startPos)
                    selection = strText.Substring(startPos, endPos - startPos);

                // Builds prefix + start + (selection + end, if end is given) + suffix. With end
                // null, any selection is replaced. Example: in "12+3" with "3" selected (startPos
                // 3, endPos 4), start "sin(" and end ")" give "12+sin(3)".
                System.Text.StringBuilder sb = new System.Text.StringBuilder();
                if (startPos > 0)
                    sb.Append(strText.Substring(0, startPos));
                if (!string.IsNullOrEmpty(start))
                    sb.Append(start);
                if (!string.IsNullOrEmpty(end))
                {
                    if (!string.IsNullOrEmpty(selection))
                        sb.Append(selection);
                    sb.Append(end);
                }
                if (endPos < strText.Length)
                    sb.Append(strText.Substring(endPos, strText.Length - endPos));

                // Setting Text raises TextChanged, which pushes a new snapshot. That snapshot's
                // caret is then corrected below.
                m_LastContentRun.Text = sb.ToString();

                if (!string.IsNullOrEmpty(start))
                {
                    rtxtBox_Workplace.CaretPosition = m_LastContentRun.ContentStart.GetPositionAtOffset(startPos + start.Length);
                    // First() on a Stack returns the top entry, which is the snapshot just pushed
                    // by TextChanged. It now holds the caret position that follows the inserted
                    // text.
                    m_LastContentHistory.First().CaretPosition = startPos + start.Length;
                }

                if (!string.IsNullOrEmpty(end) && !string.IsNullOrEmpty(selection))
                {
                    // In the example above the caret sits at offset 7, after "sin(", and the one
                    // wrapped character "3" is selected again.
                    rtxtBox_Workplace.Selection.Select(rtxtBox_Workplace.CaretPosition, rtxtBox_Workplace.CaretPosition.GetPositionAtOffset(endPos - startPos));
                }
            }
            rtxtBox_Workplace.Focus();
        }// InputInTextBox()

        /// <summary>
        /// Removes the selection or, with no selection, one character after the caret (Delete) or
        /// before it (Backspace). It returns the removed text and leaves the caret where the text
        /// was. With onlySelection, an empty selection removes nothing.
        /// </summary>
        private string Cut(TextRemoveType type, bool onlySelection = false)
        {
            string removedStr = string.Empty;
            var strText = m_LastContentRun.Text;
            var startPosition = rtxtBox_Workplace.Selection.Start;
            var startPos = m_LastContentRun.ContentStart.GetOffsetToPosition(startPosition);
            var endPosition = rtxtBox_Workplace.Selection.End;
            var endPos = Math.Min(m_LastContentRun.ContentStart.GetOffsetToPosition(endPosition), strText.Length);

            // A selection starting before the current Run gives a negative offset, which is
            // clamped to the start of the line.
            if (startPos < 0)
                startPos = 0;

            if (onlySelection && endPos == startPos)
                return removedStr;

            // A negative end means the whole selection lies before the current line, so nothing is
            // removed.
            if (endPos < 0) // конец текста
                return removedStr;

            if (startPos == 0 && endPos == 0 && type == TextRemoveType.Backspace) // начало текста
                return removedStr;

            if (startPos == strText.Length && endPos == strText.Length && type == TextRemoveType.Delete) // конец текста
                return removedStr;

            // Example with "12+3": selecting "2+" removes it to leave "13" with the caret at 1. A
            // caret at 2 with Backspace removes "2" to leave "1+3" with the caret at 1. A caret at
            // 2 with Delete removes "+".
            if (endPos > startPos) // удаление фрагмента
            {
                removedStr = strText.Substring(startPos, endPos - startPos);
                m_LastContentRun.Text = strText.Remove(startPos, endPos - startPos);
                rtxtBox_Workplace.CaretPosition = m_LastContentRun.ContentStart.GetPositionAtOffset(startPos);
            }
            else if (type == TextRemoveType.Delete)
            {
                removedStr = strText.Substring(startPos, 1);
                m_LastContentRun.Text = strText.Remove(startPos, 1);
                rtxtBox_Workplace.CaretPosition = m_LastContentRun.ContentStart.GetPositionAtOffset(startPos);
            }
            else if (type == TextRemoveType.Backspace)
            {
                removedStr = strText.Substring(startPos - 1, 1);
                m_LastContentRun.Text = strText.Remove(startPos - 1, 1);
                rtxtBox_Workplace.CaretPosition = m_LastContentRun.ContentStart.GetPositionAtOffset(startPos - 1);
            }

            return removedStr;
        }

        /// <summary>
        /// Backspace and Delete keys come here from Window_PreviewKeyDown, bypassing the
        /// RichTextBox's own editing, so only the current line can change.
        /// </summary>
        private void PerformBackspace()
        {
            Cut(TextRemoveType.Backspace);
        }

        private void PerformDelete()
        {
            Cut(TextRemoveType.Delete);
        }

        #endregion Methods

        #region ButtonsEvents

        private void btn_Sin_Click(object sender, RoutedEventArgs e)
        {
            // Function buttons pass a closing bracket as the end marker, so a selection is wrapped
            // as the function's argument instead of being replaced.
            InputInTextBox("sin(", ")");
        }

        private void btn_Cos_Click(object sender, RoutedEventArgs e)
        {
            InputInTextBox("cos(", ")");
        }

        private void btn_Tg_Click(object sender, RoutedEventArgs e)
        {
            InputInTextBox("tg(", ")");
        }

        private void btn_Ctg_Click(object sender, RoutedEventArgs e)
        {
            InputInTextBox("ctg(", ")");
        }

        private void btn_OpenBracket_Click(object sender, RoutedEventArgs e)
        {
            InputInTextBox("(", null);
        }

        private void btn_Procent_Click(object sender, RoutedEventArgs e)
        {
            InputInTextBox("%", null);
        }

        private void btn_CloseBracket_Click(object sender, RoutedEventArgs e)
        {
            InputInTextBox(")", null);
        }

        private void btn_Undo_Click(object sender, RoutedEventArgs e)
        {
            // The top snapshot is the current state, so it is discarded and the one under it is
            // restored. Restoring sets the text, which raises TextChanged and pushes that state
            // back as the new top. The Count > 1 test keeps the base snapshot from
            // AddNewParagraph.
            if (m_LastContentHistory.Count > 1)
            {
                m_LastContentHistory.Pop();
                m_LastContentHistory.Pop().SetContent(rtxtBox_Workplace, m_LastContentRun);
            }
            
            rtxtBox_Workplace.Focus();
        }

        private void btn_Clear_Click(object sender, RoutedEventArgs e)
        {
            FillRTxtBoxOnStart();
        }

        private void btn_Sh_Click(object sender, RoutedEventArgs e)
        {
            InputInTextBox("sh(", ")");
        }

        private void btn_Ch_Click(object sender, RoutedEventArgs e)
        {
            InputInTextBox("ch(", ")");
        }

        private void btn_Th_Click(object sender, RoutedEventArgs e)
        {
            InputInTextBox("th(", ")");
        }

        private void btn_Cth_Click(object sender, RoutedEventArgs e)
        {
            InputInTextBox("cth(", ")");
        }

        private void btn_7_Click(object sender, RoutedEventArgs e)
        {
            InputInTextBox("7", null);
        }

        private void btn_8_Click(object sender, RoutedEventArgs e)
        {
            InputInTextBox("8", null);
        }

        private void btn_9_Click(object sender, RoutedEventArgs e)
        {
            InputInTextBox("9", null);
        }

        private void btn_Plus_Click(object sender, RoutedEventArgs e)
        {
            InputInTextBox("+", null);
        }

        private void btn_Fact_Click(object sender, RoutedEventArgs e)
        {
            InputInTextBox("!", null);
        }

        private void btn_Exp_Click(object sender, RoutedEventArgs e)
        {
            InputInTextBox("exp(", ")");
        }

        private void btn_Lg_Click(object sender, RoutedEventArgs e)
        {
            InputInTextBox("lg(", ")");
        }

        private void btn_Ln_Click(object sender, RoutedEventArgs e)
        {
            InputInTextBox("ln(", ")");
        }

        private void btn_Sqrt_Click(object sender, RoutedEventArgs e)
        {
            InputInTextBox("sqrt(", ")");
        }
        
        private void btn_4_Click(object sender, RoutedEventArgs e)
        {
            InputInTextBox("4", null);
        }

        private void btn_5_Click(object sender, RoutedEventArgs e)
        {
            InputInTextBox("5", null);
        }

        private void btn_6_Click(object sender, RoutedEventArgs e)
        {
            InputInTextBox("6", null);
        }

        private void btn_Minus_Click(object sender, RoutedEventArgs e)
        {
            InputInTextBox("-", null);
        }

        private void btn_Pow_Click(object sender, RoutedEventArgs e)
        {
            InputInTextBox("^", null);
        }

        private void btn_Abs_Click(object sender, RoutedEventArgs e)
        {
            InputInTextBox("abs(", ")");
        }

        private void btn_Int_Click(object sender, RoutedEventArgs e)
        {
            InputInTextBox("int(", ")");
        }

        private void btn_Round_Click(object sender, RoutedEventArgs e)
        {
            InputInTextBox("round(", ")");
        }

        private void btn_1_Click(object sender, RoutedEventArgs e)
        {
            InputInTextBox("1", null);
        }

        private void btn_2_Click(object sender, RoutedEventArgs e)
        {
            InputInTextBox("2", null);
        }

        private void btn_3_Click(object sender, RoutedEventArgs e)
        {
            InputInTextBox("3", null);
        }

        private void btn_Mult_Click(object sender, RoutedEventArgs e)
        {
            // Multiplication and division are entered as the × and ÷ characters, which is the form
            // CExpression receives.
            InputInTextBox("×", null);
        }

        private void btn_Eq_Click(object sender, RoutedEventArgs e)
        {
            CalcResult();
        }

        private void btn_Pi_Click(object sender, RoutedEventArgs e)
        {
            InputInTextBox("π", null);
        }

        private void btn_E_Click(object sender, RoutedEventArgs e)
        {
            InputInTextBox("e", null);
        }

        private void btn_0_Click(object sender, RoutedEventArgs e)
        {
            InputInTextBox("0", null);
        }

        private void btn_Punkt_Click(object sender, RoutedEventArgs e)
        {
            InputInTextBox(".", null);
        }

        private void btn_Div_Click(object sender, RoutedEventArgs e)
        {
            InputInTextBox("÷", null); 
        }
       
        #endregion ButtonsEvents

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
        }

        // Симулирует нажатие на кнопку
        private void PerformClick(Button btn)
        {
            // Raises the routed events a real mouse press would: PreviewMouseDown, Click,
            // PreviewMouseUp and then MouseLeave. Anything listening to those events on the button
            // reacts the same as for a mouse click, and the button's Click handler does the actual
            // input.
            var mouseEventDown = new MouseButtonEventArgs(Mouse.PrimaryDevice, 0, MouseButton.Left);
            mouseEventDown.RoutedEvent = Mouse.PreviewMouseDownEvent;
            btn.RaiseEvent(mouseEventDown);

            btn.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));

            var mouseEventUp = new MouseButtonEventArgs(Mouse.PrimaryDevice, 0, MouseButton.Left);
            mouseEventUp.RoutedEvent = Mouse.PreviewMouseUpEvent;
            btn.RaiseEvent(mouseEventUp);
                
            var mouseEventLeave = new MouseEventArgs(Mouse.PrimaryDevice, 0);
            mouseEventLeave.RoutedEvent = Mouse.MouseLeaveEvent;
            btn.RaiseEvent(mouseEventLeave);
        }

        /// <summary>
        /// Maps keys to calculator actions through the on-screen buttons. The order of the branches
        /// matters: unshifted digit keys are caught before the Shift+digit symbols, and OemPlus
        /// without Shift means equals before the later plus branch.
        /// </summary>
        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Вычислить значение
            if (e.Key == Key.Return || e.Key == Key.Execute || (e.Key == Key.OemPlus && Keyboard.Modifiers != ModifierKeys.Shift))
            {
                PerformClick(btn_Eq);
                e.Handled = true;
            }
            // Цифры
            else if ((e.Key >= Key.D0 && e.Key <= Key.D9 && Keyboard.Modifiers != ModifierKeys.Shift) || (e.Key >= Key.NumPad0 && e.Key <= Key.NumPad9))
            {
                switch(e.Key)
                {
                    case Key.D0:
                    case Key.NumPad0:
                        PerformClick(btn_0);
                        break;
                    case Key.D1:
                    case Key.NumPad1:
                        PerformClick(btn_1);
                        break;
                    case Key.D2:
                    case Key.NumPad2:
                        PerformClick(btn_2);
                        break;
                    case Key.D3:
                    case Key.NumPad3:
                        PerformClick(btn_3);
                        break;
                    case Key.D4:
                    case Key.NumPad4:
                        PerformClick(btn_4);
                        break;
                    case Key.D5:
                    case Key.NumPad5:
                        PerformClick(btn_5);
                        break;
                    case Key.D6:
                    case Key.NumPad6:
                        PerformClick(btn_6);
                        break;
                    case Key.D7:
                    case Key.NumPad7:
                        PerformClick(btn_7);
                        break;
                    case Key.D8:
                    case Key.NumPad8:
                        PerformClick(btn_8);
                        break;
                    case Key.D9:
                    case Key.NumPad9:
                        PerformClick(btn_9);
                        break;
                }
                
                e.Handled = true;
            }
            // Точка
            else if (e.Key == Key.Decimal || e.Key == Key.OemComma || e.Key == Key.OemPeriod)
            {
                PerformClick(btn_Punkt);
                e.Handled = true;
            }
            // Операции
            else if (e.Key == Key.OemPlus || e.Key == Key.Add)
            {
                PerformClick(btn_Plus);
                e.Handled = true;
            }
            else if (e.Key == Key.OemMinus || e.Key == Key.Subtract)
            {
                PerformClick(btn_Minus);
                e.Handled = true;
            }
            else if ((e.Key == Key.D8 && Keyboard.Modifiers == ModifierKeys.Shift) || e.Key == Key.Multiply)
            {
                PerformClick(btn_Mult);
                e.Handled = true;
            }
            else if (e.Key == Key.Divide)
            {
                PerformClick(btn_Div);
                e.Handled = true;
            }
            else if (e.Key == Key.Oem4)
            {
                PerformClick(btn_OpenBracket);
                e.Handled = true;
            }
            else if (e.Key == Key.Oem6)
            {
                PerformClick(btn_CloseBracket);
                e.Handled = true;
            }
            else if (e.Key == Key.D1 && Keyboard.Modifiers == ModifierKeys.Shift)
            {
                PerformClick(btn_Fact);
                e.Handled = true;
            }
            else if (e.Key == Key.D5 && Keyboard.Modifiers == ModifierKeys.Shift)
            {
                PerformClick(btn_Procent);
                e.Handled = true;
            }
            else if (e.Key == Key.D6 && Keyboard.Modifiers == ModifierKeys.Shift)
            {
                PerformClick(btn_Pow);
                e.Handled = true;
            }
            // Печать
            else if (e.Key == Key.P && Keyboard.Modifiers == ModifierKeys.Control)
            {
                Print();
                e.Handled = true;
            }
            // UNDO
            else if (e.Key == Key.Z && Keyboard.Modifiers == ModifierKeys.Control)
            {
                PerformClick(btn_Undo);
                e.Handled = true;
            }
            // Del + Back
            else if (e.Key == Key.Back)
            {
                PerformBackspace();
                e.Handled = true;
            }
            else if (e.Key == Key.Delete)
            {
                PerformDelete();
                e.Handled = true;
            }
            // Клавиша ESC. Очистить текущее выражение
            else if (e.Key == Key.Escape)
            {
                ClearLastRun();
                e.Handled = true;
            }
            else if (e.Key == Key.Up && Keyboard.Modifiers == ModifierKeys.Control)
            {
                var str = GetPrevExpr();
                if (!string.IsNullOrEmpty(str))
                    m_LastContentRun.Text = str;
                e.Handled = true;
            }
            // Оставить обработку этих событий по умолчанию
            else if (e.Key == Key.Up || e.Key == Key.Down || e.Key == Key.Left || e.Key == Key.Right)
            {
                e.Handled = false;
                return;
            }
            // FullScreen
            else if (e.Key == Key.F11)
            {
                ChangeFullScreenMode();
                e.Handled = true;
            }
            else if (e.Key == Key.F1 && Keyboard.Modifiers == ModifierKeys.Control)
            {
                // About opens only when the window is not maximized. Handled stays false in both
                // cases, so the key continues to other handlers.
                if (this.WindowState != System.Windows.WindowState.Maximized)
                {
                    WAbout waWindow = new WAbout();
                    waWindow.ShowDialog();
                }
                e.Handled = false;
            }
            // Прочие нажатия
            else
            {
                // Any other key goes to the RichTextBox, but only while the caret is inside the
                // current line. Otherwise the key is swallowed so earlier lines and results cannot
                // be edited.
                rtxtBox_Workplace.Focus();
                
                if (canInput())
                    e.Handled = false;
                else
                    e.Handled = true;
            }

        }

        /// <summary>
        /// Animates the menu height from its current value to zero over half a second. It is
        /// skipped when the menu is already collapsed.
        /// </summary>
        private void HideMainMenu()
        {
            if (mainMenu.ActualHeight > 0)
            {
                DoubleAnimation ani = new DoubleAnimation();
                ani.From = mainMenu.ActualHeight;
                ani.To = 0;
                ani.Duration = TimeSpan.FromSeconds(0.5);
                ani.Completed += (sender, e) => { };
                // BeginAnimation keeps holding the final value after it finishes, so the menu
                // stays at zero height until another animation replaces it.
                mainMenu.BeginAnimation(Menu.HeightProperty, ani);                
            }
        }

        private void ShowMainMenu()
        {
            // Always starts from zero and goes to the stored height, so m_MainMenuHeight must
            // already be set by ChangeFullScreenMode.
            DoubleAnimation ani = new DoubleAnimation();
            ani.From = 0;
            ani.To = m_MainMenuHeight;
            ani.Duration = TimeSpan.FromSeconds(0.05);
            ani.Completed += (sender, e) => { };
            mainMenu.BeginAnimation(Menu.HeightProperty, ani);            
        }

        private void MainWindow_MouseMove(object sender, MouseEventArgs e)
        {
            Point position = e.GetPosition(this);
            // The exact comparisons with 0 and m_MainMenuHeight mean neither branch fires while an
            // animation is in progress. The menu is not hidden while any submenu is open.
            if (position.Y <= m_MainMenuHeight && mainMenu.ActualHeight == 0)
            {
                ShowMainMenu();
            }
            else if (position.Y > m_MainMenuHeight && mainMenu.ActualHeight == m_MainMenuHeight && m_OpenSubMenuCount == 0) // при открытом SubMenu не прятать
            {
                HideMainMenu();
            }
        }

        /// <summary>
        /// Toggles full-screen mode. Entering stores the current menu height, switches window mode
        /// through CAPI, hides the menu and starts tracking the mouse. Leaving restores a resizable
        /// bordered window, shows the menu again and stops the tracking. The flag and the menu
        /// check mark flip only after the switch.
        /// </summary>
        private void ChangeFullScreenMode()
        {
            if (m_isFullScreenMode)
            {
                CAPI.SetNormalMode(this, WindowStyle.SingleBorderWindow, ResizeMode.CanResize);
                ShowMainMenu();

                MouseMove -= MainWindow_MouseMove;
            }
            else
            {
                // Captured before HideMainMenu, while the menu still has its normal height.
                m_MainMenuHeight = mainMenu.ActualHeight;
                CAPI.SetFullScreenMode(this);
                HideMainMenu();

                // Mouse tracking runs only in full-screen mode. Leaving removes the same handler,
                // so repeated toggles never attach it twice.
                MouseMove += MainWindow_MouseMove;
            }

            m_isFullScreenMode = !m_isFullScreenMode;

            mi_FullScreen.IsChecked = m_isFullScreenMode;
        }
        
        private void Print()
        {
            PrintDialog printDlg = new PrintDialog();
            bool? show = printDlg.ShowDialog();
            // ShowDialog returns null or false when the dialog is cancelled, so printing happens
            // only on an explicit true. The whole RichTextBox is printed as a visual.
            if(show.GetValueOrDefault() && show.HasValue)
                printDlg.PrintVisual(rtxtBox_Workplace, "Velnera");
        }


        public static void AppUpdate()
        {
            CUpdateManager.ShowConfirm(null);
        }

        #region MainMenu Events

        private void MenuItem_Exit_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void MenuItem_FullScreen_Click(object sender, RoutedEventArgs e)
        {
            ChangeFullScreenMode();
        }

        private void MenuItem_Clear_Click(object sender, RoutedEventArgs e)
        {
            FillRTxtBoxOnStart();
        }

        private void MenuItem_Repeat_Click(object sender, RoutedEventArgs e)
        {
            var str = GetPrevExpr();
            if (!string.IsNullOrEmpty(str))
                m_LastContentRun.Text = str;
        }

        private void MenuItem_About_Click(object sender, RoutedEventArgs e)
        {
            WAbout about = new WAbout();
            about.ShowDialog();
        }

        private void MenuItem_Undo_Click(object sender, RoutedEventArgs e)
        {
            // Raises Click on the undo button so the menu command runs the same undo handler as
            // the button.
            btn_Undo.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
        }

        private void MenuItem_Print_Click(object sender, RoutedEventArgs e)
        {
            Print();
        }

        private void MenuItem_VerifyUpdate_Click(object sender, RoutedEventArgs e)
        {
            AppUpdate();
        }

        private void MenuItem_WebSite_Click(object sender, RoutedEventArgs e)
        {
            Process.Start("http://calc-site.example/");
        }

        #endregion MainMenu Events
        
        /// <summary>
        /// Delete removes the character after the caret, and Backspace removes the one before it.
        /// Cut uses this only when there is no selection.
        /// </summary>
        private enum TextRemoveType
        {
            Delete,
            Backspace
        }

        /// <summary>
        /// One undo snapshot: the current line's text and the caret's character offset from the
        /// start of that Run.
        /// </summary>
        private class ContentHistory
        {
            public string Content { get; set; }
            public int CaretPosition { get; set; }

            public ContentHistory()
            {
                Content = string.Empty;
                CaretPosition = 0;
            }

            public ContentHistory(string content, int caretPosition)
            {
                Content = content;
                CaretPosition = caretPosition;
            }

            public ContentHistory(RichTextBox rtxt, Run currentRun)
            {
                Content = currentRun.Text;
                
                try
                {
                    // The caret may lie outside the Run, for example after a click on an earlier
                    // line. Any exception from the offset calculation falls back to offset 0.
                    CaretPosition = currentRun.ContentStart.GetOffsetToPosition(rtxt.CaretPosition);
                }
                catch
                {
                    CaretPosition = 0;
                }
            }

            public void SetContent(RichTextBox rtxt, Run currentRun)
            {
                // Setting the text first means the clamp below uses the restored length.
                currentRun.Text = Content;
                
                try
                {
                    // The offset is clamped to the text length. For example, a stored caret of 7
                    // with restored text "1+2" puts the caret at 3, the end of the line.
                    rtxt.CaretPosition = currentRun.ContentStart.GetPositionAtOffset(Math.Min(CaretPosition, currentRun.Text.Length));
                }
                catch
                { }
            }
        }
    }
}
