// Job 16, score and email list: scores entered with an email are stored in PlayerPrefs and sent to
// the leaderboard; a new start loads them, the email list panel shows them by score; the high score.
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using static TestScenes;

public class Job16_ScoreTests : GameTest
{
	[Fact]
	public void ScoresStoredReloadedSortedShownAndSent()
	{
		Boot();
		AddScore("ann@x", 120);
		AddScore("bob@x", 450);

		NewStart();
		Boot();
		AddScore("cid@x", 300);
		Assert.Equal(new[] { "bob@x:450", "cid@x:300", "ann@x:120" }, scr_ScoreManager.instance.scoreList.ConvertAll(s => s.player + ":" + s.score));
		Assert.Equal(new[] { new KeyValuePair<string, int>("cid@x", 300) }, NetworkLeaderboardManager.Instance.SentScores);

		scr_PanelManager.Instance.AddPanel("EmailList");
		EngineLoop.Step();
		Assert.Equal(new[] { "bob@x", "cid@x", "ann@x" }, ShownEmails());

		// The game loads the scores a second time when it prepares the first game again.
		scr_ScoreManager.instance.Load();
		Assert.Equal(new[] { "bob@x:450", "cid@x:300", "ann@x:120" }, scr_ScoreManager.instance.scoreList.ConvertAll(s => s.player + ":" + s.score));
	}

	// A run's score at death becomes the high score, kept in the save, only when it is higher.
	[Fact]
	public void HighScoreRaisedOnlyByAHigherRun()
	{
		Boot();
		scr_ScoreManager score = scr_ScoreManager.instance;
		score.CurrentPoint = 300;
		score.PlayerDead();
		Assert.True(score.isNewHighScore);

		score.GameStart();
		score.CurrentPoint = 200;
		score.PlayerDead();
		Assert.False(score.isNewHighScore);
		Assert.Equal(300f, scr_SaveManager.instance.GetFloat("HighScore", 0, false));
	}

	static void Boot()
	{
		BootScenes.BuildStartScene();
		Resources.assets["Panels/Panel_EmailList"] = EmailListPanel();
		EngineLoop.RunFor(1f);
	}

	static void AddScore(string email, float points)
	{
		scr_ScoreManager.instance.CurrentPoint = points;
		scr_ScoreManager.instance.AddScore(email);
	}

	// The email list panel prefab: its table and a row prefab with the email and score labels.
	static GameObject EmailListPanel()
	{
		GameObject holder = new GameObject("[prefabs16]");
		holder.SetActive(false);
		GameObject panel = Child(holder, "Panel_EmailList");
		panel.AddComponent<UIPanel>();
		scr_Panel_EmailList list = panel.AddComponent<scr_Panel_EmailList>();
		list.emailTable = Child(panel, "Table");
		list.emailTable.AddComponent<UITable>();
		list.emailPartPrefab = Child(holder, "EmailPart");
		scr_EmailListPart part = list.emailPartPrefab.AddComponent<scr_EmailListPart>();
		part.label = Child(list.emailPartPrefab, "Email").AddComponent<UILabel>();
		part.score = Child(list.emailPartPrefab, "Score").AddComponent<UILabel>();
		return panel;
	}

	static List<string> ShownEmails()
	{
		var shown = new List<string>();
		foreach (scr_EmailListPart part in Object.FindObjectsOfType<scr_EmailListPart>())
			shown.Add(part.label.text);
		return shown;
	}
}
