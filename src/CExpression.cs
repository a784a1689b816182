/*
 * Parses and evaluates one arithmetic expression given as text, with three kinds of brackets, + -
 * * / ^, postfix ! and %, named functions and the constants pi and e. Calc drives the chain:
 * SetPriority calls WorkupOperands, which calls SplitExpression, which first runs VerifySyntax on
 * the raw text and then cuts the normalized text into Operand tokens tagged with their bracket
 * depth. WorkupOperands rewrites that token list for implicit multiplication, leading signs and
 * redundant brackets, and SetPriority numbers every operation with the deepest brackets first.
 * Calc then drops the brackets and collapses the flat list one operation at a time in numbered
 * order, caching the value in m_Result. ShowResult turns the value or any exception into text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Velnera.Properties;
using System.Globalization;

namespace Velnera
{
  /// <summary>
  /// One token of the expression: a number or constant held as text, a function name, a sign or a
  /// bracket. OperandType tells which, and WorkupOperands may change Value or OperandType in place.
  /// </summary>
  internal class Operand
  {
    /// <summary>
    /// Kept as text for every kind of token. Calc parses numbers with the invariant culture and
    /// writes each intermediate result back here as text, so numbers must use '.' as the decimal
    /// point.
    /// </summary>
    public string Value { get; set; }
    public TypeOfOperand OperandType { get; set; }
    /// <summary>
    /// Count of open brackets around the token. An opening bracket is stored before the depth rises
    /// and a closing one after it falls, so a pair carries the outer depth: in "2*(3+4)" both
    /// brackets, 2 and * have 0, while 3, + and 4 have 1.
    /// </summary>
    public int BracketDepth { get; set; }
    /// <summary>
    /// Order of evaluation set by SetPriority, starting at 1, with lower numbers done first. -1
    /// marks tokens that are not evaluated on their own, such as numbers, brackets and '%'.
    /// </summary>
    public int Priority { get; set; }
    /// <summary>
    /// Set by SetPriority on the binary sign directly before a '%' at the same depth; Calc then
    /// reads the right operand of that sign as a percentage.
    /// </summary>
    public bool WithProcent { get; set; }

    public Operand( string _value, TypeOfOperand _type, int _bracketDepth )
    {
      Value = _value;
      OperandType = _type;
      BracketDepth = _bracketDepth;
      Priority = -1;
      WithProcent = false;
    }

    /// <summary>
    /// Copies every field; Calc works on such copies so that its rewrites of Value leave m_Operands
    /// unchanged.
    /// </summary>
    public Operand( Operand op)
    {
      Value = op.Value;
      OperandType = op.OperandType;
      BracketDepth = op.BracketDepth;
      Priority = op.Priority;
      WithProcent = op.WithProcent;
    }

    /// <summary>
    /// Debug output of one token; WithProcent is not printed.
    /// </summary>
    internal void WriteLine()
    {
      Console.WriteLine( string.Format( "val:{0}|tr:{1}|brd:{2}|pr:{3}", Value, OperandType, BracketDepth.ToString(), Priority.ToString() ) );
    }
  }

  internal class CExpression
  {
    /// <summary>
    /// The input text. SplitExpression replaces it with the normalized form, so Value shows the raw
    /// text only before parsing.
    /// </summary>
    private string m_Value;
    public string Value { get { return m_Value; } }

    /// <summary>
    /// Token list: filled by SplitExpression, rewritten in place by WorkupOperands and given
    /// priorities by SetPriority. Calc reads it but evaluates copies.
    /// </summary>
    private List<Operand> m_Operands;

    /// <summary>
    /// Null until Calc succeeds; afterwards Calc returns this value without evaluating again.
    /// </summary>
    private double? m_Result;
    public double? Result { get { return m_Result; } }

    /// <summary>
    /// Signs that may start an expression or a bracketed part, as in "-2" or "(+3)". They also
    /// appear in BinarOperSign.
    /// </summary>
    private static List<char> NumerSign = new List<char>() { '+', '-' };
    /// <summary>
    /// Postfix signs for factorial and percent. Only these may be followed directly by another
    /// sign, and only by a binary one.
    /// </summary>
    private static List<char> UnarOperSign = new List<char>() { '!', '%' };
    /// <summary>
    /// '×', ':' and '÷' are accepted here for the syntax checks and are mapped to '*' and '/' in
    /// SplitExpression before tokens are built.
    /// </summary>
    private static List<char> BinarOperSign = new List<char>() { '+', '-', '*', '×', ':', '/', '÷', '^' };

    /// <summary>
    /// Only stores the text; parsing starts in SetPriority or Calc.
    /// </summary>
    public CExpression( string _value )
    {
      m_Value = _value;
      m_Operands = new List<Operand>();
      m_Result = null;
    }

    //проверяем скобки и знаки операций
    public void VerifySyntax()
    {
      // Each check throws SyntaxException at the first problem it finds and returns nothing on
      // success.
      VerifyBrackets();
      VerifyOperationSign();
    }

    //проверяем скобки
    private void VerifyBrackets()
    {
      // Holds each opening bracket that is still unclosed. A closing bracket must match the kind
      // on top, so "(]" fails at index 1 with the square-bracket error. Indexes are positions in
      // the raw text, spaces included.
      Stack<char> stack = new Stack<char>();
      // hasContent is true once any character but a bracket or a space has followed the latest
      // opening bracket; a closing bracket with nothing before it, as in "()" or "( )", is rejected.
      bool hasContent = false;
      for (int i = 0; i < m_Value.Length; i++)
      {
        switch (m_Value[i])
        {
          case '{':
            stack.Push( m_Value[i] );
            hasContent = false;
            break;
          case '}':
            if (stack.Count == 0)
              throw new SyntaxException( Resources.ExInfo_CFBracketError, i );
            if (stack.Pop() != '{')
              throw new SyntaxException( Resources.ExInfo_CFBracketError, i );
            if (!hasContent)
              throw new SyntaxException( Resources.ExInfo_EmptyBracketError, i );
            break;
          case '[':
            stack.Push( m_Value[i] );
            hasContent = false;
            break;
          case ']':
            if (stack.Count == 0)
              throw new SyntaxException( Resources.ExInfo_CPBracketError, i );
            if (stack.Pop() != '[')
              throw new SyntaxException( Resources.ExInfo_CPBracketError, i );
            if (!hasContent)
              throw new SyntaxException( Resources.ExInfo_EmptyBracketError, i );
            break;
          case '(':
            stack.Push( m_Value[i] );
            hasContent = false;
            break;
          case ')':
            if (stack.Count == 0)
              throw new SyntaxException( Resources.ExInfo_CBracketError, i );
            if (stack.Pop() != '(')
              throw new SyntaxException( Resources.ExInfo_CBracketError, i );
            if (!hasContent)
              throw new SyntaxException( Resources.ExInfo_EmptyBracketError, i );
            break;
          case ' ':
            break;
          default:
            hasContent = true;
            break;
        }
      }
      // Any bracket still open at the end is reported without an index.
      if (stack.Count() > 0)
        throw new SyntaxException( Resources.ExInfo_BracketError );
    }

    //проверяем знаки операций
    private void VerifyOperationSign()
    {
      // Empty or blank text passes VerifyBrackets, which finds no brackets, so it is rejected
      // here.
      if (string.IsNullOrWhiteSpace( m_Value ))
        throw new SyntaxException( Resources.ExInfo_EmptyExpressionError );

      // The first and last signs are checked on the text without spaces, as it will be parsed.
      string unspaced = m_Value.Replace( " ", "" );
      //выражение не должно начинаться с бинарного оператора операции
      List<string> strs = CTools.Split( unspaced, new List<string>() { "(", "{", "[" } );
      // Each piece that CTools.Split returns for the opening brackets must not begin with a sign
      // other than '+' or '-'. "*5" is rejected, while "-5" passes.
      strs.ForEach( s =>
      {
        if (UnarOperSign.Contains( s[ 0 ] ) || BinarOperSign.Contains( s[ 0 ] ))
          if (!NumerSign.Contains( s[ 0 ] ))
            throw new SyntaxException( Resources.ExInfo_FirstSignError );
      } );


      //проверка прохождения знаков операций подряд
      char prevSign = '\0';
      // Spaces do not reset prevSign, so signs with spaces between them still count as neighbours.
      // A sign may follow another only when the earlier one is '!' or '%' and the later one is
      // binary: "5!+2" passes, while "2+-3", "2 + + 3" and "5%!" fail at the index of the second
      // sign.
      for (int i = 0; i < m_Value.Length; i++)
      {
        char c = m_Value[ i ];
        if (UnarOperSign.Contains( c ) || BinarOperSign.Contains( c ))
        {
          if (prevSign != '\0')
            if (!UnarOperSign.Contains( prevSign ) || UnarOperSign.Contains( c ))
              throw new SyntaxException( Resources.ExInfo_SignsOnSuccessionError, i );
          prevSign = c;
        }
        else if (c != ' ')
          prevSign = '\0';
      }

      //выражение не должно завершаться операциями: + - * / ^ %,-эти ограничения накладываются программой
      List<string> ss = CTools.Split( unspaced, new List<string>() { ")", "}", "]" } );
      // Each piece split at closing brackets must not end with a binary sign, so "3*" and "4-" are
      // rejected, while postfix endings such as "50%" or "5!" pass.
      ss.ForEach( s =>
      {
        if (NumerSign.Contains( s[ s.Length - 1 ] ) || BinarOperSign.Contains( s[ s.Length - 1 ] ))
          if (!UnarOperSign.Contains( s[ s.Length - 1 ] ))
            throw new SyntaxException( Resources.ExInfo_LastSignError );
      } );
    }

    //__________________________________________________

    //получение списка операндов из строки-выражения
    private void SplitExpression()
    {
      //проверка строки выражения
      try { VerifySyntax(); }
      catch { throw; }
      //удаление лишних символов и перевод в нижний регистр
      m_Value = m_Value.Replace( " ", "" ).Replace( ',', '.' )
                           .Replace( '×', '*' ).Replace( ':', '/' )
                           .Replace( '÷', '/' ).Replace( '[', '(' )
                           .Replace( '{', '(' ).Replace( ']', ')' )
                           .Replace( '}', ')' ).ToLower();

      // After normalization every bracket is round, the decimal point is '.', and only '*' and '/'
      // remain for multiplication and division. str gathers a run of digits and points, and func
      // gathers a run of letters. A run is written out as a token as soon as a character of
      // another kind arrives, so "3sin2" gives 3, sin, 2.
      string str = string.Empty;
      string func = string.Empty;
      int brDepth = 0;  //задаем изначально нулевую глубину вложенности для скобок
      for (int i = 0; i < m_Value.Length; i++)
      {
        // Characters that match none of the branches below add no token.
        var c = m_Value[ i ];
        //если встречаем в строке выражения '(' или ')'
        if (c == '(' || c == ')')
        {
          if (!string.IsNullOrEmpty( str ))  //предыдущий операнд был числом и он записывается в список операндов
          {
            m_Operands.Add( new Operand( str, TypeOfOperand.Numer, brDepth ) );
            str = string.Empty;
          }
          if (!string.IsNullOrEmpty( func ))  //предыдущий операнд был функцией и он записывается в список операндов
          {
            m_Operands.Add( new Operand( func, TypeOfOperand.Func, brDepth ) );
            func = string.Empty;
          }

          //записываем скобку в список операндов
          if (c == '(')
          {
            m_Operands.Add( new Operand( c.ToString(), TypeOfOperand.OpenBracket, brDepth ) );
            // The opening bracket takes the depth outside it, and the tokens after it take one
            // more.
            brDepth++;
          }
          else if (c == ')')
          {
            // Decremented first so that the closing bracket gets the same depth as its opening
            // partner.
            brDepth--;
            m_Operands.Add( new Operand( c.ToString(), TypeOfOperand.CloseBracket, brDepth ) );
          }
        }

        //знак операции (sign - unar или binar)
        else if (UnarOperSign.Contains( c ) || BinarOperSign.Contains( c ))
        {
          if (!string.IsNullOrEmpty( str ))
          {
            m_Operands.Add( new Operand( str, TypeOfOperand.Numer, brDepth ) );
            str = string.Empty;
          }
          if (!string.IsNullOrEmpty( func ))
          {
            m_Operands.Add( new Operand( func, TypeOfOperand.Func, brDepth ) );
            func = string.Empty;
          }

          // Every sign, unary or binary, becomes a Sign token; whether a '-' is unary is decided
          // later in WorkupOperands.
          m_Operands.Add( new Operand( c.ToString(), TypeOfOperand.Sign, brDepth ) );
        }

        else if (char.IsDigit( c ) || c == '.' || c == ',')
        {
          if (!string.IsNullOrEmpty( func ))
          {
            m_Operands.Add( new Operand( func, TypeOfOperand.Func, brDepth ) );
            func = string.Empty;
          }
          // A point joins the number run, so "1.2.3" stays one token and is rejected in
          // WorkupOperands.
          str += c;
        }
        else if (c == 'π')
        {
          if (!string.IsNullOrEmpty( str ))
          {
            m_Operands.Add( new Operand( str, TypeOfOperand.Numer, brDepth ) );
            str = string.Empty;
          }
          if (!string.IsNullOrEmpty( func ))
          {
            m_Operands.Add( new Operand( func, TypeOfOperand.Func, brDepth ) );
            func = string.Empty;
          }

          // 'π' becomes a Constant at once. The spelled name "pi" arrives as a Func token and is
          // turned into a Constant in WorkupOperands.
          m_Operands.Add( new Operand( c.ToString(), TypeOfOperand.Constant, brDepth ) );
        }
        else if (char.IsLetter( c ))
        {
          if (!string.IsNullOrEmpty( str ))
          {
            m_Operands.Add( new Operand( str, TypeOfOperand.Numer, brDepth ) );
            str = string.Empty;
          }

          // Any letter run becomes a function name, including "e", "pi" and unknown names; an
          // unknown name fails only when Calc reaches it.
          func += c;
        }
      }
      // Writes out the run still open at the end of the text.
      if (!string.IsNullOrEmpty( str ))
        m_Operands.Add( new Operand( str, TypeOfOperand.Numer, brDepth ) );
      if (!string.IsNullOrEmpty( func ))
        m_Operands.Add( new Operand( func, TypeOfOperand.Func, brDepth ) );
    }

    //приведение список операндов к конечной форме
    private void WorkupOperands()
    {
      //получаем список операндов
      SplitExpression();

      //получаем отдельные операнды, являющиеся функциями
      List<Operand> Funcs = m_Operands.Where( o => o.OperandType == TypeOfOperand.Func || o.OperandType == TypeOfOperand.Constant ).ToList();
      //заменяем операнд ри и константу е
      Funcs.ForEach( o =>
      {
        // Only whole runs are replaced, so "e" alone becomes Math.E while "exp" stays a function.
        // The number is formatted in the current culture, and a ',' decimal separator is changed
        // to '.' so that Calc can parse it invariantly.
        if (o.Value == "pi" || o.Value == "π")
        {
          o.Value = Math.PI.ToString().Replace( ',', '.' );
          o.OperandType = TypeOfOperand.Constant;
        }
        if (o.Value == "e")
        {
          o.Value = Math.E.ToString().Replace( ',', '.' );
          o.OperandType = TypeOfOperand.Constant;
        }
      } );

      //в случае первого-унарного-операнда

      if (m_Operands[ 0 ].OperandType == TypeOfOperand.Sign && m_Operands.Count > 1)
      {
        // A leading '+' is dropped. A leading '-' is joined to the next number or constant unless
        // that one is raised to a power; otherwise "0" is put in front. So "-5+1" gives -5, +, 1,
        // while "-2^2" gives 0 - 2 ^ 2, which is -4, and "-(3)" becomes 0-(3).
        if (m_Operands[ 0 ].Value == "+")
          m_Operands.RemoveAt( 0 );
        if (m_Operands[ 0 ].Value == "-")
          if ((m_Operands[ 1 ].OperandType == TypeOfOperand.Numer || m_Operands[ 1 ].OperandType == TypeOfOperand.Constant) &&
              (m_Operands.Count < 3 || m_Operands[ 2 ].Value != "^"))
          {  //добавление операнда - к первому числу
            m_Operands[ 1 ].Value = "-" + m_Operands[ 1 ].Value;
            m_Operands.RemoveAt( 0 );
          }
          else  //добавление операции вычитания перед первым операндом с операндом числа 0
            m_Operands.Insert( 0, new Operand( "0", TypeOfOperand.Numer, m_Operands[ 0 ].BracketDepth ) );
      }

      // Each rewrite below ends the pass with break and sets changed, so the scan restarts at the
      // first token of the new list. The loop ends after a full pass with no rewrite, and the
      // checks that throw run again on every pass.
      bool changed = true;
      while (changed)
      {
        changed = false;
        for (int i = 0; i < m_Operands.Count; i++)
        {
          //в случае числа
          if (m_Operands[ i ].OperandType == TypeOfOperand.Numer || m_Operands[ i ].OperandType == TypeOfOperand.Constant)
          {
            // A number is padded rather than refused: ".65" becomes "0.65", "98." becomes "98.0",
            // and a lone "." becomes "0.0".
            if (m_Operands[ i ].OperandType == TypeOfOperand.Numer)
            {
              //запрет .65 и 98.
              if (m_Operands[ i ].Value[ 0 ] == '.') m_Operands[ i ].Value = "0" + m_Operands[ i ].Value;
              if (m_Operands[ i ].Value[ m_Operands[ i ].Value.Length - 1 ] == '.') m_Operands[ i ].Value = m_Operands[ i ].Value + "0";
              //запрет 9.7.6
              if (m_Operands[ i ].Value.Split( '.' ).Count() > 2)
                throw new SyntaxException( Resources.ExInfo_DecimalPointError );
            }
            //в случае корректного списка операндов корректирует ввод частных случаев
            if (m_Operands.Count > i + 1)
              if (m_Operands[ i + 1 ].OperandType == TypeOfOperand.OpenBracket ||
               m_Operands[ i + 1 ].OperandType == TypeOfOperand.Constant ||
               m_Operands[ i + 1 ].OperandType == TypeOfOperand.Func ||
               m_Operands[ i + 1 ].OperandType == TypeOfOperand.Numer )
              {
                // Implicit multiplication: a number or constant directly followed by an opening
                // bracket, a constant, a function or a number gets a '*' at its own depth. So
                // "2(3)" reads as 2*(3), "2π" as 2*π and "3sin(0)" as 3*sin(0).
                m_Operands.Insert( i + 1, new Operand( "*", TypeOfOperand.Sign, m_Operands[ i ].BracketDepth ) );
                changed = true;
                break;
              }
          }

          //в случае отарвытой скобки и другие частные случаи
          if (m_Operands[ i ].OperandType == TypeOfOperand.OpenBracket)
          {
            //удаление пустых скобок
            if (m_Operands[ i + 1 ].OperandType == TypeOfOperand.CloseBracket)
            {
              // Removes both brackets and, if one exists, the token just before them.
              m_Operands.RemoveAt( i );
              m_Operands.RemoveAt( i );
              if (i > 0)
                m_Operands.RemoveAt( i - 1 );
              changed = true;
              break;
            }
            //запрет скобок, в которых нет ничего или операции
            if (m_Operands[ i + 2 ].OperandType == TypeOfOperand.CloseBracket)
              if (m_Operands[ i + 1 ].OperandType == TypeOfOperand.Sign ||
                m_Operands[ i + 1 ].OperandType == TypeOfOperand.Func)
                throw new SyntaxException( Resources.ExInfo_BracketError );
            //".., (+56.98)…" --> ".., (56.98)…"
            if (m_Operands[ i + 1 ].OperandType == TypeOfOperand.Sign)
            {
              if (m_Operands[ i + 1 ].Value == "+")
              {
                m_Operands.RemoveAt( i + 1 );
                changed = true;
                break;
              }
              //".., (-56.98)…" --> ".., (-56.98)…", замена на унарный операнд
              if (m_Operands[ i + 1 ].Value == "-")
              {
                // The minus is folded into the number only if that number is not the last operand
                // and is not raised to a power; otherwise a 0 is inserted so "(-x" is read as "(0-x".
                if (i + 2 < m_Operands.Count - 1 &&
                  (m_Operands[ i + 2 ].OperandType == TypeOfOperand.Numer ||
                  m_Operands[ i + 2 ].OperandType == TypeOfOperand.Constant) && m_Operands[ i + 3 ].Value != "^")
                {  //добавление операнда - к числу
                  // For "(-2)" the tokens become (, -2, ). For "(-2^2)" a 0 is inserted instead,
                  // giving (0-2^2), which is -4.
                  m_Operands[ i + 2 ].Value = "-" + m_Operands[ i + 2 ].Value;
                  m_Operands.RemoveAt( i + 1 );
                }
                else  //добавление операции вычитания перед операндом с операндом числа 0
                  m_Operands.Insert( i + 1, new Operand( "0", TypeOfOperand.Numer, m_Operands[ i + 1 ].BracketDepth ) );
                changed = true;
                break;
              }
            }
            //к примеру--> ".., ((π))…" --> ".., (π)…"
            if (m_Operands[ i + 2 ].OperandType == TypeOfOperand.CloseBracket && i > 0 && m_Operands[ i - 1 ].OperandType != TypeOfOperand.Func)
            {
              // Drops the brackets around a single token unless they open the list or follow a
              // function. So "2*(3)" becomes 2*3 and "((π))" loses its inner pair, while "sin(3)"
              // keeps its brackets. The inner token keeps its deeper BracketDepth.
              m_Operands.RemoveAt( i + 2 );
              m_Operands.RemoveAt( i );
              changed = true;
              break;
            }
          }

          //в случае закрытой скобки
          if (m_Operands[ i ].OperandType == TypeOfOperand.CloseBracket && m_Operands.Count > i + 1)
          {
            if (m_Operands[ i + 1 ].OperandType == TypeOfOperand.OpenBracket ||
             m_Operands[ i + 1 ].OperandType == TypeOfOperand.Constant ||
             m_Operands[ i + 1 ].OperandType == TypeOfOperand.Numer ||
             m_Operands[ i + 1 ].OperandType == TypeOfOperand.Func)
            {
              // A closing bracket followed by an opening bracket, a constant, a number or a
              // function also gets an implicit '*' at the bracket's depth. "(1)(2)" reads as
              // (1)*(2) and "(2)π" as (2)*π.
              m_Operands.Insert( i + 1, new Operand( "*", TypeOfOperand.Sign, m_Operands[ i ].BracketDepth ) );
              changed = true;
              break;
            }
          }

          //в случае операции
          if (m_Operands[ i ].OperandType == TypeOfOperand.Sign)
          {
            // '%' and '!' may be followed only by a sign, a closing bracket or nothing, so "5!2"
            // is rejected.
            if ((m_Operands[ i ].Value == "%" || m_Operands[ i ].Value == "!"))
              if ((i + 1 < m_Operands.Count) && m_Operands[ i + 1 ].OperandType != TypeOfOperand.Sign && m_Operands[ i + 1 ].OperandType != TypeOfOperand.CloseBracket)
                throw new SyntaxException( Resources.ExInfo_SignError );
          }

          //в случае функции
          if (m_Operands[ i ].OperandType == TypeOfOperand.Func)
          {
            // A function must have an argument after it that is not a sign, so "sin" alone and
            // "sin+1" are rejected. The index given here is the token's position in m_Operands,
            // not its position in the text.
            if (i == m_Operands.Count - 1)
              throw new SyntaxException( Resources.ExInfo_FunctionError, i );
            if (m_Operands[ i + 1 ].OperandType == TypeOfOperand.Sign)
              throw new SyntaxException( Resources.ExInfo_FunctionError, i );
          }
        }
      }
    }

    //функция, расставляющая приоритеты по операндам
    public void SetPriority()
    {
      try { WorkupOperands(); }
      catch { throw; }

      // A single counter runs across all depths, so every operation inside deeper brackets gets a
      // smaller number, and runs earlier, than any operation outside them. Within one depth the
      // order is functions, then '^' and '!', then '*' and '/', then '+' and '-', each group left
      // to right. So "2+3*(4-1)" gives '-' 1, '*' 2 and '+' 3, and "2^3^2" is worked as (2^3)^2 =
      // 64.
      int curPriority = 1;

      int maxBrDepth = m_Operands.Select( o => o.BracketDepth ).Max();
      for (int brDepth = maxBrDepth; brDepth >= 0; brDepth--)
      {
        //функции
        m_Operands.Where( o => o.OperandType == TypeOfOperand.Func && o.BracketDepth == brDepth ).ToList()
                  .ForEach( o => o.Priority = curPriority++ );

        //степень и факториал
        m_Operands.Where( o => o.OperandType == TypeOfOperand.Sign && o.BracketDepth == brDepth &&
                                (o.Value == "^" || o.Value == "!") ).ToList()
                                .ForEach( o => o.Priority = curPriority++ );

        //умножение и деление
        m_Operands.Where( o => o.OperandType == TypeOfOperand.Sign && o.BracketDepth == brDepth &&
                                (o.Value == "*" || o.Value == "/") ).ToList()
                                .ForEach( o => o.Priority = curPriority++ );

        //сложение и вычитание
        m_Operands.Where( o => o.OperandType == TypeOfOperand.Sign && o.BracketDepth == brDepth &&
                                (o.Value == "+" || o.Value == "-") ).ToList()
                                .ForEach( o => o.Priority = curPriority++ );

        //если есть знаки процентов - указать
        Operand last = null;
        // Walks the signs of this depth in list order and remembers the previous one. A '%' needs
        // a preceding '*', '/', '+' or '-', which gets the WithProcent flag: "200+10%" flags the
        // '+', while "50%" alone throws. The '%' itself gets no priority, and Calc leaves it out.
        foreach (Operand o in m_Operands.Where( c => c.OperandType == TypeOfOperand.Sign && c.BracketDepth == brDepth ))
        {
          if (o.Value == "%")
          {
            if (last != null)
            {
              if (last.Value == "*" || last.Value == "/" || last.Value == "-" || last.Value == "+")
                last.WithProcent = true;
              else
                throw new SyntaxException( Resources.ExInfo_PercentError );
            }
            else
              throw new SyntaxException( Resources.ExInfo_PercentError );
          }
          last = o;
        }
      }
    }

    //запись операндов-для отладки
    internal void WriteOperands()
    {
      m_Operands.ForEach( o => o.WriteLine() );
    }

    //функция для округления результатов вычислений
    private double RoundResult( double result )
    {
      // Snaps a value lying within 1e-14 of a whole number to that number, so Math.Cos(Math.PI /
      // 2), about 6e-17, becomes 0. The tolerance is absolute, not relative to the size of the
      // value.
      double rec = Math.Round( result );
      if (Math.Abs( result - rec ) < 1e-14) return rec;
      return result;
    }

    //главная
    public double Calc()
    {
      // Returns the cached value from an earlier successful call; parsing runs only while
      // m_Operands is still empty.
      if (m_Result != null) return (double)m_Result;

      //если работаем с необработанным списком операндов
      if (m_Operands.Count == 0)
        try { SetPriority(); }
        catch { throw; }

      //уберем из списка операндов все скобки
      List<Operand> usedOperands = new List<Operand>();
      // The flat list keeps only the tokens that take part in arithmetic. Brackets and '%' are
      // dropped, since depth is already folded into Priority and each '%' into the WithProcent
      // flag of its sign. Copies are taken so that m_Operands stays as parsed.
      foreach (Operand op in m_Operands)
        if (op.OperandType != TypeOfOperand.OpenBracket && op.OperandType != TypeOfOperand.CloseBracket)
          if (op.OperandType != TypeOfOperand.Sign || op.Value != "%")
            usedOperands.Add( new Operand( op ) );

      //выставим приоритеты на главную ветку
      for (int priority = 1; priority <= m_Operands.Select( op => op.Priority ).Max(); priority++)
        for (int i = 0; i < usedOperands.Count; i++)
        {
          // Priorities are unique, so each pass over the list finds at most one token with the
          // current number. Lower numbers run first, so "2+3*4" goes from 2,+,3,*,4 to 2,+,12 and
          // then to 14.
          if (usedOperands[ i ].Priority == priority)
          {
            //функции
            if (usedOperands[ i ].OperandType == TypeOfOperand.Func)
            {
              double res = 0;
              try
              {
                // The argument is the token right after the function; trigonometric functions take
                // radians.
                double val = double.Parse( usedOperands[ i + 1 ].Value, CultureInfo.InvariantCulture );
                switch (usedOperands[ i ].Value)
                {
                  case "abs":
                    res = Math.Abs( val ); break;
                  case "sqrt":
                    if (val < 0)
                      throw new NegativeNumberException( Resources.ExInfo_NegativeArgumentError + " " + usedOperands[ i ].Value );
                    res = Math.Sqrt( val ); break;
                  case "exp":
                    res = Math.Exp( val ); break;
                  case "lg":
                    if (val <= 0)
                      throw new NegativeNumberException( Resources.ExInfo_NegativeArgumentError + " " + usedOperands[ i ].Value );
                    res = Math.Log10( val ); break;
                  case "ln":
                    if (val <= 0)
                      throw new NegativeNumberException( Resources.ExInfo_NegativeArgumentError + " " + usedOperands[ i ].Value );
                    res = Math.Log( val, Math.E ); break;
                  case "int":
                  case "floor":
                    // Both names round down, so int(-2.5) gives -3.
                    res = Math.Floor( val ); break;
                  case "round":
                    // Math.Round rounds halves to the even neighbour, so round(2.5) gives 2 and
                    // round(3.5) gives 4.
                    res = Math.Round( val ); break;
                  case "sin":
                    res = Math.Sin( val ); break;
                  case "cos":
                    res = Math.Cos( val ); break;
                  case "tg":
                  case "tan":
                    // tg and ctg divide a snapped sine and cosine, so tg(0) and ctg(π/2) both come
                    // out exactly 0.
                    res = RoundResult( Math.Sin( val ) ) / RoundResult( Math.Cos( val ) ); break;
                  case "ctg":
                  case "ctan":
                    res = RoundResult( Math.Cos( val ) ) / RoundResult( Math.Sin( val ) ); break;
                  case "sh":
                  case "sinh":
                    res = Math.Sinh( val ); break;
                  case "ch":
                  case "cosh":
                    res = Math.Cosh( val ); break;
                  case "th":
                  case "tanh":
                    res = Math.Tanh( val ); break;
                  case "cth":
                  case "ctanh":
                    res = 1D / Math.Tanh( val ); break;
                  default:
                    throw new SyntaxException( Resources.ExInfo_UnknownFunctionError + " " + usedOperands[ i ].Value );
                }
                if (res.Equals( Double.NaN ))
                  throw new MathException( Resources.ExInfo_ResultError );
                // The function token is removed, and the argument's token takes the result.
                usedOperands.RemoveAt( i );
                usedOperands[ i ].Value = RoundResult( res ).ToString( CultureInfo.InvariantCulture );
              }
              catch { throw; }
            }

            //знаки операций
            if (usedOperands[ i ].OperandType == TypeOfOperand.Sign)
            {
              double res = 0;
              try
              {
                double val1 = double.Parse( usedOperands[ i - 1 ].Value, CultureInfo.InvariantCulture );
                if (usedOperands[ i ].Value == "!")
                {
                  // Factorial accepts only whole values; 5! gives 120, while 2.5! raises
                  // MathException. The product is 1 for any value up to 1, so 0! and negative
                  // inputs both give 1; it stops once it reaches infinity, from 171! up.
                  if (val1.IsInt() != null)
                  {
                    res = 1;
                    for (double x = 2; x <= val1 && !Double.IsInfinity( res ); x++)
                      res *= x;
                    // The '!' is removed, and the value before it takes the result.
                    usedOperands.RemoveAt( i );
                    usedOperands[ i - 1 ].Value = RoundResult( res ).ToString( CultureInfo.InvariantCulture );
                  }
                  else
                  {
                    throw new MathException( Resources.ExInfo_ResultError );
                  }
                }
                else
                {
                  double val2 = double.Parse( usedOperands[ i + 1 ].Value, CultureInfo.InvariantCulture );
                  // With WithProcent set, the right operand is a percentage: 50*10% gives 5,
                  // 50/10% gives 500, 200+10% gives 220 and 200-10% gives 180.
                  switch (usedOperands[ i ].Value)
                  {
                    case "^": res = Math.Pow( val1, val2 ); break;
                    case "*": res = usedOperands[ i ].WithProcent ? val1 * val2 / 100 : val1 * val2; break;
                    // A zero divisor raises DivideByZeroException, which is not a MathException;
                    // ShowResult reports it through its last catch.
                    case "/": res = val2.Equals( 0 ) ? throw new DivideByZeroException() :
                                                     (usedOperands[ i ].WithProcent ? val1 / val2 * 100 : val1 / val2); break;
                    case "+": res = usedOperands[ i ].WithProcent ? val1 * (1 + val2 / 100) : val1 + val2; break;
                    case "-": res = usedOperands[ i ].WithProcent ? val1 * (1 - val2 / 100) : val1 - val2; break;
                  }
                  // Double.Equals treats NaN as equal to NaN, so results such as (-8)^(1/3), where
                  // Math.Pow returns NaN, raise MathException here.
                  if (res.Equals( Double.NaN ))
                    throw new MathException( Resources.ExInfo_ResultError );
                  // Removes the sign and the right operand, and the left operand's token takes the
                  // result, so the list shrinks by two.
                  usedOperands.RemoveAt( i );
                  usedOperands.RemoveAt( i );
                  usedOperands[ i - 1 ].Value = RoundResult( res ).ToString( CultureInfo.InvariantCulture );
                }
              }
              catch { throw; }
            }
          }
        }

      // The result is read from the first token, which holds the whole value after the last
      // priority. It is snapped once more and cached so that later calls return it.
      m_Result = double.Parse( usedOperands[ 0 ].Value, CultureInfo.InvariantCulture );
      m_Result = RoundResult( (double)m_Result );

      return (double)m_Result;
    }

    //показ результатов на форме
    public string ShowResult()
    {
      // Returns the result as invariant-culture text or, on failure, the exception's message.
      // SyntaxException is caught first because it derives from MathException, and its text may
      // carry an index. Other exceptions, such as DivideByZeroException or a failed double.Parse,
      // fall to the last catch.
      string rsl;
      try { Calc(); rsl = m_Result.Value.ToString( CultureInfo.InvariantCulture ); }
      catch (SyntaxException sex) { rsl = sex.GetInfo(); }
      catch (MathException mex) { rsl = mex.Message; }
      catch (System.Exception ex) { rsl = ex.Message; }
      return rsl;
    }

  }

  /// <summary>
  /// Base type for errors raised while checking or evaluating an expression; ShowResult displays
  /// its Message.
  /// </summary>
  internal class MathException : System.Exception
  {
    public MathException()
      : base()
    { }
    public MathException( string message )
      : base( message )
    { }
    public MathException( string message, System.Exception inner )
      : base( message, inner )
    { }
  }
  internal class SyntaxException : MathException
  {
    /// <summary>
    /// Position of the error: a character index into the raw text from VerifySyntax, or a token
    /// index into m_Operands from the function checks in WorkupOperands. It stays null when no
    /// position is given.
    /// </summary>
    public int? Index = null;
    public SyntaxException()
      : base()
    { }
    public SyntaxException( string message )
      : base( message )
    { }
    public SyntaxException( string message, int index )
      : base( message )
    {
      Index = index;
    }
    public SyntaxException( string message, System.Exception inner )
      : base( message, inner )
    { }
    /// <summary>
    /// Appends the index when one is present, giving the message followed by text such as
    /// "(index:3)".
    /// </summary>
    public string GetInfo()
    {
      string info = base.Message;
      if (Index.HasValue)
        info = string.Format( "{0}(index:{1})", info, Index.Value );
      return info;
    }
  }
  /// <summary>
  /// Raised for sqrt of a negative number and for lg or ln of zero or a negative number. Because it
  /// is a MathException, ShowResult shows its Message.
  /// </summary>
  internal class NegativeNumberException : MathException
  {
    public NegativeNumberException()
      : base()
    { }
    public NegativeNumberException( string message )
      : base( message )
    { }
  }
}
