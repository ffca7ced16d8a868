/*
 * Lets the player edit army counts directly. On open, each child unit adder is seeded from the
 * game state's army. On close, a new army is summed from the adders' values and replaces the
 * stored one.
 */
using UnityEngine;

public class SuperBarracksController : PopupController
{
    public GameObject unitsList;
    private UnitAdder[] chosenUnits;
    private RWGameState _gamestate;

    protected override void OnPopupOpened(Popup p)
    {
        base.OnPopupOpened(p);
        _gamestate = IXBERO.Core.SingletonMonobehaviour<Engine.GameState>.InstanceAs<RWGameState>();
        chosenUnits = unitsList.GetComponentsInChildren<UnitAdder>();
        foreach (UnitAdder u in chosenUnits)
            u.NewValue(_gamestate.Army.GetValue(u.unitType));
    }
    
	protected override void OnPopupClosing(Popup p)
    {
        RWArmy army = Engine.MapVector<RWArmy, RWEnums.UnitType>.Zero;
        foreach (UnitAdder u in chosenUnits)
            army += new RWArmy(u.unitType, u.value);
        _gamestate.Army = army;
    }
}
