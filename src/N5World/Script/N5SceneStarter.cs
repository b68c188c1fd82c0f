using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

/// Starter 씬에 부착해서 사용
/// 
/// Starter 씬에 부착한 다음 프리팹을 지정해주면 됩니다.
/// 
public class N5SceneStarter : MonoBehaviour
{
	public bool clearPlayerPref;

	public GameObject prefabGlobal;

	public Text textClearPrefabWarning;

    void Awake()
    {
		// The global prefab is created only when no N5Application exists yet, so returning to this
		// scene adds no duplicate.
		if (!N5Application.Static)
		{
			//글로벌 프리팹을 인스턴스화 함
			GameObject global = GameObject.Instantiate(prefabGlobal);
			global.name = "01.Global";
		}

		// Clear할 경우 표기.
		if (clearPlayerPref)
		{
			if (textClearPrefabWarning)
			{
				textClearPrefabWarning.gameObject.SetActive(true);
			}

			PlayerPrefs.DeleteAll();
			Debug.LogError("clearPlayerPref is on.. will delete player pref Data..");
		}

		//씬 전환이 필요 없는 오브젝트는 파괴한다
		Destroy(this.gameObject);
    }
}
