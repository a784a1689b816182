/*
 * Checks how CExpression parses and evaluates text expressions. Calc returns a double or throws
 * SyntaxException, NegativeNumberException, MathException or DivideByZeroException, and ShowResult
 * turns either outcome into a string. Error cases compare the exception message with the localized
 * Resources entry, so the expected text follows the resources rather than fixed strings. The
 * theories cover order of work, implicit multiplication, unary signs, constants, functions,
 * percent and factorial.
 */
using System;
using System.Globalization;
using System.Threading;
using Velnera.Properties;
using Xunit;

namespace Velnera.Tests {
  public class CExpressionTests {
    // The calculate job, joined as MainWindow.CalcResult joins it.
    [Fact]
    public void Calc_GivesTheValue_OrThrowsWithTheResourceMessage() {
      // 2+3*4 gives 14 rather than 20 because * is done before +, and an unclosed bracket gives
      // the plain bracket error.
      Assert.Equal(14, new CExpression("2+3*4").Calc());
      SyntaxException ex = Assert.Throws<SyntaxException>(() => new CExpression("(2+3").Calc());
      Assert.Equal(Resources.ExInfo_BracketError, ex.Message);
    }

    [Theory]
    [InlineData("round2.4^2", 4)]             // functions before ^
    [InlineData("2*3^2", 18)]                 // ^ before *
    [InlineData("2*3!", 12)]                  // ! before *
    [InlineData("10-2*3", 4)]                 // * before -
    [InlineData("10-2+3", 11)]                // left to right on one level
    [InlineData("2*(3+(4-1)*2)", 18)]         // innermost brackets first
    [InlineData("{[1,5 + 0,5] × 3} ÷ 2 : 3", 1)] // [] {} brackets, × ÷ : signs, comma, spaces
    public void Calc_FollowsTheOrderOfWork(string expr, double expected) {
      // Expected values are compared exactly. In the last case the comma is a decimal point:
      // [1,5+0,5] is 2, ×3 gives 6, ÷2 gives 3, and :3 gives 1.
      Assert.Equal(expected, new CExpression(expr).Calc());
    }

    [Theory]
    [InlineData("2π", 2 * Math.PI)]
    [InlineData("2(3)", 6)]
    [InlineData("(2)(3)", 6)]
    [InlineData("3sin(π/2)", 3)]
    [InlineData("-5+1", -4)]
    [InlineData("+5", 5)]
    [InlineData("-(2+3)", -5)]
    [InlineData("(+3)", 3)]
    [InlineData("(-3)^2", 9)]
    [InlineData("-2^2", -4)]
    [InlineData("3*(-2^2)", -12)]
    [InlineData("(-(2))*3", -6)]
    [InlineData("((π))", Math.PI)]
    [InlineData(".5+98.", 98.5)]
    public void Calc_RewritesTheOperands(string expr, double expected) {
      // Results are compared to 12 decimal places because the π cases carry rounding. "-2^2" gives
      // -4 while "(-3)^2" gives 9, so a leading minus applies after ^. A number or bracket
      // directly before a bracket or constant multiplies.
      Assert.Equal(expected, new CExpression(expr).Calc(), 12);
    }

    /// <summary>
    /// round(2.5) gives 2, so halves go to the even neighbour, while int(-2.5) gives -3, so int
    /// rounds toward negative infinity rather than truncating.
    /// </summary>
    [Theory]
    [InlineData("π", Math.PI)]
    [InlineData("pi", Math.PI)]
    [InlineData("e", Math.E)]
    [InlineData("abs(-3)", 3)]
    [InlineData("sqrt(16)", 4)]
    [InlineData("exp(0)", 1)]
    [InlineData("lg(100)", 2)]
    [InlineData("ln(e)", 1)]
    [InlineData("int(-2.5)", -3)]
    [InlineData("round(2.5)", 2)]
    [InlineData("sin(π/2)", 1)]
    [InlineData("cos(π)", -1)]
    [InlineData("tg(π/4)", 1)]
    [InlineData("ctg(π/2)", 0)]
    [InlineData("sh(0)", 0)]
    [InlineData("ch(0)", 1)]
    [InlineData("th(0)", 0)]
    [InlineData("cth(1)", 1.3130352854993312)]
    public void Calc_KnowsTheConstantsAndFunctions(string expr, double expected) {
      Assert.Equal(expected, new CExpression(expr).Calc(), 12);
    }

    [Theory]
    [InlineData("200+10%", 220)]
    [InlineData("200-10%", 180)]
    [InlineData("50*10%", 5)]
    [InlineData("50/10%", 500)]
    [InlineData("5!", 120)]
    [InlineData("100000!", double.PositiveInfinity)]
    public void Calc_AppliesPercentAndFactorial(string expr, double expected) {
      // After + or -, percent is taken of the left operand: 10% of 200 is 20, so the results are
      // 220 and 180. After * or /, it is a plain hundredth: 50*0.1 is 5 and 50/0.1 is 500. 100000!
      // overflows to infinity instead of throwing.
      Assert.Equal(expected, new CExpression(expr).Calc());
    }

    /// <summary>
    /// Each case names the resource key whose text must be the message. A bare "10%" and "2^10%"
    /// are both percent errors, and a function name with no bracketed argument is a function error.
    /// </summary>
    [Theory]
    [InlineData(")", "ExInfo_CBracketError")]
    [InlineData("(2]", "ExInfo_CPBracketError")]
    [InlineData("}", "ExInfo_CFBracketError")]
    [InlineData("()", "ExInfo_EmptyBracketError")]
    [InlineData("(sin)", "ExInfo_BracketError")]
    [InlineData("", "ExInfo_EmptyExpressionError")]
    [InlineData("*2", "ExInfo_FirstSignError")]
    [InlineData("2+", "ExInfo_LastSignError")]
    [InlineData("2+*3", "ExInfo_SignsOnSuccessionError")]
    [InlineData("9.7.6", "ExInfo_DecimalPointError")]
    [InlineData("5!2", "ExInfo_SignError")]
    [InlineData("sin", "ExInfo_FunctionError")]
    [InlineData("sin-1", "ExInfo_FunctionError")]
    [InlineData("10%", "ExInfo_PercentError")]
    [InlineData("2^10%", "ExInfo_PercentError")]
    public void Calc_RejectsBadSyntax(string expr, string resourceName) {
      SyntaxException ex = Assert.Throws<SyntaxException>(() => new CExpression(expr).Calc());
      Assert.Equal(Resources.ResourceManager.GetString(resourceName), ex.Message);
    }

    [Fact]
    public void Calc_NamesAnUnknownFunction() {
      // For an unknown function, the message is the resource text, a space, and the unknown name.
      SyntaxException ex = Assert.Throws<SyntaxException>(() => new CExpression("foo(2)").Calc());
      Assert.Equal(Resources.ExInfo_UnknownFunctionError + " foo", ex.Message);
    }

    [Theory]
    [InlineData("sqrt")]
    [InlineData("lg")]
    [InlineData("ln")]
    public void Calc_RejectsANegativeArgument(string func) {
      // The message names the function after a space, so the same check covers sqrt, lg and ln.
      NegativeNumberException ex = Assert.Throws<NegativeNumberException>(() => new CExpression(func + "(-1)").Calc());
      Assert.Equal(Resources.ExInfo_NegativeArgumentError + " " + func, ex.Message);
    }

    [Fact]
    public void Calc_RejectsFactorialOfAFractionAndDivisionByZero() {
      MathException ex = Assert.Throws<MathException>(() => new CExpression("2.5!").Calc());
      Assert.Equal(Resources.ExInfo_ResultError, ex.Message);
      // Division by zero surfaces as the framework's DivideByZeroException, not as one of the
      // expression exceptions.
      Assert.Throws<DivideByZeroException>(() => new CExpression("1/(2-2)").Calc());
    }

    [Fact]
    public void ShowResult_WritesInvariantValuesAndTheErrorIndex() {
      CultureInfo culture = Thread.CurrentThread.CurrentCulture;
      // ru-RU uses a comma as its decimal separator, so these checks show that ShowResult writes a
      // point whatever the current culture is.
      Thread.CurrentThread.CurrentCulture = new CultureInfo("ru-RU");
      try {
        Assert.Equal("1.5", new CExpression("6÷4").ShowResult());
        Assert.StartsWith("6.28318", new CExpression("2π").ShowResult());
        // Syntax errors get "(index:2)" appended, and 2 is the zero-based position of the '*' in
        // "2+*3". The bracket error below has no index.
        Assert.Equal(Resources.ExInfo_SignsOnSuccessionError + "(index:2)", new CExpression("2+*3").ShowResult());
        Assert.Equal(Resources.ExInfo_BracketError, new CExpression("(2+3").ShowResult());
      }
      finally {
        // The culture is restored in finally so that later tests on this thread are not left in
        // ru-RU.
        Thread.CurrentThread.CurrentCulture = culture;
      }
    }
  }
}
