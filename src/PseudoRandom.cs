/// <summary>
/// A sequence of non-negative numbers that the same seed always repeats. PeekInt is the number
/// NextInt gives next; a PseudoRandom made with that number goes on with the same sequence.
/// </summary>
public class PseudoRandom
{
	private int _next;

	public PseudoRandom() : this(new System.Random().Next())
	{
	}

	public PseudoRandom(int seed)
	{
		_next = seed & int.MaxValue;
	}

	public int PeekInt()
	{
		return _next;
	}

	public int NextInt()
	{
		int value = _next;
		_next = (int)((_next * 1103515245L + 12345L) & int.MaxValue);
		return value;
	}
}
