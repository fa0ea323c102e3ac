/*
 * Declares the enum of token kinds, one member per kind of token.
 */
namespace Ocarina.Zelda {
  /// <summary>
  /// Members get implicit values from 0 in declaration order, so inserting or reordering members
  /// renumbers the later ones.
  /// </summary>
  public enum Token {
    Tinstruction,
    Tparam,
    Ttype,
    Tcommentaire,
    Tident,
    Tentier_dec,
    Tentier_hex,
    Tentier_bin,
    Tflottant_dec,
    Tetiquette,
    Touvrante,
    Tfermante,
    Tdollar,
    Tvirgule,
    Tespace,
    Tfinligne,
    Tdata,
    Ttext,
    Tglobext
  }
}
