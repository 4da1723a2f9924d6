using UnityEngine;

/// <summary>
/// Hands the score of an online game to the leaderboard.
/// </summary>
public class ScoringController : MonoBehaviour
{
    public string boardId;

    public void SubmitScore(int score)
    {
        Leaderboard.ReportScore(score, boardId);
    }
}
