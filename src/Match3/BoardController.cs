/*
 * Drives a match-3 board. It sizes the grid to the space between two scene markers and keeps a
 * Match3Logic model of piece ids, items and positions, pairing each id with a MonsterController in
 * _pieces for display. Touch input selects and swaps pieces or fires bombs, and each move costs a
 * step. GemReady is a state machine that advances once BusyCounter is not positive: it checks
 * combos, removes them, lets pieces fall, adds new ones and repeats until the board settles.
 * Update ends the round when steps run out, offering a retry unless every target is done.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using System;
using TMPro;

namespace Match3
{
    public class BoardController : MonoBehaviour
    {
        /// <summary>
        /// Phase that GemReady acts on next: ready accepts input, checkcombos looks for matches,
        /// movepieces lets pieces fall and refill.
        /// </summary>
        private enum BoardState
        {
            init,
            ready,
            checkcombos,
            movepieces
        }

        /// <summary>
        /// Sprite set for one item kind; MonsterSprites is indexed by item id.
        /// </summary>
        [System.Serializable]
        public struct Sprites
        {
            public Sprite normal;
            public Sprite selected;
            public Sprite combined;
            public Sprite prize;
        }
        /// <summary>
        /// Read by GemReady and gemTapped, which act only when it is zero or below. initLogic
        /// resets it because a static keeps its value across scene loads.
        /// </summary>
        internal static int BusyCounter;
        /// <summary>
        /// Index of the chest target, which hasTreasure reads.
        /// </summary>
        public const int KEYPIECE = 6;

        /// <summary>
        /// World units per cell; it sets both the row count and the background size.
        /// </summary>
        public const float TILE_SIZE = 0.64f;

        public FionaPopup FionaPopup;
        public Match3RetryPopup RetryPopup;
        public GameOver GameOver;

        [SerializeField] private GameObject UpperSceneLimit;
        [SerializeField] private GameObject LowerSceneLimit;

        public SpriteRenderer BackgroundSpriteRenderer;
        public Camera GameCamera;

        public GameObject GemPrefab;

        public Sprites[] MonsterSprites;
        public Sprites ChestSprites;

        public MonsterTarget[] Targets;
        private int _rows;
        private float _bottomRowY;
        private float _spacing;
        private float _offset;
        /// <summary>
        /// Columns are fixed at 8; rows come from the available height.
        /// </summary>
        private int _columns = 8;
        private MonsterController _selectedGem1;
        private MonsterController _selectedGem2;
        private BoardController.BoardState state;
        private Dictionary<int, MonsterController> _pieces;        
        /// <summary>
        /// True from a swap until a combo uses a swapped piece. While it stays true, a pass that
        /// finds no combo makes GemReady swap the pieces back.
        /// </summary>
        private bool _isSwapMade;
        private Rect _availableSpace;
        private Match3Logic _logic;
        /// <summary>
        /// Spawn weights by item id. Ids 3 to 5 start disabled and are enabled one at a time by
        /// addItemWeight. The last entry (Match3Logic.BOMBPIECE) is never raised there.
        /// </summary>
        private int[] _itemWeights = new int[] {5, 5, 5, 0, 0, 0, 1, 0 };
        /// <summary>
        /// Coin reward per target index; targets past the sixth get 0.
        /// </summary>
        private int[] _coinRewards = new int[] { 20, 20, 20, 50, 100, 200 };
        /// <summary>
        /// Reset whenever a combo or bomb fires; Update waits for 2 quiet seconds before ending the
        /// round.
        /// </summary>
        private float _timeSinceLastCombo;
        /// <summary>
        /// Starts true so that no input is read and the round cannot end before onStart runs.
        /// </summary>
        private bool _gamePaused = true;
        private int _stepCounter;
        public TextMeshProUGUI Description;
        public TextMeshProUGUI StepCounter;
        /// <summary>
        /// Counts every assignment to stepCounter, including the starting 30 and a retry's 15.
        /// </summary>
        private int _internalStepCounter = 0;
        /// <summary>
        /// Frame rate that ExitGame restores.
        /// </summary>
        private int _oldTargetFrameRate;
        private int _retriesUsed;

		/// <summary>
		/// The setup order is required. Rows need the available space, the background size and
		/// Match3Logic both need rows, spacing needs the background size, and addPieces needs both
		/// the logic and the spacing.
		/// </summary>
		private void Start()
        {
            _oldTargetFrameRate = Application.targetFrameRate;
            Application.targetFrameRate = 60;
            Inst = this;
            string[] p = new string[] {"" + MonsterTarget.keys_needed };
            Description.text = Translations.translate("match3_description", p);
            CoreGameData.CurrentScene = -5;
            initTargets();
            calcAvailableSpace();
            calcRowsValue();
            setBackGroundSize();
            initLogic();
            setupUI();
            addPieces(true);
            // This first assignment already counts toward the every-fifth-assignment weight
            // increase.
            stepCounter = 30;
            FionaPopup.Init(isTransition: false);
            if (Storage.hasTutorialBeenShown("match3_tutorial"))
            {
                onStart();
            }
            else 
            {
                TutorialPopup.Inst.show("match3_tutorial", onStart, true, p);
            }
            PlayerPrefs.SetInt("LastDig", Storage.ScenesStarted);
        }

        void onStart() 
        {
            _gamePaused = false;
        }

        private void Update()
        {
            _timeSinceLastCombo += Time.deltaTime;
            testInput();
            // The round ends only when no piece is busy, no steps are left, the board is settled
            // and 2 seconds have passed since the last combo. Setting _gamePaused first makes this
            // branch run only once.
            if (BusyCounter == 0 &&
                _stepCounter == 0 &&
                state == BoardState.ready &&
                _timeSinceLastCombo > 2f &&
                !_gamePaused) 
            {
                if (!allTargetsDone)
                {
                    _gamePaused = true;
                    RetryPopup.Init(hasTreasure, OnCloseRetryPopup, onRetry);
                }
                else
                {
                    _gamePaused = true;
                    GameOver.Init(true, ExitGame, "game_over", _retriesUsed);
                }
            }
        }

        private void onRetry()
        {
            _retriesUsed++;
            // A retry gives 15 more moves and resumes input.
            stepCounter = 15;
            _gamePaused = false;
        }

        public void OnCloseFromUI()
        {
            GameOver.Init(hasTreasure, ExitGame, "user_cancel", _retriesUsed);
        }

        public void OnCloseRetryPopup()
        {
            GameOver.Init(hasTreasure, ExitGame, "game_over", _retriesUsed);
        }

        public void GemReady()
        {
            // A negative count is clamped back to zero before the phase runs.
            if (BusyCounter <= 0)
            {
                BusyCounter = Mathf.Max(BusyCounter, 0);
                switch(state)
                {
                    case BoardState.init:
                        testGameOver();
                        break;
                    case BoardState.movepieces:
                        // move returns false once nothing can fall, which means the board has
                        // settled.
                        bool pieceMoved = _logic.move();
                        if (!pieceMoved)
                        {
                            state = BoardState.ready;
                            testGameOver();
                            break;
                        }
                        // Moved pieces animate first, then new ones drop in, and the next pass
                        // checks for combos formed by the fall.
                        movePieces();
                        addPieces(true);
                        testGameOver();
                        state = BoardState.checkcombos;
                        break;
                    case BoardState.checkcombos:
                        _logic.check();
                        if (_logic.combos.Count > 0)
                        {
                            removeCombos();
                            break;
                        }
                        else
                        {
                            // A swap that made no match is reversed; swapBack sets movepieces so
                            // the pieces animate back to their cells.
                            if (_isSwapMade)
                            {
                                swapBack();
                                deselectAllPieces();
                            }
                            else
                            {
                                state = BoardState.ready;
                            }
                            testGameOver();
                        }
                        break;
                }
            }
        }

        private void deselectAllPieces()
        {
            if (_selectedGem1 != null)
            {
                _selectedGem1.Deselect();
                _selectedGem1 = null;
            }
            if (_selectedGem2 != null)
            {
                _selectedGem2.Deselect();
                _selectedGem2 = null;
            }
        }

        /// <summary>
        /// A combo of four or more leaves one piece behind as a bomb (Match3Logic.BOMBPIECE). The
        /// swapped piece is preferred, otherwise the first id in the combo not already picked. All
        /// other pieces animate out in a staggered order.
        /// </summary>
        private void removeCombos()
        {
            int totalCombos = _logic.combos.Count;
            float delay = 0.01f;
            List<List<int>> combos = _logic.combos;
            List<int> prizeCombos = new List<int>();
            foreach (List<int> combo in combos)
            {
                if (combo.Count < 4)
                {
                    continue;
                }
                else if (_selectedGem1 != null &&
                    combo.IndexOf(_selectedGem1.ID) != -1)
                {
                    // When a swapped piece sits in both a row combo and a column combo, this check
                    // keeps a single bomb for both.
                    if (prizeCombos.IndexOf(_selectedGem1.ID) == -1)
                    {
                        prizeCombos.Add(_selectedGem1.ID);
                    }
                }
                else if (_selectedGem2 != null &&
                    combo.IndexOf(_selectedGem2.ID) != -1)
                {
                    if (prizeCombos.IndexOf(_selectedGem2.ID) == -1)
                    {
                        prizeCombos.Add(_selectedGem2.ID);
                    }
                }
                else 
                {
                    foreach (int id in combo)
                    {
                        if (prizeCombos.IndexOf(id) == -1)
                        {
                            prizeCombos.Add(id);
                            break;
                        }
                    }
                }
            }
            // comboScore rises across combos. The first piece removed in the first combo carries
            // 1, the first in the second combo carries 2, and so on; all other pieces carry 0.
            int comboScore = 1;
            bool scoreGiven = false;
            foreach (List<int> combo in combos)
            {
                scoreGiven = false;
                _timeSinceLastCombo = 0;
                float timeBetweenRemovals = 0.1f;
                float delayTemp = delay;
                // Each combo starts 0.1s after the previous one and its pieces follow 0.1s apart;
                // for example, the second combo's pieces go at 0.11, 0.21 and 0.31s.
                delay += 0.1f;
                foreach(int id in combo)
                {
                    MonsterController pieceToBeRemoved = getPiece(id);
                    if (pieceToBeRemoved != null)
                    {
                        if (prizeCombos.IndexOf(id) == -1)
                        {
                            if (pieceToBeRemoved == _selectedGem1 ||
                                pieceToBeRemoved == _selectedGem2)
                            {
                                // A swapped piece inside a combo means the swap counted, so it is
                                // not reverted afterwards.
                                if (_isSwapMade)
                                {
                                    _isSwapMade = false;
                                    deselectAllPieces();
                                }
                            }
                            if (!scoreGiven)
                            {
                                pieceToBeRemoved.Remove(delayTemp, false, comboScore);
                                comboScore++;
                                scoreGiven = true;
                            }
                            else pieceToBeRemoved.Remove(delayTemp, false, 0);
                            delayTemp += timeBetweenRemovals;
                        }
                        else if (prizeCombos.IndexOf(id) != -1)
                        {
                            // The bomb cell stays on the board with its item changed in both the
                            // view and the model.
                            pieceToBeRemoved.ChangeToBomb(Match3Logic.BOMBPIECE);
                            _logic.changePieceItem(pieceToBeRemoved.ID, Match3Logic.BOMBPIECE);
                            deselectAllPieces();
                            _isSwapMade = false;
                        }
                    }
                }
            }
            // A swap still flagged here matched nothing through its own pieces, so it is reversed.
            if (_isSwapMade)
            {
                swapBack();
            }
            _logic.clearCombos(prizeCombos);
            state = BoardState.movepieces;
        }

        private void swap()
        {
            _isSwapMade = true;
            // Targets are read before swapPlaces, so each piece moves to the other's old cell.
            // swapBack reads them after the model is already swapped, so each piece returns to its
            // own start.
            _selectedGem1.SwapTo(
                playfieldPositionToWorldPosition(_logic.getPosFor(_selectedGem2.ID))
            );
            _selectedGem2.SwapTo(
                playfieldPositionToWorldPosition(_logic.getPosFor(_selectedGem1.ID))
            );
            _logic.swapPlaces(_selectedGem1.ID, _selectedGem2.ID);
            state = BoardState.checkcombos;
        }

        private void swapBack()
        {
            _isSwapMade = false;
            _selectedGem1.SwapTo(
                playfieldPositionToWorldPosition(_logic.getPosFor(_selectedGem2.ID))
            );
            _selectedGem2.SwapTo(
                playfieldPositionToWorldPosition(_logic.getPosFor(_selectedGem1.ID))
            );
            _logic.swapPlaces(_selectedGem1.ID, _selectedGem2.ID);
            state = BoardState.movepieces;
        }
        
        private void movePieces()
        {
            foreach (int id in _logic.movedPieces)
            {
                MonsterController piece = getPiece(id);
                if (piece != null)
                {
                    Point pos = _logic.getPosFor(id);
                    // falling is set only for pieces whose new row is _rows - 1; only y is passed,
                    // since pieces move within their column.
                    bool falling = pos.y == _rows - 1;
                    Vector2 position = playfieldPositionToWorldPosition(pos);
                    piece.MoveTo(position.y, 0, falling);
                }
                else
                {
                    Debug.Log("movePieces, piece" + id + "not found");
                }
            }
        }

        private MonsterController getPiece(int a_id) 
        {
            if (_pieces.ContainsKey(a_id))
            {
                return _pieces[a_id];
            }
            return null;
        }

        private void addItemWeight()
        {
            // Turns on only the first zero weight per call, setting it to 5, and rebuilds the
            // model's list from a copy. Once indexes 3 to 5 are on, further calls change nothing.
            for (int i = 0; i < _itemWeights.Length-1; i++)
            {
                if (_itemWeights[i] == 0)
                {
                    _itemWeights[i] = 5;
                    _logic.createWeightedItemList(new List<int>(_itemWeights));
                    Debug.Log("ITEM WEIGHTS ------------------ ");
                    Debug.Log(_itemWeights);
                    return;
                }
            }
            
        }

        private void testGameOver()
        {
            //This should do nothing
        }

        private void testInput()
        {
            if (_stepCounter == 0) 
            {
                return;
            }
            if (_gamePaused) 
            {
                return;
            }
            // Only single-finger touches count; touches with two or more fingers are ignored.
            if (Input.touches.Length != 1)
            {
                return;
            }
            Touch t_Touch = Input.touches[0];
            switch (t_Touch.phase)
            {
                case TouchPhase.Began:
                    MonsterController gem = getGemControllerAtPosition(t_Touch.position);
                    gemTapped(gem);
                    break;
                // Dragging from the selected piece onto another one acts like tapping it, which
                // swaps neighbours. Dragging is ignored while a swap is in flight or nothing is
                // selected.
                case TouchPhase.Moved:
                    if (_isSwapMade || _selectedGem1 == null)
                    {
                        return;
                    }
                    gem = getGemControllerAtPosition(t_Touch.position);
                    if (_selectedGem1 != gem)
                    {
                        gemTapped(gem);
                    }
                    break;
                default:
                    break;
            }
        }

        private void gemTapped(MonsterController a_gem)
        {
            // A tap counts only while no piece is moving, so no swap or bomb starts mid-sequence.
            if (a_gem != null &&
                !a_gem.IsBusy && BusyCounter == 0)
            {
                // Tapping a bomb fires it at once and costs a step, whatever is currently
                // selected.
                if (_logic.getItemFor(a_gem.ID) == Match3Logic.BOMBPIECE)
                {
                    explodeBomb(a_gem.ID);
                    stepCounter--;
                    return;
                }
                if (_selectedGem1 == null)
                {
                    a_gem.Select();
                    _selectedGem1 = a_gem;
                }
                else if (_selectedGem1 == a_gem)
                {
                    deselectAllPieces();
                }
                else if (_logic.areSwappable(_selectedGem1.ID, a_gem.ID))
                {
                    _selectedGem2 = a_gem;
                    stepCounter--;
                    swap();
                }
                else
                {
                    _selectedGem1.Deselect();
                    _selectedGem1 = a_gem;
                    a_gem.Select();
                }
            }
        }

        private void explodeBomb(int a_id)
        {
            // Each bomb in a chain resets the quiet timer, so the round cannot end in the middle
            // of a chain.
            _timeSinceLastCombo = 0;
            _logic.bomb(a_id, Match3Logic.BOMBPIECE);
            removeDeleted(a_id);
            // explodingBombs holds bombs caught in the blast. They go off one after another 0.3s
            // apart, and only after the last one does the board fall and refill.
            if (_logic.explodingBombs.Count == 0)
            {
                state = BoardState.movepieces;
                GemReady();
            } 
            else 
            {
                int nextBomb = _logic.explodingBombs[0];
                _logic.explodingBombs.RemoveAt(0);
                DOVirtual.DelayedCall(0.3f, () => explodeBomb(nextBomb));
            }
        }

        private bool removeDeleted(int a_bombId)
        {
            bool pieceRemoved = false;
            float delay = 0.3f;
            while (_logic.deletePieces.Count > 0)
            {
                int id = _logic.deletePieces[0];
                _logic.deletePieces.RemoveAt(0);
                MonsterController pieceToRemove = getPiece(id);
                if (pieceToRemove != null)
                {
                    // The bomb itself vanishes at once; the cells it hits go after 0.3s.
                    if (pieceToRemove.ID == a_bombId)
                    {
                        pieceToRemove.Remove(0, false, 0);
                    }
                    else
                    {
                        pieceToRemove.Remove(delay, false, 0);
                    }                    
                    pieceRemoved = true;
                }
            }
            return pieceRemoved;
        }

        private MonsterController getGemControllerAtPosition(Vector2 a_pos)
        {
            // The column counts spacing-wide cells from the background's left edge, since the
            // background is centred on x 0. The row counts them downward from the background's top
            // edge.
            Vector2 touchPos = GameCamera.ScreenToWorldPoint(a_pos);
            Point t_Pos = new Point(0, 0);
            t_Pos.x = Mathf.FloorToInt((touchPos.x + BackgroundSpriteRenderer.size.x / 2) / _spacing);
            t_Pos.y = Mathf.FloorToInt(-(touchPos.y - (BackgroundSpriteRenderer.size.y / 2 + BackgroundSpriteRenderer.transform.position.y)) / _spacing);
            
            return GemAt(t_Pos);
        }

        private void initLogic() 
        {
            _logic = new Match3Logic(_columns, _rows, 
                new List<int>() { 0, 1, 2, 3, 4, 5, 6, 7}, 
                new List<int>(_itemWeights));
            _logic.useBonusPiece = false;
            _pieces = new Dictionary<int, MonsterController>();
            BusyCounter = 0;
        }

        private void addPieces(bool a_falling)
        {
            Point t_Pos;
            float t_Delay = 0.0f;
            // topRow ends as the smallest row index among the new pieces, or _rows when there are
            // none.
            int topRow = _rows;
            foreach (int id in _logic.newPieces)
            {
                int row = _logic.getPosFor(id).y;
                if (row < topRow)
                {
                    topRow = row;
                }
            }
            foreach (int id in _logic.newPieces)
            {
                t_Pos = _logic.getPosFor(id);
                int item = _logic.getItemFor(id);
                Vector2 pos = playfieldPositionToWorldPosition(t_Pos);
                float x = pos.x;
                float y1 = pos.y;
                float y2 = y1;
                // Example: with _rows 9 and spacing 0.64, new pieces in rows 7 and 8 give y2 of (4
                // + 1 + 0) × 0.64 = 3.2 and (4 + 1 + 1) × 0.64 = 3.84. _rows / 2 uses integer
                // division, and each piece keeps its row distance from topRow.
                if (a_falling)
                {
                    //position where setfall
                    y2 = (_rows / 2 + 1 + (t_Pos.y - topRow)) * _spacing;
                }
                MonsterController t_NewController = addPiece();
                t_NewController.ID = id;
                _pieces[id] = t_NewController;
                //the x and y are passed to the piece and it's set according to them
                t_NewController.Init(t_Delay, x, y1, y2, item, MonsterSprites[item]);
                // Each piece starts up to 0.01s after the one before, and the delays add up along
                // the list.
                t_Delay += UnityEngine.Random.value * 0.01f;
            }
        }

        int stepCounter 
        {
            get 
            {
                return _stepCounter;
            }
            // Every assignment, not just a move, updates the label with a small pop and counts
            // toward addItemWeight. With the starting 30 as the first assignment, the fourth move
            // is the fifth assignment and enables the next item.
            set 
            {
                _stepCounter = value;
                StepCounter.text = "" + _stepCounter;
                StepCounter.transform.localScale = new Vector2(0.7f, 0.7f);
                StepCounter.DOScale(1f, 0.2f);
                _internalStepCounter++;
                if (_internalStepCounter % 5 == 0) 
                {
                    addItemWeight();
                }
            }
        }

        /// <summary>
        /// Row 0 sits at _bottomRowY and column 0 at _offset, with cells _spacing apart. For
        /// example, column 2 with spacing 0.64 and offset -2.24 gives x -0.96.
        /// </summary>
        private Vector2 playfieldPositionToWorldPosition(Point a_playfieldPos)
        {
            return new Vector2()
            {
                x = _offset + a_playfieldPos.x * _spacing,
                y = _bottomRowY + a_playfieldPos.y * _spacing
            };
        }

        private MonsterController addPiece()
        {
            GameObject t_Go = Instantiate(GemPrefab, transform);
            return t_Go.GetComponent<MonsterController>();
        }

        private MonsterController GemAt(Point a_pos)
        {
            // Returns null when the model's id for that cell has no view piece.
            int t_id = _logic.getPieceIdAt(a_pos.x, a_pos.y);
            if (_pieces.ContainsKey(t_id))
            {
                return _pieces[t_id];
            }
            return null;
        }

        private void calcAvailableSpace()
        {
            // The markers' positions are treated as screen points and converted to world y. The
            // markers are destroyed afterwards, so this can run only once.
            float fromY = Camera.main.ScreenToWorldPoint(LowerSceneLimit.transform.position).y;
            float toY = Camera.main.ScreenToWorldPoint(UpperSceneLimit.transform.position).y;
            float height = toY - fromY;

            float cameraHeight = Camera.main.orthographicSize * 2f;
            // Width follows the screen aspect: orthographicSize 5 on a 1080×1920 screen gives
            // height 10 and width 5.625.
            float cameraWidth = cameraHeight / Screen.height * Screen.width;

            // The rect's y is the upper limit; setBackGroundSize relies on that.
            _availableSpace = new Rect(new Vector2(0, toY), new Vector2(cameraWidth, height));

            Destroy(UpperSceneLimit);
            Destroy(LowerSceneLimit);
        }

        private void calcRowsValue()
        {
            // Example: 6.0 world units of height gives floor(6.0 / 0.64) = 9 rows.
            _rows = Mathf.FloorToInt(_availableSpace.height / TILE_SIZE);
        }

        private void setBackGroundSize() 
        {
            Vector2 size = BackgroundSpriteRenderer.size;
            size.x = _columns * TILE_SIZE;
            size.y = _rows * TILE_SIZE;
            BackgroundSpriteRenderer.size = size;
            // center.y - height equals toY - height / 2, the midpoint between the two markers, so
            // the background is centred between them.
            BackgroundSpriteRenderer.transform.position = new Vector3(0,
                _availableSpace.center.y - _availableSpace.height, 
                BackgroundSpriteRenderer.transform.position.z
                );

            // 0.32 is half of TILE_SIZE, so this is the centre of the bottom row.
            _bottomRowY = BackgroundSpriteRenderer.transform.position.y - (BackgroundSpriteRenderer.size.y * 0.5f) + 0.32f;
        }

        private void setupUI()
        {
            // The background is _columns tiles wide, so spacing equals TILE_SIZE.
            _spacing = BackgroundSpriteRenderer.size.x / _columns;
            // _offset is the centre of the leftmost column: with 8 columns, -5.12 / 2 + 0.32 =
            // -2.24.
            _offset = -BackgroundSpriteRenderer.size.x / 2 + _spacing / 2;
        }

        void initTargets() 
        {
            for (int i = 0; i < Targets.Length; i++)
            {
                int coinReward = 0;
                if (i < _coinRewards.Length) 
                {
                    coinReward = _coinRewards[i];
                }
                // Target i uses the sprite of item i, so Targets must not be longer than
                // MonsterSprites.
                Targets[i].Init(MonsterSprites[i], i, coinReward);
            }
        }

        bool allTargetsDone
        {
            get 
            {
                // An empty Targets array counts as all done.
                foreach (MonsterTarget target in Targets)
                {
                    if (!target.IsDone)
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        bool hasTreasure
        {
            get 
            {
                return Targets[KEYPIECE].IsDone;
            }
        }

        public static BoardController Inst = null;

        public void ExitGame()
        {
            // The chest is granted whenever the KEYPIECE target is done, whether or not the other
            // targets are.
            if (hasTreasure)
            {
                Debug.Log("rewardOnLoadMap is SET");
                SceneController.rewardOnLoadMap = "item:treasure_chest";
                TreasureChestReward.Type = TreasureChestReward.RewardType.Match3Game;
            }
            // Restores the frame rate that Start replaced with 60.
            Application.targetFrameRate = _oldTargetFrameRate;
            SceneManager.LoadScene("map");
        }
    }
}
