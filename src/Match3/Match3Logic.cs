/*
 * Holds a match-3 board as a flat row-major array of Piece references at index x + y * width, with
 * row 0 at the top and pieces falling toward higher rows. The constructor builds a weighted item
 * pool, and init loops through filling, clearing combos and dropping until the board is stable and
 * has a move. swap leaves combos filled only when it made one; clearCombos empties those cells,
 * and move drops and refills. Lookups by id return copies, so every change is written back into
 * the array. combos is shared and rebuilt by lookForCombos, so possibleMoves and noMoreMoves
 * discard any pending combos.
 */
using System.Collections.Generic;
using System;

namespace Match3
{
    public class Match3Logic
    {
        public List<int> gemTypes = new List<int>();
        private int _width;
        private int _height;
        private const int EMPTY = -1;
        private List<int> _items;
        /// <summary>
        /// Each item id is repeated as many times as its weight, so a uniform random pick from this
        /// list gives the weighted draw.
        /// </summary>
        private List<int> _itemsWeighted;

        /// <summary>
        /// Next piece id; it starts at 0 and only goes up, so ids are unique and -1 never names a
        /// piece.
        /// </summary>
        private int _itemIdCounter;

        /// <summary>
        /// Row-major cells at index x + y * width; null marks an empty cell.
        /// </summary>
        private Piece[] _playField;

        /// <summary>
        /// Ids removed by removeRandomPieces, removeBottomPieces and bomb; this class appends to it
        /// but never clears it.
        /// </summary>
        public List<int> deletePieces;
        /// <summary>
        /// Ids created by fillEmptySpaces since the last reset in move or init; init finally
        /// replaces it with every id on the board.
        /// </summary>
        public List<int> newPieces;
        /// <summary>
        /// Ids that fell during the latest movePieces, each listed once.
        /// </summary>
        public List<int> movedPieces;
        /// <summary>
        /// Lists of piece ids waiting for removal, built by lookForCombos, removePiece and
        /// testBonusBottom and emptied by clearCombos.
        /// </summary>
        public List<List<int>> combos;
        public int minComboLength = 3;

        private int _squareCount;
        /// <summary>
        /// Ids of other bomb-item pieces caught in a bomb's row or column; they stay on the board
        /// and the list is never cleared here.
        /// </summary>
        public List<int> explodingBombs;

        public const int BOMBPIECE = 7;
        /// <summary>
        /// Item id that marks the bonus piece; testBonusBottom and getBonusPieceRow look for it,
        /// and random and bottom-row removal skip it.
        /// </summary>
        private int _bonusPieceId = BOMBPIECE;
        private bool _useBonusPiece = true;


        /// <summary>
        /// Board indexes of pieces in the runs found, reset at each lookForCombos.
        /// </summary>
        private List<int> _playfieldIndexRemovedPieces = new List<int>();

        /// <summary>
        /// a_itemsWeight is read by position, so it needs at least as many entries as a_items; the
        /// board is filled and settled before the constructor returns.
        /// </summary>
        public Match3Logic(int a_width, int a_height, List<int> a_items, List<int> a_itemsWeight)
        {
            _width = a_width;
            _height = a_height;
            _squareCount = _width * _height;
            _items = a_items;
            createWeightedItemList(a_itemsWeight);
            _itemIdCounter = 0;
            _playField = new Piece[_width * _height];
            combos = new List<List<int>>();
            deletePieces = new List<int>();
            explodingBombs = new List<int>();
            init();
        }

        /// <summary>
        /// Example: items [0, 1] with weights [3, 1] give [0, 0, 0, 1], so item 0 is drawn three
        /// times in four; a weight of zero or less leaves that item out.
        /// </summary>
        public void createWeightedItemList(List<int> a_itemsWeight)
        {
            _itemsWeighted = new List<int>();
            for (int i = 0; i < _items.Count; i++)
            {
                for (int j = 0; j < a_itemsWeight[i]; j++)
                {
                    _itemsWeighted.Add(_items[i]);
                }
            }
        }

        /// <summary>
        /// Resets newPieces and movedPieces, lets pieces fall, then fills every empty cell; returns
        /// true when anything fell or was created.
        /// </summary>
        public bool move()
        {
            bool changes = false;
            newPieces = new List<int>();
            movedPieces = new List<int>();

            if (movePieces())
            {
                changes = true;
            }

            if (fillEmptySpaces())
            {
                changes = true;
            }

            return changes;
        }

        /// <summary>
        /// Repeats fill, find combos, clear, fall and refill until a pass changes nothing. When no
        /// swap would make a combo, it removes 10 random pieces and loops again, so the finished
        /// board has no standing combo and at least one move.
        /// </summary>
        private void init()
        {
            bool changes = true;
            while (changes == true)
            {
                changes = false;
                newPieces = new List<int>();
                combos = new List<List<int>>();

                if (fillEmptySpaces())
                {
                    changes = true;
                }
                // Runs after the fill so new pieces are checked, and clearCombos consumes what it
                // finds.
                lookForCombos();
                if (clearCombos())
                {
                    changes = true;
                }
                if (movePieces())
                {
                    changes = true;
                }
                if (fillEmptySpaces())
                {
                    changes = true;
                }

                // Comes after clearing because possibleMoves rebuilds combos.
                if (noMoreMoves())
                {
                    removeRandomPieces(10);
                    changes = true;
                }
            }


            // The settled board is reported as entirely new, with ids listed from the last cell to
            // the first.
            newPieces = new List<int>();

            for (int i = _playField.Length - 1; i >= 0; i--)
            {
                Piece p = _playField[i];
                newPieces.Add(p.id);
            }
        }


        /// <summary>
        /// Asks only for the first possible move; as a side effect it overwrites combos.
        /// </summary>
        public bool noMoreMoves()
        {
            return possibleMoves(true).Count == 0;
        }

        /// <summary>
        /// Reports a change when a piece dropped in any column.
        /// </summary>
        private bool movePieces()
        {
            bool changes = false;
            movedPieces = new List<int>();
            for (int i = 0; i < _width; i++)
            {
                if (moveColumnPieces(i))
                    changes = true;
            }
            // Reverses the recording order, so ids from the rightmost columns come first.
            movedPieces.Reverse();
            return changes;
        }

        /// <summary>
        /// Sweeps from the second-lowest row upward, moving each piece that has an empty cell below
        /// it down one row, and repeats whole sweeps until one moves nothing. Example with height
        /// 4, A in row 0 and B in row 3: sweep one moves A to row 1, sweep two moves it to row 2,
        /// and sweep three moves nothing.
        /// </summary>
        private bool moveColumnPieces(int a_column)
        {
            bool changes = false;
            bool pieceMoved = true;
            while (pieceMoved)
            {
                pieceMoved = false;
                for (int i = _height - 2; i >= 0; i--)
                {
                    if (_playField[arrayIndex(a_column, i)] != null && _playField[arrayIndex(a_column, i + 1)] == null)
                    {
                        pieceMoved = true;
                        changes = true;
                        // A copy carrying the new index is stored, so each stored piece's
                        // playFieldIndex matches its cell.
                        Piece p = _playField[arrayIndex(a_column, i)].clone();
                        _playField[arrayIndex(a_column, i)] = null;
                        _playField[arrayIndex(a_column, i + 1)] = p;
                        p.playFieldIndex = arrayIndex(a_column, i + 1);
                        // A piece that falls several rows is recorded only once.
                        if (movedPieces.IndexOf(p.id) == -1)
                            movedPieces.Add(p.id);
                    }
                }
            }
            return changes;
        }

        /// <summary>
        /// Empties the cell of every combo id not in a_exceptId, then clears combos in all cases;
        /// returns true when at least one cell was emptied.
        /// </summary>
        public bool clearCombos(List<int> a_exceptId = null)
        {
            bool piecesDeleted = false;
            if (a_exceptId == null)
                a_exceptId = new List<int>();

            foreach (List<int> combo in combos)
            {
                foreach (int id in combo)
                {
                    Piece p = this.getPlayFieldPiece(id);

                    // An id that sits in two crossing runs is found only the first time, because
                    // its cell is already null the second time.
                    if (p != null && a_exceptId.IndexOf(id) == -1)
                    {
                        _playField[p.playFieldIndex] = null;
                        piecesDeleted = true;
                    }
                }
            }
            combos = new List<List<int>>();

            return piecesDeleted;
        }


        /// <summary>
        /// Scans from the last index to the first, puts a weighted random piece in each empty cell
        /// and adds its id to newPieces, which must already exist; returns true if any cell was
        /// filled.
        /// </summary>
        private bool fillEmptySpaces()
        {
            bool changes = false;
            for (int i = _squareCount - 1; i >= 0; i--)
            {
                if (_playField[i] == null)
                {
                    changes = true;
                    // Random.Range with int arguments excludes the upper bound, so every position
                    // in the weighted list can be drawn.
                    Piece p = new Piece(getNextId(), _itemsWeighted[UnityEngine.Random.Range(0, _itemsWeighted.Count)], i, false);
                    _playField[i] = p;

                    newPieces.Add(p.id);
                }
            }
            return changes;
        }

  

        /// <summary>
        /// Rebuilds the combo list from scratch; when a_testForBonus is true and the bonus piece is
        /// in use, a bonus piece on the bottom row also counts as a one-piece combo.
        /// </summary>
        private void lookForCombos(bool a_testForBonus = true)
        {
            combos = new List<List<int>>();
            _playfieldIndexRemovedPieces = new List<int>();

            lookForHorizontalCombos();
            lookForVerticalCombos();
            if (a_testForBonus && _useBonusPiece)
            {
                testBonusBottom();
            }


        }

        /// <summary>
        /// Uses the row of the first bonus piece in index order, which is the topmost one; when
        /// that row is the bottom row, every bonus piece on the board becomes its own single-id
        /// combo.
        /// </summary>
        private void testBonusBottom()
        {
            if (getBonusPieceRow() == _height - 1)
            {
                for (int i = 0; i < _squareCount; i++)
                {
                    Piece p = _playField[i];
                    if (p != null)
                    {
                        if (p.item == _bonusPieceId)
                        {
                            List<int> combo = new List<int>();
                            combo.Add(p.id);
                            combos.Add(combo);
                        }
                    }
                }

            }
        }
        /// <summary>
        /// Only queues the piece as a one-piece combo, and the next clearCombos empties its cell;
        /// any lookForCombos in between discards it. Returns false if the id is not on the board.
        /// </summary>
        public bool removePiece(int a_id)
        {
            Piece p = getPlayFieldPiece(a_id);
            if (p == null)
            {
                return false;
            }
            List<int> combo = new List<int>();
            combo.Add(a_id);
            combos.Add(combo);
            return true;
        }
        /// <summary>
        /// The lookup returns a copy, so the copy with the bonus item and flag is written back to
        /// its cell for the change to take effect.
        /// </summary>
        public bool convertPieceToBonus(int a_id)
        {
            Piece p = getPlayFieldPiece(a_id);
            if (p == null)
            {
                return false;
            }

            p.item = _bonusPieceId;
            p.isBonusItem = true;
            this._playField[p.playFieldIndex] = p;

            return true;

        }

        /// <summary>
        /// Scans from the top-left, passes over any bonus piece with nothing below it, and returns
        /// -1 when no bonus piece has a piece under it.
        /// </summary>
        public int getIdPieceUnderBonus()
        {
            for (int i = 0; i < this._squareCount; i++)
            {
                Piece p = _playField[i];
                if (p != null)
                {
                    if (p.item == this._bonusPieceId)
                    {
                        // The cell one row down is width indices further; a bonus piece on the
                        // bottom row has none.
                        int arrayIndex = i + this._width;
                        p = arrayIndex < _squareCount ? _playField[arrayIndex] : null;
                        if (p != null)
                        {
                            return p.id;
                        }
                    }
                }
            }
            return -1;
        }

        /// <summary>
        /// Scans row by row and collects runs of equal items; a run of at least minComboLength ids
        /// becomes a single combo, so a run of five is one combo, not three.
        /// </summary>
        private void lookForHorizontalCombos()
        {
            List<int> matchesInRow = new List<int>();
			int lastItem = -1;
            for (int i = 0; i < _squareCount; i++)
            {
                Piece p = _playField[i];
                // A run ends at the start of each row, so runs never wrap; it also ends at an
                // empty cell, a bomb piece or a different item. Example with width 5 and row items
                // 2, 2, 2, 4: when the scan reaches the 4, the three 2s are committed.
                if (p == null || p.item == BOMBPIECE || i % _width == 0 || p.item != lastItem)
                {
                    if (matchesInRow.Count >= minComboLength)
                    {
                        combos.Add(matchesInRow);
                        addComboToRemovedPlayfieldIndex(matchesInRow);
                    }
                    matchesInRow = new List<int>();
                }
                // Only items from the constructor's item list start or extend a run; any other
                // item sets lastItem to -1, so the next piece starts fresh.
                if (p != null && _items.IndexOf(p.item) != -1)
                {
                    matchesInRow.Add(p.id);
                    lastItem = p.item;
                }
                else
                {
                    lastItem = -1;
                }
            }
            // Commits a run that reaches the board's last cell, since no later cell ends it.
            if (matchesInRow.Count >= minComboLength)
            {
                combos.Add(matchesInRow);
                addComboToRemovedPlayfieldIndex(matchesInRow);
            }
        }

        /// <summary>
        /// Records board indexes from the last id to the first.
        /// </summary>
        private void addComboToRemovedPlayfieldIndex(List<int> a_combo)
        {
            for (int i = a_combo.Count - 1; i >= 0; i--)
            {
                _playfieldIndexRemovedPieces.Add(getPlayFieldPiece(a_combo[i]).playFieldIndex);
            }
        }

        /// <summary>
        /// Walks column by column from top to bottom: the index grows by width and, once past the
        /// end, moves to the top of the next column. Example with width 3 and height 2: 0, 3, 1, 4,
        /// 2, 5.
        /// </summary>
        private void lookForVerticalCombos()
        {
            List<int> matchesInRow = new List<int>();
			int lastItem = -1;
            int indexOnField = 0;
            int i = 0;
            while (i < this._width)
            {
                Piece p = _playField[indexOnField];
                // indexOnField < width marks the top row, which ends the previous column's run.
                if (p == null || p.item == BOMBPIECE || indexOnField < this._width || p.item != lastItem)
                {
                    if (matchesInRow.Count >= minComboLength)
                    {
                        combos.Add(matchesInRow);
                        addComboToRemovedPlayfieldIndex(matchesInRow);
                    }
                    matchesInRow = new List<int>();
                }
                if (p != null && _items.IndexOf(p.item) != -1)
                {
                    matchesInRow.Add(p.id);
                    lastItem = p.item;
                }
                else
                {
                    lastItem = -1;
                }
                indexOnField += _width;
                if (indexOnField >= this._squareCount)
                {
                    i++;
                    indexOnField = i;
                }
            }

            if (matchesInRow.Count >= minComboLength)
            {
                combos.Add(matchesInRow);
                addComboToRemovedPlayfieldIndex(matchesInRow);
            }
        }


        public List<int> addedPieces
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// Returns null when the id is not on the board; y is flipped so that 0 is the bottom row,
        /// unless a_doNotInvert is set.
        /// </summary>
        public Point getPosFor(int a_pieceId, bool a_doNotInvert = false)
        {
            Piece p = getPlayFieldPiece(a_pieceId);
            if (p == null)
                return null;
            return getPosForIndex(p.playFieldIndex, a_doNotInvert);
        }
        public int getItemFor(int a_pieceId)
        {
            Piece p = getPlayFieldPiece(a_pieceId);
            if (p == null)
                return -1;

            return p.item;
        }

        /// <summary>
        /// Linear search by id that returns a copy; changes to the copy reach the board only when
        /// stored back in _playField.
        /// </summary>
        private Piece getPlayFieldPiece(int a_pieceId)
        {
            foreach (Piece p in _playField)
            {
                if (p != null && p.id == a_pieceId)
                    return p.clone();
            }
            return null;
        }

        /// <summary>
        /// Coordinates must lie inside the board; returns -1 for an empty cell.
        /// </summary>
        public int getItemAt(int a_x, int a_y)
        {
            Piece p = _playField[arrayIndex(a_x, a_y)];
            if (p == null)
                return -1;
            else
                return p.item;
        }

        /// <summary>
        /// Returns -1 for a cell outside the board or an empty cell.
        /// </summary>
        public int getPieceIdAt(int a_x, int a_y)
        {
            int index = arrayIndex(a_x, a_y);
            // a_x is checked on its own, so an x past the right edge is not taken as a cell on the
            // next row.
            if (a_x < 0 || a_x >= _width || index < 0 || index >= _playField.Length)
                return -1;

            Piece p = _playField[index];
            if (p == null)
                return -1;
            return p.id;
        }


        /// <summary>
        /// Row, counted from the top, of the first bonus piece in index order; -1 when there is
        /// none.
        /// </summary>
        public int getBonusPieceRow()
        {
            for (int i = 0; i < this._squareCount; i++)
            {
                Piece p = _playField[i];
                if (p != null)
                {
                    if (p.item == this._bonusPieceId)
                    {
                        return i / this._width;
                    }
                }
            }
            return -1;
        }
        private int arrayIndex(int a_x, int a_y)
        {
            return a_x + a_y * _width;
        }

        /// <summary>
        /// Example with width 8 and height 10, index 19: y is 2, x is 3, and the flipped y is 10 -
        /// 1 - 2 = 7.
        /// </summary>
        private Point getPosForIndex(int a_index, bool a_doNotInvert = false)
        {
            Point pos = new Point(0, 0);

            pos.y = a_index / _width;
            pos.x = a_index - pos.y * _width;

            if (!a_doNotInvert)
                pos.y = _height - 1 - pos.y;
            return pos;
        }

        /// <summary>
        /// True when both ids are on the board and their cells share an edge.
        /// </summary>
        public bool areSwappable(int a_id1, int a_id2)
        {
            int arrayIndex1;
            int arrayIndex2;
            try
            {
                arrayIndex1 = getArrayIndex(a_id1);
                arrayIndex2 = getArrayIndex(a_id2);
            }
            catch (Exception)
            {
                return false; //we apperently have bad pieces, so lets not check for what we cannot see
            }
            // Left neighbour, unless index1 begins a row: with width 8, index 8 - 1 = 7 is the end
            // of the row above, and 8 % 8 == 0 rejects it.
            if (arrayIndex1 - 1 == arrayIndex2 && arrayIndex1 % _width != 0)
            {
                return true;
            }

            // Right neighbour, unless index2 begins the next row.
            if (arrayIndex1 + 1 == arrayIndex2 && arrayIndex2 % _width != 0)
            {
                return true;
            }

            // Directly above or below.
            if (arrayIndex1 - _width == arrayIndex2 || arrayIndex1 + _width == arrayIndex2)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Throws ArgumentException for an id not on the board, which areSwappable turns into
        /// false.
        /// </summary>
        private int getArrayIndex(int a_id)
        {
            foreach (Piece p in _playField)
            {
                if (p != null && p.id == a_id)
                    return p.playFieldIndex;
            }
            throw new ArgumentException("No piece " + a_id + " on the board");
        }

        /// <summary>
        /// Swaps the pieces, then rebuilds combos; if there is no combo, the swap is undone and it
        /// returns false. On success combos stays filled for clearCombos.
        /// </summary>
        public bool swap(int a_piece1Id, int a_piece2Id)
        {
            swapPlaces(a_piece1Id, a_piece2Id);

            lookForCombos();

            if (combos.Count == 0)
            {
                swapPlaces(a_piece1Id, a_piece2Id);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Does nothing if either id is missing; otherwise copies are stored with their indexes
        /// exchanged, which keeps playFieldIndex in step with the cells.
        /// </summary>
        public void swapPlaces(int a_piece1Id, int a_piece2Id)
        {

            Piece p1 = getPlayFieldPiece(a_piece1Id);
            Piece p2 = getPlayFieldPiece(a_piece2Id);
            if (p1 == null || p2 == null)
            {
                return;
            }

            p1 = p1.clone();
            p2 = p2.clone();
            int index2 = p2.playFieldIndex;
            int index1 = p1.playFieldIndex;
            _playField[index2] = null;
            _playField[index1] = null;
            _playField[index2] = p1;
            _playField[index1] = p2;
            p1.playFieldIndex = index2;
            p2.playFieldIndex = index1;
        }
        /// <summary>
        /// Index-based swap used by the move search; calling it twice on the same pair restores the
        /// layout. Does nothing if either cell is empty.
        /// </summary>
        private void swapPlacesAt(int a_index1, int a_index2)
        {
            Piece p1 = _playField[a_index1];
            Piece p2 = _playField[a_index2];
            if (p1 == null || p2 == null)
            {
                return;
            }

            p1 = p1.clone();
            p2 = p2.clone();
            int index2 = p2.playFieldIndex;
            int index1 = p1.playFieldIndex;
            _playField[index2] = null;
            _playField[index1] = null;
            _playField[index2] = p1;
            _playField[index1] = p2;
            p1.playFieldIndex = index2;
            p2.playFieldIndex = index1;
        }

        /// <summary>
        /// For each of the a_count removals, it tries random cells until it hits one that holds a
        /// non-bonus piece, empties that cell and records the id in deletePieces.
        /// </summary>
        public void removeRandomPieces(int a_count)
        {
            for (int i = 0; i < a_count; i++)
            {
                bool found = false;
                while (found == false)
                {
                    int randomIndex = UnityEngine.Random.Range(0, _squareCount);
					Piece p = _playField[randomIndex];
					if (p != null && p.item != _bonusPieceId)
					{
						deletePieces.Add(p.id);
						_playField[randomIndex] = null;
						found = true;
					}
                }
            }
        }
        /// <summary>
        /// Empties each non-bonus cell of the bottom row, the row that pieces fall toward, and
        /// records the removed ids.
        /// </summary>
        public void removeBottomPieces()
        {

            for (int i = 0; i < this._width; i++)
            {             
                // An empty cell gives -1, which the lookup below turns into null because no piece
                // has id -1.
                int pieceId = getPieceIdAt(i,this._height -1);
                Piece p = this.getPlayFieldPiece(pieceId);
                if (p != null && p.item != _bonusPieceId)
                {
                    this.deletePieces.Add(p.id);
                    this._playField[p.playFieldIndex] = null;

                }
            }
        }

        /// <summary>
        /// Rebuilds combos; passing false for a_testForBonus skips treating a bottom-row bonus
        /// piece as a combo.
        /// </summary>
        public void check(bool a_testForBonus = true)
        {
            lookForCombos(a_testForBonus);
        }

        /// <summary>
        /// Returns ids of pieces that would make a combo by swapping with their right or lower
        /// neighbour, testing horizontal pairs first. With a_returnOnlyFirst it stops at the first
        /// one found. Every test rebuilds combos, so pending combos are lost.
        /// </summary>
        public List<int> possibleMoves(bool a_returnOnlyFirst = false)
        {
            List<int> lookForHorizontal = testForHorizontalCombos(a_returnOnlyFirst);
            if (lookForHorizontal.Count > 0 && a_returnOnlyFirst == true)
                return lookForHorizontal;
            List<int> lookForVertical = testForVerticalCombos(a_returnOnlyFirst);
            lookForHorizontal.AddRange(lookForVertical);
            return lookForHorizontal;

        }

        /// <summary>
        /// For each horizontally adjacent pair, it swaps, looks for combos and swaps back; if any
        /// combo exists, it records whichever piece of the pair has the first matching combo's
        /// item.
        /// </summary>
        private List<int> testForHorizontalCombos(bool a_returnOnlyFirst)
        {
            List<int> idsToSwap = new List<int>();
            for (int i = 0; i < _squareCount; i++)
            {
                // Skips the last column, whose right neighbour would be the first cell of the next
                // row.
                if ((i + 1) % _width == 0)
                {
                    continue;
                }
                swapPlacesAt(i, i + 1);
                lookForCombos();
                swapPlacesAt(i, i + 1);
                // combos still describes the swapped layout, although it is read after the pieces
                // are put back.
                if (combos.Count > 0)
                {
                    foreach (List<int> combo in combos)
                    {
                        if (getPlayFieldPiece(combo[0]).item == _playField[i].item)
                        {
                            try
                            {
                                idsToSwap.Add(_playField[i].id);
                            }
                            catch (Exception)
                            {
                            }
                            if (a_returnOnlyFirst)
                            {
                                return idsToSwap;
                            }
                            // Records at most one id per pair, and the scan moves on to the next
                            // pair.
                            break;
                        }
                        else if (getPlayFieldPiece(combo[0]).item == _playField[i + 1].item)
                        {
                            try
                            {
                                idsToSwap.Add(_playField[i + 1].id);
                            }
                            catch (Exception)
                            {
                            }
                            if (a_returnOnlyFirst)
                            {
                                return idsToSwap;
                            }
                            break;
                        }
                    }
                }
            }
            return idsToSwap;
        }

        /// <summary>
        /// Runs the same test for vertical pairs, walking each column from top to bottom; once a
        /// move is found in a column, the rest of that column is skipped.
        /// </summary>
        private List<int> testForVerticalCombos(bool a_returnOnlyFirst)
        {
            List<int> idsToSwap = new List<int>();
            for (int i = 0; i < this._width; i++)
            {
                int k = i;
                while (k + _width < _squareCount)
                {
                    swapPlacesAt(k, k + _width);
                    lookForCombos();
                    swapPlacesAt(k, k + _width);
                    if (combos.Count > 0)
                    {
                        bool moveFound = false;
                        foreach (List<int> combo in combos)
                        {
                            if (_playField[k] != null && getPlayFieldPiece(combo[0]).item == _playField[k].item)
                            {
                                try
                                {
                                    idsToSwap.Add(_playField[k].id);
                                }
                                catch (Exception)
                                {
                                }
                                if (a_returnOnlyFirst)
                                {
                                    return idsToSwap;
                                }
                                moveFound = true;
                                break;
                            }
                            else if (_playField[k + _width] != null && getPlayFieldPiece(combo[0]).item == _playField[k + _width].item)
                            {
                                try
                                {
                                    idsToSwap.Add(_playField[k + _width].id);
                                }
                                catch (Exception)
                                {
                                }
                                if (a_returnOnlyFirst)
                                {
                                    return idsToSwap;
                                }
                                moveFound = true;
                                break;
                            }
                        }
                        if (moveFound)
                        {
                            break;
                        }
                    }
                    k += _width;
                }
            }
            return idsToSwap;
        }

        /// <summary>
        /// Post-increment, so the first id handed out is 0.
        /// </summary>
        private int getNextId()
        {
            return _itemIdCounter++;
        }

        /// <summary>
        /// Builds one text line per row, prefixed with the row number, showing each piece's item id
        /// and '.' for an empty cell.
        /// </summary>
        public void traceMe()
        {
            string output = "";
            int line = 0;
            output = line + " :";
            line++;
            for (int i = 0; i < _squareCount; i++)
            {
                if (i % _width == 0 && i != 0)
                {
                    output = line + " :";
                    line++;
                }

                Piece p = _playField[i];

                if (p == null)
                {
                    output += ".";
                }
                else
                {
                    output += p.item;
                }
            }
        }

        public bool useBonusPiece
        {
            get { return _useBonusPiece; }
            set { _useBonusPiece = value; }
        }

        public int bonusPieceId
        {
            get { return _bonusPieceId; }
        }

        public void dispose()
        {

        }

        /// <summary>
        /// Searches from the last cell and replaces the first match with a copy that carries
        /// a_item; nothing happens if the id is absent.
        /// </summary>
        public void changePieceItem(int a_id, int a_item)
        {
            for (int i = _playField.Length - 1; i >= 0; i--)
            {
                Piece p = _playField[i];
                if (p != null && p.id == a_id)
                {
                    Piece changed = p.clone();
                    changed.item = a_item;
                    _playField[i] = changed;
                    
                    return;
                }
            }
        }

        /// <summary>
        /// Clears the bomb's row and column of pieces whose item is in the item list and differs
        /// from a_bombItem, and records them in deletePieces. Other pieces with a_bombItem are
        /// queued in explodingBombs and stay on the board. The bomb itself is removed last.
        /// </summary>
        public void bomb(int a_bombId, int a_bombItem)
        {
            // Uses the unflipped row so that it matches the array's y.
            Point pos = getPosFor(a_bombId, true);
            if (pos == null)
            {
                return;
            }
            for (int i = 0; i < _width; i++)
            {
                // An empty cell gives -1 and so a null piece, which both checks skip.
                Piece piece = getPlayFieldPiece(getPieceIdAt(i, pos.y));
                if (piece != null && _items.IndexOf(piece.item) != -1 && piece.item != a_bombItem)
                {
                    deletePieces.Add(piece.id);
                    _playField[piece.playFieldIndex] = null;
                }
                if (piece != null && piece.item == a_bombItem && piece.id != a_bombId)
                {
                    explodingBombs.Add(piece.id);
                }
            }
            for (int i = 0; i < _height; i++)
            {
                Piece piece = getPlayFieldPiece(getPieceIdAt(pos.x, i));
                if (piece != null && _items.IndexOf(piece.item) != -1 && piece.item != a_bombItem)
                {
                    deletePieces.Add(piece.id);
                    _playField[piece.playFieldIndex] = null;
                }
                if (piece != null && piece.item == a_bombItem && piece.id != a_bombId)
                {
                    explodingBombs.Add(piece.id);
                }
            }
            deletePieces.Add(a_bombId);
            Piece bombPiece = getPlayFieldPiece(a_bombId);
            this._playField[bombPiece.playFieldIndex] = null;
        }

    }
}
