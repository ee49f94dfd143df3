/*
 * Singleton holding game-wide flags and the loading overlay. Ready_Loading shows a 7 s loading
 * screen with one random tip, and other scenes poll LoadingPage to wait for it to close. When it
 * closes, GameStart is set from whether the active scene is "Game".
 */
using Cysharp.Threading.Tasks;
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class GameManager : Singleton<GameManager>
{

    [SerializeField] private GameObject loading;
    [SerializeField] private GameObject[] loadingTip;
    private int tipIndex;
    private bool gameStart;

    private bool isTutorial;

    public override void SingletonAwake() {
        gameStart = false;
        isTutorial = true;
    }

    public override void SingletonStart() {
    }

    public override void SingletonUpdate() {
    }

    public override void SingletonFixedUpdate() {
    }

    public void Ready_Loading() {
        Loading().Forget();
    }

    private async UniTaskVoid Loading() {

        // The int Range excludes its upper bound, so any tip index from 0 to Length-1 can be
        // chosen.
        tipIndex = UnityEngine.Random.Range(0, loadingTip.Length);

        loadingTip[tipIndex].SetActive(true);
        loading.SetActive(true);

        await UniTask.Delay(TimeSpan.FromSeconds(7));

        loadingTip[tipIndex].SetActive(false);

        loading.SetActive(false);

        if (SceneManager.GetActiveScene().name == "Game")
            gameStart = true;
        else
            gameStart = false;
    }

    public bool LoadingPage { get { return loading.activeSelf; } }

    public bool GameStart { get => gameStart; set => gameStart = value; }
    public bool Tutorial { get => isTutorial; set => isTutorial = value; }
}
