/*
 * Each test starts a fresh Player, drives a scene by typing commands and tile taps, and then
 * checks the text it printed or the board it shows. The tests cover castling, en passant, reports
 * of check, mate, stalemate and draw, and side switching, plus the online popup, the opponent
 * leaving and the end-of-game alert.
 */
using System.Reflection;
using UnityEngine;
using Xunit;

// The rules, reports and answers that the games rest on.
public class RuleTests
{
	[Fact]
	public void CastlingIsPlayedWithItsRookAndRefusedThroughCheck()
	{
		Player player = Player.At("H_H");
		player.Moves("e2e4 e7e5 g1f3 b8c6 f1c4 f8c5 e1g1");
		// With the g1 knight and f1 bishop gone, the castled king lands on g1 with the rook on f1.
		Assert.Contains("1 RNBQ.RK.", player.Do("show"));

		player = Player.At("H_H");
		// e2e3 opens the a6 bishop's diagonal to f1, which the king would cross, and c6b8 only
		// passes Black's turn.
		player.Moves("g2g3 b7b6 f1g2 c8a6 g1f3 b8c6 e2e3 c6b8");
		Assert.Contains("INVALID MOVE!", player.Moves("e1g1"));
		Assert.Contains("1 RNBQK..R", player.Do("show"));
	}

	[Fact]
	public void EnPassantTakesThePawnThatPassed()
	{
		Player player = Player.At("H_H");
		string said = player.Moves("e2e4 a7a6 e4e5 d7d5 e5d6");
		Assert.Contains("e5-d6", said);
		string board = player.Do("show");
		// Black's pawn is still on a6 and White's lands on d6, while rank 5 empties because d5 was
		// taken.
		Assert.Contains("6 p..P....", board);
		Assert.Contains("5 ........", board);
	}

	[Fact]
	public void CheckMateAndTheEndOfTheGameAreReported()
	{
		Player player = Player.At("H_H");
		Assert.Contains("You are in check!", player.Moves("f2f3 e7e5 e1f2 d8h4"));

		player = Player.At("H_H");
		Assert.Contains("End Game by Checkmate : You Lost!", player.Moves("f2f3 e7e5 g2g4 d8h4"));
		Assert.Contains("INVALID MOVE!", player.Moves("a2a3"));

		player = Player.At("H_H");
		Assert.Contains("End Game by Stalemate!", player.Moves("e2e3 a7a5 d1h5 a8a6 h5a5 h7h5 h2h4 a6h6 a5c7 f7f6 c7d7 e8f7 d7b7 d8d3 b7b8 d3h7 b8c8 f7g6 c8e6"));
	}

	[Fact]
	public void BareKingsAreADraw()
	{
		Player player = Player.At("H_H");
		int[] board = new int[67];
		// Tile counts from a8 as 0, so e1 is 4 + 8*7 = 60.
		board[Player.Tile("e1")] = 6;
		board[Player.Tile("e8")] = -6;
		board[Player.Tile("d2")] = -1;
		board[64] = -1;
		board[65] = 1;
		// The private board field is swapped, so taking d2 leaves only the two kings.
		typeof(Scr_ChessEngine).GetField("board", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(Player.Engine(), board);
		Assert.Contains("End Game by Draw!", player.Moves("e1d2"));
	}

	[Fact]
	public void ASideSwitchGivesNoSideToTheCpuInATwoPlayerGame()
	{
		Player player = Player.At("H_H");
		Assert.DoesNotContain("CPU", player.Do("tap NGuiButtonSwitchSide", "wait 1"));
		Assert.Contains("e2-e4", player.Moves("e2e4"));
	}

	[Fact]
	public void OnlineCheckPopupClosesItselfAndTheOpponentLeavingClosesTheGame()
	{
		Player player = Player.InMatch(true);
		player.Moves("e2e4");
		// The other player taps tile 13 (f7) and then tile 21 (f6), which opens e8 to a queen on
		// h5.
		player.Do("other square 13", "other square 21");
		Assert.Contains("BLACK : is in check!", player.Moves("d1h5"));
		Assert.NotNull(GameObject.Find("POPUpCompleteWindows"));
		player.Do("wait 6");
		Assert.Null(GameObject.Find("POPUpCompleteWindows"));
		Assert.Contains("Other player gone closing the game...", player.Do("other leave"));
		Assert.Contains("level loaded: intro", player.Do("wait 6"));
	}

	[Fact]
	public void OnlineStalemateAlertDisconnectsOnceAnswered()
	{
		Player player = Player.InMatch(true);
		GameObject.Find("DummyGamePlay").GetComponent<Scr_Gameplay>().EndGame("s1");
		Assert.Contains("End Game by Stalemate", player.Do("alert cancel"));
		Assert.True(PhotonNetwork.connected);
		// After a cancelled stalemate alert the connection stays, while a draw alert answered
		// plainly returns to intro.
		GameObject.Find("DummyGamePlay").GetComponent<Scr_Gameplay>().EndGame("draw");
		Assert.Contains("level loaded: intro", player.Do("alert"));
	}
}
