// Stand-in for the online leaderboard: prints each score and keeps them for tests to read.
using System.Collections.Generic;
using UnityEngine;

public static class Leaderboard
{
    public static readonly List<int> Scores = new List<int>();

    public static void ReportScore(int score, string boardId)
    {
        Scores.Add(score);
        Debug.Log("Leaderboard: score " + score + " submitted");
    }
}
