using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class Scr_ChessEngine : MonoBehaviour
{
	public bool isNOCPU;
	// Squares 0..63 are x + 8 * y, y = 0 being rank 8. A piece is its type (1 pawn, 2 knight, 3 bishop,
	// 4 rook, 5 queen, 6 king), positive for White and negative for Black. The last three entries hold
	// the en passant square, the side to move (1 White, -1 Black) and the castling rights.
	private int[] board;
	private const int EP = 64;
	private const int SIDE = 65;
	private const int RIGHTS = 66;
	// One castling right for each of these squares while its king or rook has not moved.
	private static readonly int[] HOME = { 0, 4, 7, 56, 60, 63 };
	private static readonly int[] BACK_RANK = { 4, 2, 3, 5, 6, 3, 2, 4 };
	private static readonly int[] VALUES = { 0, 1, 3, 3, 5, 9, 0 };
	private static readonly int[] KX = { 1, 2, 2, 1, -1, -2, -2, -1 };
	private static readonly int[] KY = { 2, 1, -1, -2, -2, -1, 1, 2 };
	// Directions 0..3 are a rook's, 4..7 a bishop's.
	private static readonly int[] DX = { 1, -1, 0, 0, 1, 1, -1, -1 };
	private static readonly int[] DY = { 0, 0, 1, -1, 1, -1, 1, -1 };
	private bool[] cpuPlays = new bool[2];
	private int selected = -1;
	private bool gameOver;
	private Scr_Gameplay gameplay;

	public virtual IEnumerator NewGame()
	{
		StopAllCoroutines();
		gameplay = GetComponent<Scr_Gameplay>();
		board = new int[67];
		for (int x = 0; x < 8; x++)
		{
			board[x] = -BACK_RANK[x];
			board[8 + x] = -1;
			board[48 + x] = 1;
			board[56 + x] = BACK_RANK[x];
		}
		board[EP] = -1;
		board[SIDE] = 1;
		board[RIGHTS] = 63;
		selected = -1;
		gameOver = false;
		cpuPlays[0] = !isNOCPU && !gameplay.whitePlay;
		cpuPlays[1] = !isNOCPU && gameplay.whitePlay;
		for (int s = 0; s < 64; s++)
		{
			SendSquare(s);
		}
		SendSideToMove();
		CpuTurn();
		yield break;
	}

	public virtual IEnumerator PlayWhite(int byCpu)
	{
		cpuPlays[0] = byCpu == 1 && !isNOCPU;
		CpuTurn();
		yield break;
	}

	public virtual IEnumerator PlayBlack(int byCpu)
	{
		cpuPlays[1] = byCpu == 1 && !isNOCPU;
		CpuTurn();
		yield break;
	}

	public virtual IEnumerator setNOCPU(bool v)
	{
		isNOCPU = v;
		// A board just activated runs Scr_Gameplay.Start first.
		yield return null;
		gameplay = GetComponent<Scr_Gameplay>();
		gameplay._BBGameControl.SendMessage("setIfIsNOCPU", v, SendMessageOptions.DontRequireReceiver);
		if (v)
		{
			gameplay.RestartGameBtnPress();
		}
	}

	public virtual void CanPawnPromote(int x, int y)
	{
		int s = x + 8 * y;
		string answer = "6";
		if (!gameOver && !cpuPlays[Turn()])
		{
			bool legal = IsLegal(s);
			if (legal && Math.Abs(board[selected]) == 1 && (y == 0 || y == 7))
			{
				answer = "1";
			}
			else if (legal || board[s] * board[SIDE] > 0)
			{
				answer = "0";
			}
		}
		gameplay.ShowPromote(answer);
	}

	public virtual void HumanMove(int x, int y)
	{
		int s = x + 8 * y;
		if (board[s] * board[SIDE] > 0)
		{
			int old = selected;
			selected = s;
			if (old >= 0)
			{
				SendSquare(old);
			}
			SendSquare(s);
		}
		else if (IsLegal(s))
		{
			Play(selected, s, 5);
		}
	}

	public virtual void promote_val(object v, int x, int y)
	{
		// The chooser's codes are the piece types less 2: Knight 0, Bishop 1, Rook 2, Queen 3.
		Play(selected, x + 8 * y, Convert.ToInt32(v) + 2);
	}

	// Whether the selected piece may move to s.
	private bool IsLegal(int s)
	{
		return selected >= 0 && LegalMoves(board).Contains(selected * 64 + s);
	}

	private int Turn()
	{
		return board[SIDE] > 0 ? 0 : 1;
	}

	private void Play(int from, int to, int promotion)
	{
		int[] before = board;
		board = After(board, from, to, promotion);
		selected = -1;
		for (int s = 0; s < 64; s++)
		{
			if (board[s] != before[s])
			{
				SendSquare(s);
			}
		}
		gameplay.Set3DSquareSelectedNull();
		gameplay.SetLogText(SquareName(from) + "-" + SquareName(to));
		SendSideToMove();
		Report();
		CpuTurn();
	}

	private void SendSideToMove()
	{
		gameplay.currentHasToMove = board[SIDE] > 0 ? "W" : "B";
		gameplay._BBGameControl.SendMessage("messageWhoMove", board[SIDE] > 0 ? "Move WHITE" : "Move BLACK", SendMessageOptions.DontRequireReceiver);
		gameplay._BBGameControl.SendMessage("resetTimer", SendMessageOptions.DontRequireReceiver);
	}

	private void Report()
	{
		int side = board[SIDE];
		bool player = side == (gameplay.whitePlay ? 1 : -1);
		bool check = InCheck(board, side);
		if (LegalMoves(board).Count == 0)
		{
			gameOver = true;
			gameplay.EndGame((check ? "c" : "s") + (player ? "1" : "2"));
		}
		else if (check)
		{
			gameplay.EndGame(player ? "2" : "1");
		}
		else if (NoMatePossible())
		{
			gameOver = true;
			gameplay.EndGame("draw");
		}
	}

	// Bare kings, or a king and one knight or bishop against a bare king.
	private bool NoMatePossible()
	{
		int minors = 0;
		for (int s = 0; s < 64; s++)
		{
			int kind = Math.Abs(board[s]);
			if (kind == 1 || kind == 4 || kind == 5)
			{
				return false;
			}
			if (kind == 2 || kind == 3)
			{
				minors++;
			}
		}
		return minors <= 1;
	}

	private void CpuTurn()
	{
		if (!gameOver && cpuPlays[Turn()])
		{
			StartCoroutine(CpuMove());
		}
	}

	private IEnumerator CpuMove()
	{
		gameplay.SetMesagesText("CPU is thinking...");
		yield return null;
		if (!gameOver && cpuPlays[Turn()])
		{
			int move = BestMove(board);
			Play(move / 64, move % 64, 5);
		}
		gameplay.SetMesagesText(string.Empty);
	}

	// Two plies on material: the move whose worst answer leaves the most; the first such move on a tie.
	private int BestMove(int[] p)
	{
		int best = -1;
		int bestScore = int.MinValue;
		foreach (int m in LegalMoves(p))
		{
			int[] q = After(p, m / 64, m % 64, 5);
			List<int> answers = LegalMoves(q);
			int worst = answers.Count > 0 ? int.MaxValue : (InCheck(q, q[SIDE]) ? 100000 : 0);
			foreach (int a in answers)
			{
				worst = Math.Min(worst, Material(After(q, a / 64, a % 64, 5)) * p[SIDE]);
			}
			if (worst > bestScore)
			{
				bestScore = worst;
				best = m;
			}
		}
		return best;
	}

	private int Material(int[] p)
	{
		int sum = 0;
		for (int s = 0; s < 64; s++)
		{
			sum += Math.Sign(p[s]) * VALUES[Math.Abs(p[s])];
		}
		return sum;
	}

	// Moves as from * 64 + to, that leave the mover's king out of check.
	private List<int> LegalMoves(int[] p)
	{
		List<int> moves = new List<int>();
		for (int s = 0; s < 64; s++)
		{
			if (p[s] * p[SIDE] <= 0)
			{
				continue;
			}
			foreach (int t in Targets(p, s))
			{
				if (!InCheck(After(p, s, t, 5), p[SIDE]))
				{
					moves.Add(s * 64 + t);
				}
			}
		}
		return moves;
	}

	private List<int> Targets(int[] p, int s)
	{
		List<int> targets = new List<int>();
		int sign = Math.Sign(p[s]);
		int kind = Math.Abs(p[s]);
		int x = s % 8;
		int y = s / 8;
		if (kind == 1)
		{
			// White pawns go up the board, to lower rows.
			int ahead = s - 8 * sign;
			if (p[ahead] == 0)
			{
				targets.Add(ahead);
				if (y == (sign > 0 ? 6 : 1) && p[ahead - 8 * sign] == 0)
				{
					targets.Add(ahead - 8 * sign);
				}
			}
			for (int dx = -1; dx <= 1; dx += 2)
			{
				int q = PieceAt(p, x + dx, y - sign);
				if (q != 99 && (q * sign < 0 || ahead + dx == p[EP]))
				{
					targets.Add(ahead + dx);
				}
			}
			return targets;
		}
		for (int d = kind == 3 ? 4 : 0; d < (kind == 4 ? 4 : 8); d++)
		{
			for (int i = 1; i < 8; i++)
			{
				int tx = kind == 2 ? x + KX[d] : x + DX[d] * i;
				int ty = kind == 2 ? y + KY[d] : y + DY[d] * i;
				int q = PieceAt(p, tx, ty);
				if (q == 99 || q * sign > 0)
				{
					break;
				}
				targets.Add(tx + 8 * ty);
				if (q != 0 || kind == 2 || kind == 6)
				{
					break;
				}
			}
		}
		if (kind == 6 && HasRight(p, s) && !InCheck(p, sign))
		{
			// The rook is 4 squares to the queen's side and 3 to the king's; the king passes one square.
			for (int r = s - 4; r <= s + 3; r += 7)
			{
				int dir = r > s ? 1 : -1;
				bool clear = HasRight(p, r) && !Attacked(p, s + dir, -sign);
				for (int t = s + dir; t != r; t += dir)
				{
					clear = clear && p[t] == 0;
				}
				if (clear)
				{
					targets.Add(s + 2 * dir);
				}
			}
		}
		return targets;
	}

	private bool HasRight(int[] p, int s)
	{
		int i = Array.IndexOf(HOME, s);
		return i >= 0 && (p[RIGHTS] >> i & 1) == 1;
	}

	// The position after the move, with the other side to move.
	private int[] After(int[] p, int from, int to, int promotion)
	{
		int[] q = (int[])p.Clone();
		int sign = Math.Sign(p[from]);
		int kind = Math.Abs(p[from]);
		q[to] = p[from];
		q[from] = 0;
		q[EP] = -1;
		if (kind == 1)
		{
			if (to == p[EP])
			{
				q[to + 8 * sign] = 0;
			}
			if (Math.Abs(to - from) == 16)
			{
				q[EP] = (from + to) / 2;
			}
			if (to / 8 == 0 || to / 8 == 7)
			{
				q[to] = sign * promotion;
			}
		}
		if (kind == 6 && Math.Abs(to - from) == 2)
		{
			int rook = to > from ? from + 3 : from - 4;
			q[(from + to) / 2] = q[rook];
			q[rook] = 0;
		}
		for (int i = 0; i < HOME.Length; i++)
		{
			if (HOME[i] == from || HOME[i] == to)
			{
				q[RIGHTS] &= ~(1 << i);
			}
		}
		q[SIDE] = -p[SIDE];
		return q;
	}

	private bool InCheck(int[] p, int side)
	{
		return Attacked(p, Array.IndexOf(p, 6 * side, 0, 64), -side);
	}

	// Whether the side by attacks square s: looking out from s for a knight, a slider, a king or a pawn of that side.
	private bool Attacked(int[] p, int s, int by)
	{
		int x = s % 8;
		int y = s / 8;
		for (int d = 0; d < 8; d++)
		{
			if (PieceAt(p, x + KX[d], y + KY[d]) == 2 * by)
			{
				return true;
			}
			for (int i = 1; i < 8; i++)
			{
				int q = PieceAt(p, x + DX[d] * i, y + DY[d] * i);
				if (q == 0)
				{
					continue;
				}
				int kind = q * by;
				if (kind == 5 || kind == (d < 4 ? 4 : 3) || (i == 1 && (kind == 6 || (kind == 1 && d >= 4 && DY[d] == by))))
				{
					return true;
				}
				break;
			}
		}
		return false;
	}

	// The piece on x, y, or 99 off the board.
	private int PieceAt(int[] p, int x, int y)
	{
		return x < 0 || x > 7 || y < 0 || y > 7 ? 99 : p[x + 8 * y];
	}

	private void SendSquare(int s)
	{
		int x = s % 8;
		int y = s / 8;
		string code = (s == selected ? "s" : "") + ((x + y) % 2 == 0 ? "w" : "b");
		if (board[s] != 0)
		{
			code += (board[s] > 0 ? "w" : "b") + Math.Abs(board[s]);
		}
		gameplay.SetSquareTextureString("" + x + y + code);
	}

	private string SquareName(int s)
	{
		return "" + (char)('a' + s % 8) + (8 - s / 8);
	}
}
