using UnityEngine;

// Background of the play scene (N5GameMaster.backgourndManager); the tiles are changed by CoroutineChangeTile.
public class BackgroundManager : MonoBehaviour
{
	// Nothing to load ahead: the level graphics are in the scene.
	public void Prepare()
	{
	}
}
