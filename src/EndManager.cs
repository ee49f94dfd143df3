/*
 * Ending scene controller. It waits for the loading overlay to close, pauses 2 s, then fades the
 * blind panel out. After another 2 s it shows the skip button, whose Go_Title reopens loading and
 * loads the start scene.
 */
using Cysharp.Threading.Tasks;
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class EndManager : MonoBehaviour
{
    [SerializeField] private GameObject blindPanel;
    [SerializeField] private GameObject skipButton;

    private Image blindPanelImage;

    private void Awake() {
        blindPanelImage = blindPanel.GetComponent<Image>();
    }

    private void Start() {
        Ending_Start().Forget();
    }

    private void Update() {

    }

    private async UniTaskVoid Ending_Start() {

        Color panelColor = blindPanel.GetComponent<Image>().color;

        await UniTask.WaitUntil(() => { return !GameManager.Instance.LoadingPage; });

        await UniTask.Delay(TimeSpan.FromSeconds(2));

        // Alpha drops by 0.01 per step, about 100 steps from fully opaque. The loop tests the
        // image's current alpha, which is set from panelColor on each pass.
        while(blindPanelImage.color.a > 0) {
            panelColor.a -= 0.01f;
            blindPanelImage.color = panelColor;
            await UniTask.Delay(TimeSpan.FromSeconds(0.01f));
        }

        await UniTask.Delay(TimeSpan.FromSeconds(2));

        skipButton.SetActive(true);
    }

    public void Go_Title() {
        GameManager.Instance.Ready_Loading();
        SceneManager.LoadSceneAsync("start");
    }
}
