/// <summary>
/// Game state whose only added behaviour is to run the base entry logic and then register the
/// public Hall field as a listener each time the state is entered.
/// </summary>
public class HallOfHeroesState : SVGameState
{
    public HallOfHeroes Hall;

    public HallOfHeroesState()
    {
    }

    public override void Setup()
    {
    }

    public override void OnEnterState()
    {
        base.OnEnterState();

        AddListener(Hall);
    }

    public override void OnExitState()
    {
        base.OnExitState();
    }
}
