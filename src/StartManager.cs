/*
 * Start-screen actions: Game_Ready shows the webtoon and reveals the skip button after 5 seconds,
 * Game_Start hides it, calls GameManager's Ready_Loading, clears the pool's Generate flag and
 * loads the Game scene asynchronously, and Game_Exit quits the application.
 */
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.SceneManagement;

public class StartManager : MonoBehaviour
{
    [SerializeField] private GameObject webtoon;
    [SerializeField] private GameObject skipButton;

    public void Game_Ready()
    {
        webtoon.SetActive(true);
        On_SkipButton().Forget();
    }

    public void Game_Start()
    {
        webtoon.SetActive(false);
      
        Singleton<GameManager>.Instance.Ready_Loading();
        Singleton<PoolManager>.Instance.Generate = false;
       SceneManager.LoadSceneAsync("Game");
    }

    async UniTaskVoid On_SkipButton()
    {
        await UniTask.Delay(System.TimeSpan.FromSeconds(5));
        skipButton.SetActive(true);
    }
    public void Game_Exit()
    {
        Application.Quit();
    }
}
