/*
 * Persists across scenes as the single level loader. It loads scenes asynchronously and publishes
 * their progress in progressValue for loading bars to read. A successful relay join stores the
 * join code and starts loading the game map.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class Level_Controller : MonoBehaviour
{
    public static Level_Controller singleton;

    public string roomCode;
    public GameModes gameMode;

    public float progressValue = 0;

    private void Awake()
    {
        if (singleton != null)
        {
            Destroy(gameObject); 
            return;
        }
        singleton = this;
        ServicesSetup.OnRelayJoined += ServicesSetup_OnRelayJoined;
        DontDestroyOnLoad(gameObject); 
    }

    /// <summary>
    /// Casts the index straight to GameModes and logs the chosen mode's name.
    /// </summary>
    public void GetGamemode(int index)
    {
        gameMode = (GameModes)index;
        Debug.Log(System.Enum.GetName(typeof(GameModes), gameMode));
    }

    private void ServicesSetup_OnRelayJoined(string joinCode)
    {
        roomCode = joinCode;
        Debug.Log(joinCode);
        StartCoroutine(LoadLevelRoutine("Map_idk"));
    }

    public void LoadScene(string sceneName)
    {
        StartCoroutine(LoadLevelRoutine(sceneName));
    }

    IEnumerator LoadLevelRoutine(int levelToLoad)
    {
        var loadOperation = SceneManager.LoadSceneAsync(levelToLoad);

        while(!loadOperation.isDone)
        {
            // While loading, progress is clamped to 0..1 each frame, and it is reset to 0 once
            // loading finishes so it is ready for the next load.
            progressValue = Mathf.Clamp01(loadOperation.progress);
            yield return null; 
        }
        progressValue = 0;
    }
    IEnumerator LoadLevelRoutine(string levelToLoad)
    {
        var loadOperation = SceneManager.LoadSceneAsync(levelToLoad);

        while (!loadOperation.isDone)
        {
            progressValue = Mathf.Clamp01(loadOperation.progress);
            yield return null;
        }
        progressValue = 0;
    }
}
