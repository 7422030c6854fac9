/*
 * Makes NativeName start with an upper-case letter, for display in the language combo box.
 */
using System.Globalization;

namespace QuaviRio {
  public class MyCultureInfo : CultureInfo {
    public override string NativeName {
      get {
        var orig = base.NativeName;
        return orig.Remove(1).ToUpper() + orig.Substring(1);
      }
    }

    public MyCultureInfo(string name) : base(name) {}
  }
}
