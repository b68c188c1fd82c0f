// Math helpers.
public class LsMath
{
	// Random integer from min to max, both included.
	public static int Random_RANGE(int inMin, int inMax)
	{
		// Unity's int Range excludes its max, hence the +1: (1, 6) gives 1 to 6.
		return UnityEngine.Random.Range(inMin, inMax + 1);
	}
}
