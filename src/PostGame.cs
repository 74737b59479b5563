/*
 * Init reads the level's final score and keeps the stored best score in PlayerPrefs up to date. It
 * then shows both values.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// <para>Simple class to show level results</para>
/// </summary>
public class PostGame : MonoBehaviour
{
    public Text     ScoreText;
    public Text     RecordText;

    private int _currentScore;

    public void Init()
    {
        _currentScore = GameManager.Instance.Level.Character.Score;
        // Taking the maximum means the stored best never goes down. With no saved key, the best
        // defaults to 0.
        var best  = Mathf.Max(PlayerPrefs.GetInt("circle_best_score", 0), _currentScore);
        PlayerPrefs.SetInt("circle_best_score", best);

        ScoreText.text  = _currentScore.ToString();
        RecordText.text = string.Format("Your record: {0}", best);
    }
}
