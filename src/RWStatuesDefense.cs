/*
 * Holds a count per statue type and formats it as text with one line per entry: the count, then "x
 * ", then the type name.
 */
using System.Text;
using Engine;

public class RWStatuesDefense : MapVector<RWStatuesDefense, RWEnums.StatueType> {
    public RWStatuesDefense() {

    }

    public RWStatuesDefense(params object[] entries) : base(entries) {

    }

    public override string ToString() {
        StringBuilder sb = new StringBuilder();
        foreach(var i in Entries) {
            sb.Append(i.Value).Append("x ").Append(i.Currency.ToString()).AppendLine();
        }

        return sb.ToString();
    }
}
