/*
 * Holds a count per military unit type and derives text, totals, marching time and display order
 * from it, looking each type up in the RWMilitaryState singleton.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Engine;
using IXBERO.Core;

public class RWArmy : MapVector<RWArmy, RWEnums.UnitType> {
    public RWArmy() {

    }

    public RWArmy(List<MapVectorEntry<RWEnums.UnitType>> entrylist) : base(entrylist) {

    }

    public RWArmy(params object[] entries) : base(entries) {

    }

    public override string ToString() {
        StringBuilder sb = new StringBuilder();
        foreach(var i in Entries) {
            // Writes one line per entry: the count, then "x ", then the unit type name.
            sb.Append(i.Value).Append("x ").Append(i.Currency.ToString()).AppendLine();
        }

        return sb.ToString();
    }

    public TimeSpan MarchingTime {
        get {
            TimeSpan marchingtime = default(TimeSpan);
            // Each type adds its unit's speed value at the unit's current level times its count,
            // in seconds; a speed value of 2 with 3 units adds 6 seconds.
            ForAll((type, count) =>
            {
                RWMilitaryUnit u = SingletonMonobehaviour<RWMilitaryState>.Instance.GetUnit(type);
                marchingtime += TimeSpan.FromSeconds(u.Props.SpeedValue(u.Level) * count);
            });

            return marchingtime;
        }
    }

    public long UnitCount {
        get {
            long total = 0;
            ForAll((type, count) => total += count);
            return total;
        }
    }

    public long TotalAttackPoints {
        get {
            long attackPoints = 0;
            ForAll((u, n) => attackPoints += n);
            return attackPoints;
        }
    }

    public void Sort() {
        RWMilitaryState military = SingletonMonobehaviour<RWMilitaryState>.Instance;
        // Orders entries ascending by each unit's sortingId.
        Sort((a, b) => military.GetUnit(a).sortingId - military.GetUnit(b).sortingId);
    }
}
