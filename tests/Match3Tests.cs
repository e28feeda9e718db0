/*
 * Tests the match-three game in two layers: Match3Logic alone, built directly on an 8 by 9 board,
 * and the full scene driven by taps through BoardController. The helpers reach private fields
 * (_logic, _pieces, _stepCounter, state) by reflection. lay overwrites piece items to give a board
 * with no lines, and settle runs frames until BusyCounter is zero and the board's state reads
 * ready. Row y grows downward: HEIGHT - 1 is the bottom row that pieces fall toward, and row 0 is
 * where refills appear. The scene tests cover undone swaps, bombs from lines of four, running out
 * of moves and finishing all targets.
 */
using System.Collections.Generic;
using System.Linq;
using Match3;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests
{
    public class Match3Tests
    {
        private const int WIDTH = 8;
        private const int HEIGHT = 9;

        private static Match3Logic newLogic()
        {
            return new Match3Logic(WIDTH, HEIGHT, new List<int> { 0, 1, 2, 3, 4, 5, 6, 7 }, new List<int> { 5, 5, 5, 0, 0, 0, 1, 0 });
        }

        /// <summary>A board with no line anywhere: rows run 0 1 2 3, columns alternate.</summary>
        private static void lay(Match3Logic a_logic)
        {
            for (int y = 0; y < HEIGHT; y++)
            {
                for (int x = 0; x < WIDTH; x++)
                {
                    // Item (x + 2y) % 4: row 0 reads 0 1 2 3 0 1 2 3 and row 1 reads 2 3 0 1 and
                    // so on. Neighbours in a row always differ, and each column alternates two
                    // values; for example x = 1 gives 1, 3, 1, 3 down the rows.
                    a_logic.changePieceItem(a_logic.getPieceIdAt(x, y), (x + 2 * y) % 4);
                }
            }
        }

        [Fact]
        public void NewBoardHasNoLineAndAMove()
        {
            // Twenty seeds give twenty random starting boards, and each must start with no combo
            // and at least one possible move.
            for (int seed = 0; seed < 20; seed++)
            {
                Random.InitState(seed);
                Match3Logic logic = newLogic();
                logic.check();
                Assert.Empty(logic.combos);
                Assert.False(logic.noMoreMoves());
            }
        }

        [Fact]
        public void PiecesFallAndRefillEveryColumn()
        {
            Match3Logic logic = newLogic();
            // These are the ids of the row just above the bottom; after one fall step each should
            // sit in the bottom row.
            List<int> above = Enumerable.Range(0, WIDTH).Select(x => logic.getPieceIdAt(x, HEIGHT - 2)).ToList();
            logic.removeBottomPieces();
            Assert.True(logic.move());
            for (int x = 0; x < WIDTH; x++)
            {
                Assert.Equal(above[x], logic.getPieceIdAt(x, HEIGHT - 1));
                Assert.Contains(logic.getPieceIdAt(x, 0), logic.newPieces);
                Assert.All(Enumerable.Range(0, HEIGHT), y => Assert.NotEqual(-1, logic.getPieceIdAt(x, y)));
            }
            // One new piece per column enters at y = 0, and the other 8 × 8 = 64 pieces each move
            // down one row.
            Assert.Equal(WIDTH, logic.newPieces.Count);
            Assert.Equal(WIDTH * (HEIGHT - 1), logic.movedPieces.Count);
        }

        [Fact]
        public void BombClearsItsRowAndColumnAndSetsOffAnotherBomb()
        {
            Match3Logic logic = newLogic();
            lay(logic);
            int bomb = logic.getPieceIdAt(2, 4);
            int other = logic.getPieceIdAt(6, 4);
            logic.changePieceItem(bomb, Match3Logic.BOMBPIECE);
            logic.changePieceItem(other, Match3Logic.BOMBPIECE);
            // The second bomb is left out of the row: it is set off rather than cleared, and it
            // stays on the board in explodingBombs.
            List<int> row = Enumerable.Range(0, WIDTH).Select(x => logic.getPieceIdAt(x, 4)).Where(id => id != other).ToList();
            List<int> column = Enumerable.Range(0, HEIGHT).Select(y => logic.getPieceIdAt(2, y)).ToList();

            logic.bomb(bomb, Match3Logic.BOMBPIECE);
            Assert.Equal(new[] { other }, logic.explodingBombs);
            Assert.All(row.Concat(column), id => Assert.Null(logic.getPosFor(id)));
            Assert.NotNull(logic.getPosFor(other));
            // (3, 3) is on neither row 4 nor column 2, so it survives.
            Assert.NotNull(logic.getPosFor(logic.getPieceIdAt(3, 3)));
        }

        private static BoardController startBoard()
        {
            Play.Start(Example.Scenes.MATCH3);
            Play.Tap(new Vector3(0, 4.5f, 0));
            Play.Run(3);
            return Play.Find<BoardController>();
        }

        private static void swap(BoardController a_board, int a_x1, int a_y1, int a_x2, int a_y2)
        {
            Match3Logic logic = Play.Field<Match3Logic>(a_board, "_logic");
            Dictionary<int, MonsterController> pieces = Play.Field<Dictionary<int, MonsterController>>(a_board, "_pieces");
            // Taps at the world positions of the two pieces' controllers, looked up by the ids the
            // logic holds at those cells.
            Play.Tap(pieces[logic.getPieceIdAt(a_x1, a_y1)].transform.position);
            Play.Tap(pieces[logic.getPieceIdAt(a_x2, a_y2)].transform.position);
            settle(a_board);
        }

        /// <summary>Runs until no piece is busy and the board is ready for a move again.</summary>
        private static void settle(BoardController a_board)
        {
            Play.Run(0.5f);
            // Gives animations half a second, then runs up to 1200 more frames. The state field is
            // compared through its ToString.
            for (int frame = 0; frame < 1200 && !(BoardController.BusyCounter == 0 && Play.Field<object>(a_board, "state").ToString() == "ready"); frame++)
            {
                Engine.Frame();
            }
        }

        /// <summary>One move left, spent on a swap that makes no line; then the board waits two seconds.</summary>
        private static void lastMove(BoardController a_board)
        {
            lay(Play.Field<Match3Logic>(a_board, "_logic"));
            // _stepCounter is set to 1 directly, so the next swap spends the last move.
            typeof(BoardController).GetField("_stepCounter", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(a_board, 1);
            // In the laid board, row 4 reads 0 1 2 3 and so on. Swapping the first two gives 1 0,
            // with 2 above and below x = 0 and 3 around x = 1, so no line forms.
            swap(a_board, 0, 4, 1, 4);
        }

        [Fact]
        public void SwapWithNoLineIsUndone()
        {
            BoardController board = startBoard();
            Match3Logic logic = Play.Field<Match3Logic>(board, "_logic");
            lay(logic);
            int left = logic.getPieceIdAt(0, 4);
            int right = logic.getPieceIdAt(1, 4);
            // Taps just beside the row, right and left, select nothing.
            Dictionary<int, MonsterController> pieces = Play.Field<Dictionary<int, MonsterController>>(board, "_pieces");
            Vector3 first = pieces[left].transform.position;
            // The spacing is the x distance between neighbouring pieces, used to aim just outside
            // both ends of row 4.
            float spacing = pieces[right].transform.position.x - first.x;
            Play.Tap(pieces[logic.getPieceIdAt(WIDTH - 1, 4)].transform.position + new Vector3(spacing, 0, 0));
            Play.Tap(first - new Vector3(spacing * 0.8f, 0, 0));
            Assert.Null(Play.Field<MonsterController>(board, "_selectedGem1"));
            // A tap while the two pieces swap starts nothing.
            Play.Tap(first);
            Play.Tap(pieces[right].transform.position);
            Play.Tap(pieces[logic.getPieceIdAt(2, 4)].transform.position);
            settle(board);
            // Both pieces are back in their cells, so the swap was undone and the third tap moved
            // nothing.
            Assert.Equal(left, logic.getPieceIdAt(0, 4));
            Assert.Equal(right, logic.getPieceIdAt(1, 4));
            Assert.Equal("29", board.StepCounter.text);
            Play.NoExceptions();
        }

        [Theory]
        [InlineData(4)]
        [InlineData(HEIGHT - 1)]
        public void LineOfFourLeavesABombThatClearsItsRowAndColumn(int a_row)
        {
            BoardController board = startBoard();
            Match3Logic logic = Play.Field<Match3Logic>(board, "_logic");
            lay(logic);
            // Item 5 is outside the 0 to 3 that lay uses, so only the planted pieces can match.
            foreach (int x in new[] { 0, 1, 3 })
            {
                logic.changePieceItem(logic.getPieceIdAt(x, a_row), 5);
            }
            // The swapped piece completes the line and stays behind as the bomb.
            int bomb = logic.getPieceIdAt(2, a_row - 1);
            logic.changePieceItem(bomb, 5);
            // Swapping (2, a_row - 1) down into (2, a_row) completes 5 5 5 5 at x = 0 to 3; with
            // a_row = 8 this happens in the bottom row.
            swap(board, 2, a_row - 1, 2, a_row);
            // Refills may cascade under the bomb and move it down its column.
            Assert.Equal(Match3Logic.BOMBPIECE, logic.getItemFor(bomb));
            int column = logic.getPosFor(bomb, true).x;
            int row = logic.getPosFor(bomb, true).y;
            Assert.Equal(2, column);
            // Pieces only fall toward larger y, so the bomb cannot end above its starting row.
            Assert.True(row >= a_row);
            Assert.Equal("29", board.StepCounter.text);

            // Ids in the bomb's row and column before it goes off: 8 + 9 entries, with the bomb's
            // own id appearing in both.
            List<int> cleared = Enumerable.Range(0, WIDTH).Select(x => logic.getPieceIdAt(x, row))
                .Concat(Enumerable.Range(0, HEIGHT).Select(y => logic.getPieceIdAt(column, y))).ToList();
            Dictionary<int, MonsterController> pieces = Play.Field<Dictionary<int, MonsterController>>(board, "_pieces");
            Play.Tap(pieces[bomb].transform.position);
            settle(board);
            Assert.All(cleared, id => Assert.Null(logic.getPosFor(id)));
            // Each of the 72 cells holds a piece again after the refill.
            Assert.All(Enumerable.Range(0, WIDTH * HEIGHT), i => Assert.NotEqual(-1, logic.getPieceIdAt(i % WIDTH, i / WIDTH)));
            // Tapping the bomb spent one move, so 29 becomes 28.
            Assert.Equal("28", board.StepCounter.text);
            Play.NoExceptions();
        }

        [Fact]
        public void MovesRunOutWithTargetsLeftOfferARetryThenTheGameOver()
        {
            BoardController board = startBoard();
            lastMove(board);
            // The targets are untouched here, so the last move ends in a retry offer, not the game
            // over.
            Assert.True(Play.Find<Match3RetryPopup>() != null);

            Play.Click("GlobalUICanvas/RetryPopup/RetryButton");
            Play.Run(0.5f);
            Assert.Null(Play.Find<Match3RetryPopup>());
            // After the retry the counter shows 15.
            Assert.Equal("15", board.StepCounter.text);

            Play.Click("BoardCanvas/CloseButton");
            Assert.NotNull(Play.Find<GameOver>());
            Play.Click("GlobalUICanvas/GameOver/CloseButton");
            Play.Run(0.5f);
            Assert.Equal("map", SceneManager.GetActiveScene().name);
            // A game lost this way leaves no chest on the map.
            Assert.Null(Play.Find<TreasureChestReward>());
        }

        [Fact]
        public void AllTargetsDoneEndInTheGameOverAndTheChestOnTheMap()
        {
            BoardController board = startBoard();
            int coins = Storage.Coins;
            // Add is called until each target reports done, and each completed target pays its
            // coins.
            foreach (MonsterTarget target in board.Targets)
            {
                while (!target.IsDone)
                {
                    target.Add();
                }
            }
            // The expected prizes sum to 410, the same coins value that the game-over log line
            // reports.
            Assert.Equal(coins + 20 + 20 + 20 + 50 + 100 + 200, Storage.Coins);
            // A done target's prize rises 8 canvas pixels, staying in its place above the board.
            Assert.Equal(board.Targets[0].transform.position.y + 0.08f, board.Targets[0].Image.transform.position.y, 3);
            lastMove(board);
            Assert.NotNull(Play.Find<GameOver>());
            // With all targets done, the last move leads to the game over with chest=True.
            Assert.True(Play.Logged("match3_gameover {reason=game_over, chest=True, coins=410, retries=0}"));

            Play.Click("GlobalUICanvas/GameOver/CloseButton");
            Play.Run(0.5f);
            Assert.Equal("map", SceneManager.GetActiveScene().name);
            Assert.NotNull(Play.Find<TreasureChestReward>());
        }
    }
}
