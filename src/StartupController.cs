/*
 * Runs on the first scene. Awake derives per-device bytes into GameState.padding and sets the keys
 * used by the anti-cheat obscured types. A coroutine then loads scene 1 in the background while
 * updating a percentage bar.
 */
using System;
using System.Collections;
using System.Security.Cryptography;
using System.Text;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class StartupController : MonoBehaviour {

    public Text percentText;
    public Image percentImage;
    private AsyncOperation async;

    void Awake() {
        UTF8Encoding encoder = new UTF8Encoding();
        MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
        String padding = SystemInfo.deviceUniqueIdentifier;
        // The hashed text is the identifier's length, then the identifier, then "1". Only the
        // first GameState.padding.Length bytes of the 16-byte MD5 hash are copied.
        byte[] deviceId = md5.ComputeHash(encoder.GetBytes(padding.Length + padding + 1));
        for (int i = 0; i < GameState.padding.Length; i++) {
            GameState.padding[i] = deviceId[i];
        }
        CodeStage.AntiCheat.ObscuredTypes.ObscuredInt.SetNewCryptoKey(33333);
        CodeStage.AntiCheat.ObscuredTypes.ObscuredLong.SetNewCryptoKey(888888);
    }

    public void Start () {
		StartCoroutine(LoadClicker());
    }

    private IEnumerator LoadClicker() {
        yield return null;
        yield return new WaitForSeconds(0.1f);
        Application.backgroundLoadingPriority = ThreadPriority.Low;
        async = SceneManager.LoadSceneAsync(1);
        async.allowSceneActivation = true;
        float progress = 0;
		while (!async.isDone) {
			// The bar follows the loader's progress until it reaches 0.89. After that it eases
			// with p = 0.8p + 0.2, giving 0.9, 0.92, 0.936 and so on, and is capped at 0.99 until
			// the scene finishes loading.
			progress = Mathf.Min(progress >= 0.89f ? 0.8f * progress + 0.2f : async.progress, 0.99f);
            percentImage.fillAmount = progress;
            percentText.text = Mathf.Round(progress * 100) + "%";
			yield return null;
		}
	}
}
