/*
 * Boot-scene controller. It sets input and frame rate, optionally picks a background map, and
 * waits in Update until player state exists. It then loads the main scene directly, or, when
 * readyUI is set, shows that UI and loads on OnClick.
 */
using UnityEngine;

public class Startup : MonoBehaviour {
    public bool bgMapIsRandomized;
    public int bgMapLevel;
    public GameObject	readyUI;

    private bool        loadedScene;
    private bool        ready;

    void Awake() {
        Input.multiTouchEnabled = false;
        if (Application.isEditor) {
            Application.targetFrameRate = 0;
        } else {
            QualitySettings.vSyncCount = 0;
            Application.targetFrameRate = 30;
        }
    }

    void Start() {
        if (bgMapIsRandomized || bgMapLevel > 0) {
            if (bgMapIsRandomized && null != MapList.Instance) {
                // Integer Random.Range excludes the maximum, so the level falls from 1 to the
                // total level count minus one.
                bgMapLevel = Random.Range(1, MapList.Instance.Maps.Length * MapList.LevelsPerMap);
            }
            Messenger<int>.BroadcastToAllListeners("SetMap", ref bgMapLevel);
        }

        if (null != readyUI) {
            readyUI.SetActive(ready);
        }
    }

    void Update() {
        if (PlayerStateManager.Current != null) {
            SetReady();
        }
    }

    void SetReady() {
        if (!ready) {
            ready = true;

            if (null == readyUI) {
                LoadScene();
            } else {
                readyUI.SetActive(true);
            }
        }
    }
    
    void LoadScene() {
        // Makes sure the scene loads at most once, however often OnClick arrives.
        if (!loadedScene) {
            Application.LoadLevel("Epic-Dragon-Clicker");
            loadedScene = true;
        }
    }

    void OnClick() {
        LoadScene();
    }
}
