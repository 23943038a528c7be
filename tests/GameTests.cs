/*
 * Plays the game end to end from a player's side: each test starts a fresh Player, or one already
 * in a scene through At or InMatch, feeds it commands such as tap, square, key, wait, type and
 * other, and checks the text that Do and Moves return. It also checks objects found through
 * GameObject.Find and values kept in PlayerPrefs. Checks on scene changes rest on the "level
 * loaded: " line that Engine.Load logs, and store outcomes are set up beforehand through
 * GoogleIAB's test hooks. Tests that write files first point Application.persistentDataPath at a
 * new temporary folder, so files from an earlier test can't satisfy their checks.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// What a player does in each part of the game, played at the example host.
public class GameTests
{
	[Fact]
	public void MenuLoadsTheTickedGameAndTheIntroBoardIgnoresTaps()
	{
		Player player = new Player();
		Assert.Contains("Quality : 3", player.Started);
		string board = player.Do("show");
		// Carriage returns are stripped so the expected rows, rank 8 of black pieces first, match
		// whatever line ending the board text uses.
		Assert.Contains("8 rnbqkbnr\n7 pppppppp\n6 ........", board.Replace("\r", ""));
		// Squares count from a8 as 0, row by row toward rank 1, so 52 is e2 and 36 is e4; the
		// intro board must come out unchanged after this move attempt.
		player.Do("square 52", "square 36");
		Assert.Equal(board, player.Do("show"));
		// Each game mode is a checkbox followed by PLAY, and the scene is named after the mode
		// ticked; the online mode loads scene_muktiplayer.
		Assert.Contains("level loaded: scene_H_to_CPU", player.Do("tap CheckboxH_CPU", "tap NGuiBaseButtonPLAY"));
		player.Do("tap NGuiBaseButtonHOME");
		Assert.Contains("level loaded: scene_H_to_H", player.Do("tap CheckboxH_H", "tap NGuiBaseButtonPLAY"));
		player.Do("tap NGuiBaseButtonHOME");
		Assert.Contains("level loaded: scene_muktiplayer", player.Do("tap CheckboxONLINE", "tap NGuiBaseButtonPLAY"));
		Assert.Contains("level loaded: intro", player.Do("tap NGuiButtonHomeLobby"));
		Assert.Contains("level loaded: scene_ranking", player.Do("tap NGuiBaseButtonRANKING"));
	}

	[Fact]
	public void HelpZoomsOnePieceAndASecondTapRestoresThemAll()
	{
		Player player = new Player();
		string[] pieces = { "KING", "QUEEN", "BISHOP", "CAVALLO", "TORRE", "PAWN" };
		player.Do("tap NGuiBaseButtonHELP");
		// Find only returns active objects, so null here means the main menu was hidden when the
		// help screen opened.
		Assert.Null(GameObject.Find("CheckboxH_CPU"));
		Assert.All(pieces, p => Assert.NotNull(GameObject.Find("NGuiBUTT_" + p)));
		player.Do("tap NGuiBUTT_QUEEN");
		// The first tap on a piece zooms it to 2.5 and hides the other five; the second restores
		// all six at scale 1.
		Assert.Equal(2.5f, GameObject.Find("NGuiBUTT_QUEEN").transform.localScale.x);
		Assert.All(pieces.Where(p => p != "QUEEN"), p => Assert.Null(GameObject.Find("NGuiBUTT_" + p)));
		player.Do("tap NGuiBUTT_QUEEN");
		Assert.All(pieces, p => Assert.Equal(1f, GameObject.Find("NGuiBUTT_" + p).transform.localScale.x));
	}

	[Fact]
	public void FullVersionOnlyWhenTheStoreSaysItIsOwnedOrPaid()
	{
		Player unpaid = new Player();
		Assert.Contains("[AdMob] banner shown", unpaid.Started);
		// The stub store refuses a purchase that was not allowed, so the flag compratoFULLGame
		// must stay FALSE and the ADMob object must remain.
		Assert.Contains("ALTRO ERRORE", unpaid.Do("tap NGuiBaseButtonBUYFULL"));
		Assert.Equal("FALSE", PlayerPrefs.GetString("compratoFULLGame"));
		Assert.NotNull(GameObject.Find("ADMob"));
		GoogleIAB.testMakeOwned("com.example.chess.fullnoadv");
		// Once the sku is owned, the stub answers with an "Item Already Owned" failure, which the
		// game must still treat as a bought full version.
		Assert.Contains("Item Already Owned", unpaid.Do("tap NGuiBaseButtonBUYFULL"));
		Assert.Equal("TRUE", PlayerPrefs.GetString("compratoFULLGame"));
		Assert.Null(GameObject.Find("ADMob"));

		Player buyer = new Player();
		// Lets only the next purchase through; the stub clears the allowance once that purchase
		// succeeds.
		GoogleIAB.testAllowOnePurchase();
		Assert.Contains("[AdMob] banner hidden", buyer.Do("tap NGuiBaseButtonBUYFULL"));
		Assert.Null(GameObject.Find("ADMob"));
		// Going to the ranking and back must not show the banner again, and the buy button must be
		// gone from the menu.
		Assert.DoesNotContain("banner shown", buyer.Do("tap NGuiBaseButtonRANKING", "tap BBButtonCLOSE"));
		Assert.Null(GameObject.Find("NGuiBaseButtonBUYFULL"));
	}

	[Fact]
	public void CountryIsFoundAtStartAndKept()
	{
		CultureInfo culture = CultureInfo.CurrentCulture;
		try
		{
			// The country code is read from the current culture when a Player starts: it-IT gives
			// IT, and the invariant culture, which names no region, gives XX.
			CultureInfo.CurrentCulture = new CultureInfo("it-IT");
			new Player();
			Assert.Equal("IT", PlayerPrefs.GetString("countryCode"));
			CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
			new Player();
			Assert.Equal("XX", PlayerPrefs.GetString("countryCode"));
		}
		finally
		{
			// Restored in finally so that a failed assertion can't leave another culture for later
			// tests.
			CultureInfo.CurrentCulture = culture;
		}
	}

	[Fact]
	public void TheCpuAnswersAMoveAndIllegalTapsAreRefused()
	{
		Player player = Player.At("H_CPU");
		string said = player.Moves("e2e4");
		Assert.Contains("[TextListInfoGame] e2-e4", said);
		Assert.Contains("CPU is thinking", said);
		// The last turn label must say WHITE, which means the CPU replied after e2e4; the two info
		// lines are that move and the reply.
		Assert.EndsWith("[UILabelWhoMove] Move WHITE", said.Split('\n').Where(l => l.Contains("UILabelWhoMove")).Last().Trim());
		Assert.Equal(2, said.Split('\n').Count(l => l.Contains("[TextListInfoGame]")));
		Assert.Contains("INVALID MOVE!", player.Do("square " + Player.Tile("e5")));
	}

	[Fact]
	public void TwoPlayersMoveBothSidesByTaps()
	{
		string said = Player.At("H_H").Moves("e2e4 e7e5");
		Assert.Contains("e2-e4", said);
		Assert.Contains("e7-e5", said);
		Assert.DoesNotContain("CPU", said);
	}

	[Fact]
	public void APawnOnTheLastRankBecomesThePieceChosen()
	{
		foreach (string choice in new[] { "Queen", "Knight", "Bishop", "Rook" })
		{
			Player player = Player.At("H_H");
			// White's g-pawn captures on h5 and walks up to h8 while black's rook leaves the
			// h-file, so the last move promotes on h8 and the choice buttons appear.
			string said = player.Moves("g2g4 h7h5 g4h5 h8h6 a2a3 h6g6 h5h6 g6g5 h6h7 g5g4 h7h8");
			Assert.Contains("[Queen] [Knight] [Bishop] [Rook]", said);
			player.Do("gui " + choice);
			// White pieces print in capitals after black's rnbqkbn on rank 8, and a knight prints
			// as N because K is the king: Queen gives Q, Knight N, Bishop B, Rook R.
			Assert.Contains("8 rnbqkbn" + (choice == "Knight" ? 'N' : choice[0]), player.Do("show"));
		}
	}

	[Fact]
	public void BoardControlsSwitchViewSideCameraAndRestart()
	{
		Player player = Player.At("H_CPU");
		player.Moves("e2e4");
		// The first tap changes what the rank-1 row shows, and the second brings back the white
		// back rank.
		Assert.Contains("1 ........", player.Do("tap NGuiButtonSwitchView", "show"));
		Assert.Contains("1 RNBQKBNR", player.Do("tap NGuiButtonSwitchView", "show"));
		string switched = player.Do("tap NGuiButtonSwitchSide");
		Assert.Contains("CPU is thinking", switched);
		Assert.Contains("Move BLACK", switched);
		player.Do("tap NGuiBaseButtonChangeCamera");
		// Changing the camera moves the turn label to y = -200.
		Assert.Equal(-200, GameObject.Find("UILabelWhoMove").transform.localPosition.y);
		Assert.Contains("level loaded: scene_H_to_CPU", player.Do("tap NGuiBaseButtonRESTART"));
		Assert.Contains("level loaded: intro", player.Do("tap NGuiBaseButtonHOME"));
	}

	[Fact]
	public void KeyJWritesNumberedScreenshots()
	{
		Application.persistentDataPath = Directory.CreateTempSubdirectory().FullName;
		// Each J press writes the next numbered file for level 1, so two presses give suffixes 0
		// and 1; each file must start with the PNG signature.
		Player.At("H_CPU").Do("key J", "key J");
		foreach (string n in new[] { "0", "1" })
		{
			byte[] png = File.ReadAllBytes(Path.Combine(Application.persistentDataPath, "Screenshot_level_1_" + n + ".png"));
			Assert.Equal(new byte[] { 137, 80, 78, 71 }, png.Take(4).ToArray());
		}
	}

	[Fact]
	public void LobbyListsRoomsJoinsOneAndSaysWhenAJoinFails()
	{
		Player player = Player.At("ONLINE");
		Assert.NotNull(GameObject.Find("noRoomsItem"));
		string listed = player.Do("other open", "other open full");
		// Two rooms are listed, one of them full; its sprite turns red, and the other room shows
		// 1/2 players.
		Assert.Contains("[UILabelPlayersNum] 1/2", listed);
		Assert.Equal(Color.red, GameObject.Find("Full Room").transform.FindChild("UISlicedSprite").GetComponent<UISlicedSprite>().color);
		// The wait of 6 seconds gives the join attempt time to fail and report that the room is
		// probably full.
		Assert.Contains("Failed probably full", player.Do("tap Full Room", "wait 6"));
		string joined = player.Do("tap Other Room", "wait 6");
		// The player who opened the room takes WHITE, so the one who joins plays BLACK.
		Assert.Contains("[AND]Other Is WHITE", joined);
		Assert.Contains("Is BLACK", joined);
		Assert.Contains("level loaded: intro", player.Do("tap NGuiBaseButtonHOME"));
	}

	[Fact]
	public void ACreatedRoomPlaysTheCpuUntilASecondPlayerComes()
	{
		Player player = Player.At("ONLINE");
		Assert.Contains("Waiting for second player...", player.Do("tap NGuiButtonCreateRoom"));
		// Alone in a created room, the player is answered by the CPU until a second player joins.
		Assert.Contains("CPU is thinking", player.Moves("e2e4"));
		Assert.Contains("Game Started WHITE Move", player.Do("tap NGuiBaseButtonRESTART"));
	}

	[Fact]
	public void AMatchRunsOnTheMoveClockUntilATimeOut()
	{
		Player player = Player.At("ONLINE");
		player.Do("tap NGuiButtonCreateRoom");
		string arrived = player.Do("other join");
		// The player who created the room is WHITE once the other player joins as BLACK, and
		// restarting is no longer offered.
		Assert.Contains("[AND]Other Is BLACK", arrived);
		Assert.Null(GameObject.Find("NGuiBaseButtonRESTART"));
		Assert.Contains("[UILabelTIME] 29", player.Do("wait 1.5"));
		player.Moves("e2e4");
		// Right after white's move a tap on white's own d2 pawn is refused, since it is black's
		// turn.
		Assert.Contains("INVALID TOUCH...", player.Do("square " + Player.Tile("d2")));
		// Squares 12 and 28 are e7 and e5, so the other player answers e7-e5, and no CPU move may
		// appear.
		string answered = player.Do("other square 12", "other square 28");
		Assert.Contains("e7-e5", answered);
		Assert.DoesNotContain("CPU", answered);
		// Waiting 31 seconds with white to move runs out white's move clock and the game goes to
		// BLACK.
		Assert.Contains("WHITE Move out of time - Game won by : BLACK", player.Do("wait 31"));
		Assert.Contains("level loaded: intro", player.Do("tap ButtonPopUp_OK"));
	}

	[Fact]
	public void ChatReachesTheInfoListWithTheSendersName()
	{
		Player player = Player.InMatch(true);
		Assert.Contains("[Keyboard] open: say", player.Do("tap NGuiBaseButtonCHAT"));
		// The sender's name comes from the game, so only its digits are matched; a chat from the
		// other player shows under the name Other.
		Assert.Matches(@"\[TextListInfoGame\] \[AND\]Player \d+ : hello", player.Do("type hello"));
		Assert.Contains("[TextListInfoGame] [AND]Other : hi", player.Do("other chat hi"));
		// Typing nothing must add no line to the info list.
		Assert.DoesNotContain("TextListInfoGame", player.Do("tap NGuiBaseButtonCHAT", "type "));
	}

	[Fact]
	public void OnlineScreenshotGoesToTheGalleryInTheFullVersionOnly()
	{
		Application.persistentDataPath = Directory.CreateTempSubdirectory().FullName;
		Player player = Player.InMatch(true);
		// Before the purchase the screenshot button only gives a notice and saves nothing.
		Assert.Contains("only works on full version", player.Do("tap NGuiBaseButtonSCREENSHOOT"));
		player.Do("tap NGuiBaseButtonHOME");
		GoogleIAB.testAllowOnePurchase();
		player.Do("tap NGuiBaseButtonBUYFULL", "tap CheckboxONLINE", "tap NGuiBaseButtonPLAY", "tap NGuiButtonCreateRoom");
		Assert.Contains("SUCCESS", player.Do("tap NGuiBaseButtonSCREENSHOOT"));
		// Matches the folder layout of the stub's saveImageToGallery:
		// persistentDataPath/Gallery/album/file name.
		Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "Gallery", "CheesGamePictures", "myImage.png")));
	}

	[Fact]
	public void RankingShowsTheServersRowsWithFlagsOrAnErrorRow()
	{
		Player.ScoreServerUp(true);
		Player player = new Player();
		// Posts a score straight to the server named by SCORE_SERVER_URL, outside the game, so the
		// ranking has a known row to find.
		new WWW(Environment.GetEnvironmentVariable("SCORE_SERVER_URL"), Form("name", "Anna", "won", "7", "country", "FR"));
		string ranking = player.Do("tap NGuiBaseButtonRANKING");
		Assert.Matches(@"\[LabelValue\] \d+ - Anna - 7:FR", ranking);
		Assert.Contains("[img] texture FR", ranking);
		int rows = GameObject.Find("Table").transform.childCount;
		Assert.Contains("Anna", player.Do("tap BBNguiButtonRanking"));
		// Reloading the ranking must replace the rows, not add to them, so the table keeps its
		// child count.
		Assert.Equal(rows, GameObject.Find("Table").transform.childCount);
		Player.ScoreServerUp(false);
		// With the server down, the ranking shows an error row instead.
		Assert.Contains("OPS! ERROR", player.Do("tap BBButtonCLOSE", "tap NGuiBaseButtonRANKING"));
		Assert.Contains("level loaded: intro", player.Do("tap BBButtonCLOSE"));
	}

	[Fact]
	public void AWinnerIsPostedAndShowsInTheRanking()
	{
		Player.ScoreServerUp(true);
		CultureInfo culture = CultureInfo.CurrentCulture;
		// The de-DE culture is in effect only while the match starts, so the country posted with
		// the score is DE.
		CultureInfo.CurrentCulture = new CultureInfo("de-DE");
		Player player = Player.InMatch(false);
		CultureInfo.CurrentCulture = culture;
		// The other player plays f2-f3 and g2-g4 (squares 53→45, 54→38) while this player answers
		// e7-e5 and Qd8-h4, a checkmate for BLACK in four moves.
		player.Do("other square 53", "other square 45");
		player.Moves("e7e5");
		player.Do("other square 54", "other square 38");
		string mate = player.Moves("d8h4");
		Assert.Contains("End Game by Checkmate WINNER : BLACK", mate);
		Assert.Contains("[BBPostScore] posted : OK", mate);
		Assert.Equal(1, PlayerPrefs.GetInt("totWonGames"));
		// The win is counted once and shows in the ranking with its count and the country, as
		// "1:DE".
		Assert.Matches(@"\[LabelValue\] \d+ - \[AND\]Player \d+ - 1:DE", player.Do("tap ButtonPopUp_OK", "tap NGuiBaseButtonRANKING"));
	}

	[Fact]
	public void PauseDisconnectsAndResumeGoesBackToIntro()
	{
		Player player = Player.At("ONLINE");
		// Pausing disconnects from Photon but loads no scene; only resuming goes back to the
		// intro.
		Assert.DoesNotContain("level loaded", player.Do("pause", "wait 1"));
		Assert.False(PhotonNetwork.connected);
		Assert.Contains("level loaded: intro", player.Do("resume"));
	}

	[Fact]
	public void PublicCallsReachTheirTargets()
	{
		Player player = Player.InMatch(true);
		// Calls the public methods directly and checks that their effect shows on the next frame.
		GameObject.FindGameObjectWithTag("Player").GetComponent<BBNetworkPlayerControl>().localTestMessage("hello", "me");
		Assert.Contains("message : hello  playerName : me", player.Do());

		player = Player.At("ONLINE");
		player.Do("other open", "other open full");
		GameObject.Find("Full Room").GetComponent<BBSetButtonRoomInfo>().ItemSetRoomName("Renamed");
		GameObject.Find("Full Room").GetComponent<BBSetButtonRoomInfo>().ItemSetPlayerNum("0/2");
		Assert.Equal("Renamed", GameObject.Find("Full Room").transform.FindChild("UILabelRoomName").GetComponent<UILabel>().text);
		Assert.Equal("0/2", GameObject.Find("Full Room").transform.FindChild("UILabelPlayersNum").GetComponent<UILabel>().text);
		// Renaming and renumbering one room item must leave the other room's label as it was.
		Assert.Equal("1/2", GameObject.Find("Other Room").transform.FindChild("UILabelPlayersNum").GetComponent<UILabel>().text);
	}

	/// <summary>
	/// Takes names and values in turn, so Form("name", "Anna", "won", "7") adds name=Anna and
	/// won=7; an odd count throws on the last name, which has no value.
	/// </summary>
	public static WWWForm Form(params string[] fields)
	{
		WWWForm form = new WWWForm();
		for (int i = 0; i < fields.Length; i += 2) form.AddField(fields[i], fields[i + 1]);
		return form;
	}
}
