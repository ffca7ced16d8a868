/*
 * Adapts the MarchingArmy on the same object to the overlay controller: remaining time, progress,
 * tween length, running state, speedup price and action, and title text are all read from or
 * forwarded to that army. The army in turn reads Progress in its SetPosition, so the overlay's
 * timing and the army's position on the map stay in step.
 */
using UnityEngine;
using Engine;

[RequireComponent(typeof(MarchingArmy))]
public class ArmyOverlayController : OverlayController
{
    [SelfReference]
    public MarchingArmy marchingArmy;

    public override double TimeLeft
    {
        get 
        {
            return marchingArmy.MarchingTimeLeft.TotalSeconds;
        }
    }

    public override float Progress
    {
        get 
        {
            // Fraction of the march already done. Example: MarchingTime 100 s with 25 s left gives
            // 1 - 0.25 = 0.75. Once the time left goes negative the value rises above 1.
            return 1 - (float)(marchingArmy.MarchingTimeLeft.TotalSeconds / marchingArmy.MarchingTime);
        }
    }

    public override float TweenDuration
    {
        get 
        {
            // The whole march length is used as the tween length, not the time remaining.
            return (float)marchingArmy.MarchingTime;
        }
    }

    public override bool InProgress
    {
        get 
        {
            return marchingArmy.IsMarching;
        }
    }

    protected override GameObject TrackingObject
    {
        get 
        {
            return marchingArmy.gameObject;
        }
    }

    public override bool HasSpeedup
    {
        get 
        {
            return true;
        }
    }

    public override long SpeedupCosts
    {
        get 
        {
            return marchingArmy.SpeedupCosts;
        }
    }

	public override int TitleOffsetFromMenu { get { return 105; } }


    protected override void SpeedupAction()
    {
        marchingArmy.RequestSpeedup();
    }

    protected override void SetText(OverlayUI UI_element)
    {
        string armyCountText = string.Format(Localization.Get("marching.units"), marchingArmy.Army.UnitCount);
        // A non-null order means the army is heading to attack that opponent; a null order is the
        // same test MarchingArmy.IsReturning uses for an army walking home.
        if (marchingArmy.Order != null)
        {
            UI_element.SetTitles(string.Format(Localization.Get("marching.attack"), marchingArmy.Order.Opponent.Name), armyCountText);
        }
        else
        {
            UI_element.SetTitles(Localization.Get("marching.return"), armyCountText);
        }
    }
}
