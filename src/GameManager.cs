/*
 * Keeps one persistent manager that runs each minigame: it loads a scene or instantiates a
 * Resources prefab, finds the IMiniGame, hooks its win and lose events, and starts it after a
 * 1.5-second delay with the menu hidden. A win advances currentLevel. Either result destroys the
 * minigame and shows the menu again a second later. From level 6 the devil sequence replays random
 * minigames until devilLives reaches zero, then plays the menu's ending.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class GameManager : MonoBehaviour {
    public static GameManager Get {
        get {
            // Get never returns null: if no instance has registered, it builds one on a new
            // GameObject.
            if (singleton == null) {
                GameObject g = new GameObject("GameManager");
                singleton = g.AddComponent<GameManager>();
            }
            return singleton;
        }
    }
    static GameManager singleton;

    public bool _loadMinigameAsLevels;
    public int currentLevel = 1;
    public int lives = 5;
    public float levelTimer = 5;
    public int devilLives = 5;
    public IMiniGame currentMinigame;
    public StageMenuManager sceneManager;
    void Awake()
    {
        // A later instance removes only this component, and the first one to wake stays the
        // singleton.
        if (singleton != null)
            Destroy(this);
        else
            singleton = this;
    }

    void Start()
    {
        DontDestroyOnLoad(this.gameObject);

        sceneManager = FindObjectOfType<StageMenuManager>();
    }

    public void LoadMinigame(string minigame) {
        StartCoroutine(LoadMinigameRoutine(minigame));
    }
    IEnumerator LoadMinigameRoutine(string minigame) {
        // A scene loads in the next frame, so its minigame is looked up after it.
        if (_loadMinigameAsLevels) {
            SceneManager.LoadScene(minigame);
            yield return null;
        }
        else
            Instantiate(Resources.Load(minigame));

        // Normal rounds report to MinigameWon and MinigameLost, while the devil loop hooks its own
        // handlers instead.
        currentMinigame = FindObjectOfType<IMiniGame>();
        currentMinigame.OnWin += MinigameWon;
        currentMinigame.OnLose += MinigameLost;


        StartCoroutine(Transition());
        
    }

    IEnumerator Transition() {
        sceneManager.gameObject.SetActive(false);
        yield return new WaitForSeconds(1.5f);
        currentMinigame.Play();
    }

    void MinigameWon() {
        currentLevel += 1;
        StartCoroutine(WonRoutine());
    }
    IEnumerator WonRoutine() {
        yield return new WaitForSeconds(1);
        sceneManager.gameObject.SetActive(true);
        Destroy(currentMinigame.gameObject);
        // Example: winning at level 5 makes currentLevel 6, so the devil sequence starts once the
        // menu returns.
        if (currentLevel >= 6)
            StartCoroutine(SummonDevilOfEvil());
    }
    void MinigameLost() {
        StartCoroutine(LoseRoutine());
    }
    IEnumerator LoseRoutine() {
        yield return new WaitForSeconds(1);
        sceneManager.gameObject.SetActive(true);
        Destroy(currentMinigame.gameObject);
    }
    IEnumerator SummonDevilOfEvil() {

        yield return StartCoroutine(sceneManager.Summon());

        while(devilLives > 0) {

            string level = string.Empty;
            // Integer Random.Range excludes 4, so each of the four cases can be chosen.
            switch(Random.Range(0,4)) {
                case 0: level = "LimpaChao2"; break;
                case 1: level = "LavaPratos2"; break;
                case 2: level = "LavaPratos3"; break;
                case 3: level = "LimpaChao3"; break;
            }

            if (_loadMinigameAsLevels) {
                SceneManager.LoadScene(level);
                yield return null;
            }
            else
                Instantiate(Resources.Load(level));

            currentMinigame = FindObjectOfType<IMiniGame>();
            currentMinigame.OnWin += WonOverDevil;
            currentMinigame.OnLose += LoseOverDevil;


            StartCoroutine(Transition());
            // Only the devil handlers clear currentMinigame, and that ends this wait before the
            // next round.
            while(currentMinigame != null)
                yield return null;
            yield return new WaitForSeconds(1);
        }
        devilLives = 5;
        StartCoroutine(sceneManager.Ending());
    }

    void WonOverDevil() {
        StartCoroutine(WonOverDevilRoutine());
    }
    IEnumerator WonOverDevilRoutine() {
        yield return new WaitForSeconds(1);
        devilLives--;
        // After the first win devilLives is 4, so demon 1 shows. Five straight wins are needed,
        // because a loss restores all five.
        sceneManager.SetActiveDemon(5-devilLives);
        sceneManager.gameObject.SetActive(true);
        Destroy(currentMinigame.gameObject);
        currentMinigame = null;
    }
    void LoseOverDevil() {
        StartCoroutine(LoseOverDevilRoutine());
    }
    IEnumerator LoseOverDevilRoutine() {
        yield return new WaitForSeconds(1);
        devilLives = 5;
        sceneManager.SetActiveDemon(5 - devilLives);
        sceneManager.gameObject.SetActive(true);
        Destroy(currentMinigame.gameObject);
        currentMinigame = null;
    }
}
