// Width of one column of the enemy field's grid.
public static class N5ColumnRow
{
	/// <summary>
	/// A static initializer, so this is read once, when the class first initializes.
	/// </summary>
	public static float column = N5EnemyForce.constTileWidth;
}
