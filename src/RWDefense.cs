/*
 * Holds a count per defense unit type, formats it as text with one line per entry, and can sort
 * its entries.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Engine;

public class RWDefense : MapVector<RWDefense, RWEnums.DefenseUnitType> {
    public RWDefense() {

    }

    public RWDefense(List<MapVectorEntry<RWEnums.DefenseUnitType>> entrylist) : base(entrylist) {

    }

    public RWDefense(params object[] entries) : base(entries) {

    }

    public override string ToString() {
        StringBuilder sb = new StringBuilder();
        foreach(var i in Entries) {
            sb.Append(i.Value).Append("x ").Append(i.Currency.ToString()).AppendLine();
        }

        return sb.ToString();
    }

    public void Sort() {
        // Enum CompareTo compares the underlying values, so entries end up ascending by the
        // numeric value of their type.
        Sort((a, b) => a.CompareTo(b));
    }
}
