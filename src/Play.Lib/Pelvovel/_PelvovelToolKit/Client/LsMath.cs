// Math helpers.
public class LsMath
{
	// Random integer from min to max, both included.
	public static int Random_RANGE(int normal_min, int normal_max)
	{
		return UnityEngine.Random.Range(normal_min, normal_max + 1);
	}
}
