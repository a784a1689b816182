using Velnera.Properties;
using Xunit;

namespace Velnera.Tests {
  public class CExpressionTests {
    // The calculate job, joined as MainWindow.CalcResult joins it.
    [Fact]
    public void Calc_GivesTheValue_OrThrowsWithTheResourceMessage() {
      Assert.Equal(14, new CExpression("2+3*4").Calc());
      SyntaxException ex = Assert.Throws<SyntaxException>(() => new CExpression("(2+3").Calc());
      Assert.Equal(Resources.ExInfo_BracketError, ex.Message);
    }
  }
}
