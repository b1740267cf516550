/*
 * Exercises the data expression language through ProtoExpression.EvaluateOrDefault, which returns
 * the given default whenever evaluation fails. The tests cover functions that read game state, the
 * errors logged for unknown functions and wrong argument counts, short-circuiting of && and ||,
 * and operator precedence. The precedence test starts no run, since its expressions touch no game
 * state.
 */
using Xunit;

public class ExpressionTests
{
    private static T Eval<T>(string text, T defaultValue)
    {
        return new ProtoExpression { expression = text }.EvaluateOrDefault(defaultValue);
    }

    [Fact]
    public void DataConditionsEvaluateAgainstTheGameState()
    {
        var run = new GameRun().Start();
        // With flag x unset and no cheat, both sides are false, so the result overrides the
        // default of true.
        Assert.False(Eval("IsCheater('TimeAdvance') || getFlag('x') > 2", true));
        GameInventoryManager.Instance.SetFlag("x", 3);
        Assert.True(Eval("IsCheater('TimeAdvance') || getFlag('x') > 2", false));
        Assert.True(Eval("!isFlagSet('y') && getNumSessionsToday('all') >= 1", false));
        Assert.Equal(0L, Eval("GetNumDaysLapsed()", -1L));
        run.Quit();
    }

    [Fact]
    public void UnknownFunctionOrWrongArgumentCountGivesTheDefaultAndIsLogged()
    {
        var run = new GameRun().Start();
        Assert.True(Eval("noSuchFunction('a')", true));
        Assert.True(run.IndexOf("unknown function noSuchFunction") >= 0);
        // The failing call makes the whole expression give its default, and the log names the
        // expected signature.
        Assert.True(Eval("getFlag('x', 'y') > 0", true));
        Assert.True(run.IndexOf("getFlag(flagName) takes 1 argument(s), got 2") >= 0, string.Join("\n", run.Log));
        run.Quit();
    }

    [Fact]
    public void TheRightSideIsNotEvaluatedWhereTheLeftOneDecides()
    {
        var run = new GameRun().Start();
        GameInventoryManager.Instance.SetFlag("set_flag", 1);
        // The left side is false, so noSuchFn is never called; the final check finds nothing about
        // it in the log.
        Assert.False(Eval("isFlagSet('never_set') && noSuchFn()", true));
        Assert.True(Eval("isFlagSet('set_flag') || noSuchFn() + 1 > 'a'", false));
        Assert.True(Eval("isFlagSet('set_flag') && (isFlagSet('never_set') || getFlag('set_flag') == 1)", false));
        Assert.Equal(-1, run.IndexOf("noSuchFn"));
        run.Quit();
    }

    [Fact]
    public void OperatorsFollowTheirPrecedence()
    {
        Assert.True(Eval("1 + 2 * 3 == 7 && (1 + 2) * 3 == 9", false));
        // 10 / 4 gives 2.5, so division here is not integer division.
        Assert.True(Eval("10 / 4 == 2.5 && -1 < 0 && 2 >= 2 && 3 != 4", false));
        // && binds tighter than ||: true || (false && false) is true.
        Assert.True(Eval("true || false && false", false));
        Assert.False(Eval("!(true || false)", true));
        Assert.Equal(5, Eval("2 + 3", 0));
        // Text that does not parse gives the default.
        Assert.True(Eval("(1 + 2", true));
        Assert.True(Eval("1 2", true));
    }
}
