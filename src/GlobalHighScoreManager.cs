/*
 * Keeps the saved high score. Start loads the "HighScore" PlayerPrefs int, or 0 if none is stored,
 * into highScore and shows it on the TextMesh; saving writes it back.
 */
using UnityEngine;

public class GlobalHighScoreManager : MonoBehaviour {

    // Accumulation variables
    public long highScore;

    // High Score Text Object
    [Header("High Score Text Object")]
    public GameObject highScore_textGO;
    public TextMesh highScore_textMesh;


    void Start() {
        GetHighScoreFromPlayerPrefs();
    }

    public void GetHighScoreFromPlayerPrefs() {
        highScore = PlayerPrefs.GetInt("HighScore", 0);
        highScore_textMesh.text = highScore.ToString();
    }

    public void SetHighScoreToPlayerPrefs(long requestedHighScore) {
        highScore = requestedHighScore;
        // PlayerPrefs stores an int, so a long above the int range wraps on this cast. Setting the
        // score does not refresh the text.
        PlayerPrefs.SetInt("HighScore", (int)highScore);
    }
}
