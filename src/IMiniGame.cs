using UnityEngine;

public enum Gamestate { waiting, playing, won, lost }

/// <summary>
/// Base of every minigame: Play starts it, and it lasts GameManager.levelTimer seconds unless won first.
/// </summary>
public abstract class IMiniGame : MonoBehaviour {
    public Gamestate state = Gamestate.waiting;
    public float timeLeft;
    public event GameResult OnWin;
    public event GameResult OnLose;

    protected virtual void Start() {
        timeLeft = GameManager.Get.levelTimer;
    }

    public void Play() {
        timeLeft = GameManager.Get.levelTimer;
        state = Gamestate.playing;
    }

    protected virtual void Update() {
        if (state == Gamestate.playing) {
            timeLeft -= Time.deltaTime;
            if (timeLeft <= 0)
                Lose();
        }
    }

    // Play ends once: a minigame that has already won or lost raises nothing more.
    protected void Win() {
        End(Gamestate.won, OnWin);
    }
    protected void Lose() {
        End(Gamestate.lost, OnLose);
    }
    void End(Gamestate result, GameResult raised) {
        if (state == Gamestate.playing) {
            state = result;
            if (raised != null)
                raised.Invoke();
        }
    }
}
