using System;

/// <summary>
/// The seafarer's trading screen; SeafarerCollectSale tells of the price of a sold offer that the
/// player collects (its item and amount).
/// </summary>
public static class SeafarerDialog
{
	public static Action<string, int> SeafarerCollectSale;
}
