using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Sends scores to the leaderboard. No leaderboard server is here: the scores sent are kept and
/// written to the log.
/// </summary>
public class NetworkLeaderboardManager : MonoBehaviour
{
	private static NetworkLeaderboardManager _instance;
	public static NetworkLeaderboardManager Instance { get { return _instance; } }

	List<KeyValuePair<string, int>> _SentScores = new List<KeyValuePair<string, int>>();
	public List<KeyValuePair<string, int>> SentScores { get { return _SentScores; } }

	void Awake()
	{
		if (_instance != null)
		{
			Destroy(gameObject);
			return;
		}
		_instance = this;
		DontDestroyOnLoad(gameObject);
	}

	public void SendScore(string email, int score)
	{
		_SentScores.Add(new KeyValuePair<string, int>(email, score));
		Debug.Log("NetworkLeaderboard: score " + score + " sent for " + email + " (" + _SentScores.Count + " this session)");
	}
}
