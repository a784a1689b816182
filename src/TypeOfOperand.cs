/*
 * Six token categories with fixed integer values, Numer through CloseBracket.
 */
namespace Velnera {
  internal enum TypeOfOperand : int {
    Numer = 0,
    Func = 1,
    Constant = 2,
    Sign = 3,
    OpenBracket = 4,
    CloseBracket = 5
  }
}
