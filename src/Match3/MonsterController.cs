/*
 * Drives one board piece through falling, swapping, selection and removal, animated with DOTween.
 * Every movement tween goes through setBusy and setReady, which raise and lower the shared
 * BoardController.BusyCounter at most once per piece and call GemReady whenever the piece settles.
 * Removal either destroys the piece at once (forced) or, after a delay, flies it along a curve to
 * the MonsterTarget for its type. That target counts the piece, and then the piece is destroyed.
 * Bombs ignore selection and play explosion particles before flying.
 */
namespace Match3
{
	using UnityEngine;
	using DG.Tweening;

	public class MonsterController : MonoBehaviour {
		public ParticleSystem Fuse;
		public ParticleSystem Intro;
		public ParticleSystem Explosion;
		
		internal int ID;
		
		/// <summary>
		/// True while a tween counted in BoardController.BusyCounter is running for this piece.
		/// </summary>
		internal bool IsBusy;
		internal bool IsSelected;
		/// <summary>
		/// Set once by Remove, so any later Remove call is ignored.
		/// </summary>
		bool IsBeingDestroyed;

		Bezier _bezier;
		float _t;

		int _type;
		
		SpriteRenderer spriteRenderer;
		BoardController.Sprites _itemSprite;

		Tween _shakeTween;
		/// <summary>
		/// Rest position of the child sprite, restored after each shake.
		/// </summary>
		Vector3 _spritePos;

		bool _isBomb;
		
		/// <summary>
		/// X is placed at once, but Y starts at a_startY. When the target row differs, the piece
		/// falls there after a_delay. Otherwise it is never marked busy.
		/// </summary>
		public void Init (float a_delay, float a_targetX, float a_targetY, float a_startY, int a_type, BoardController.Sprites a_itemSprite) {
			_type = a_type;
			X = a_targetX;
			Y = a_startY;
			
			_itemSprite = a_itemSprite;
			
			spriteRenderer = GetComponentInChildren<SpriteRenderer> ();
			_spritePos = spriteRenderer.transform.localPosition;
			spriteRenderer.sprite = _itemSprite.normal;

			if (a_targetY != a_startY) {
				MoveTo (a_targetY, a_delay);
			}
		}
		
		/// <summary>
		/// The shake moves only the child sprite, so the piece's own position stays on its cell.
		/// </summary>
		public virtual void Select () {
			if (_isBomb) {
				return;
			}

			IsSelected = true;
			spriteRenderer.sprite = _itemSprite.selected;
			_shakeTween = spriteRenderer.transform.DOShakePosition(0.5f, 0.05f, 10, 90, false, true);
		}

		public void Deselect () {
			if (_isBomb) {
				return;
			}

			cancelShake ();
			IsSelected = false;
			transform.eulerAngles = new Vector3 (0, 0, 0);
			spriteRenderer.sprite = _itemSprite.normal;
		}

		/// <summary>
		/// The duration scales with the distance fallen: from Y=7 to a_y=0 takes (7-0)/7 = 1
		/// second. Y is read before the tween starts.
		/// </summary>
		public void MoveTo (float a_y, float a_delay = 0, bool a_isBottomRow = false) {
			cancelShake ();
			
			setBusy ();
			transform.DOMoveY (a_y, (Y - a_y) / 7).SetDelay (a_delay).SetEase (Ease.InQuad).OnComplete (doneFalling);
		}

		public void SwapTo (Vector2 a_target) {
			cancelShake ();

			setBusy ();
			transform.DOMove (a_target, 0.2f).OnComplete (setReady);
		}

		/// <summary>
		/// Marks the piece ready before the squash, so the board does not wait for the bounce.
		/// </summary>
		void doneFalling () {
			setReady ();
			// Bombs and the key piece land without the squash bounce.
			if (!_isBomb && _type != BoardController.KEYPIECE)
			spriteRenderer.transform.DOScale (new Vector3 (0.27f, 0.23f, 0), 0.2f).SetLoops (2, LoopType.Yoyo).SetEase (Ease.InOutQuad);
		}

		public float X {
			get {
				return transform.position.x;
			}
			set {
				Vector2 targetPosition = transform.position;
				targetPosition.x = value;
				transform.position = targetPosition;
			}
		}

		public float Y {
			get {
				return transform.position.y;
			}
			set {
				Vector2 targetPosition = transform.position;
				targetPosition.y = value;
				transform.position = targetPosition;
			}
		}

		/// <summary>
		/// The guard keeps the counter from rising twice if a second tween starts before the first
		/// one finishes.
		/// </summary>
		void setBusy () {
			if (IsBusy) {
				return;
			}
			IsBusy = true;
			BoardController.BusyCounter++;
		}

		/// <summary>
		/// GemReady is called only on a real busy-to-ready change.
		/// </summary>
		void setReady () {
			if (!IsBusy) {
				return;
			}
			IsBusy = false;
			BoardController.BusyCounter--;

			BoardController.Inst.GemReady ();
		}

		/// <summary>
		/// The piece is marked busy at once, and the busy state is released either in the forced
		/// branch or when fly starts.
		/// </summary>
		internal void Remove (float a_disposeTimeOut, bool a_force = false, int a_multiplier = 0) {
			if (IsBeingDestroyed) {
				return;
			}


			setBusy ();
			IsBeingDestroyed = true;

			if (_isBomb) {
				// PARTICLES ON REMOVING BOMB
				SoundController.playSound ("boom", 1, -1, 0, 0, 1, 4);
				Explosion.gameObject.SetActive (true);
				Explosion.Play();
				Fuse.gameObject.SetActive(false);
				DOVirtual.DelayedCall (a_disposeTimeOut, fly);
			} else if (a_force) {
				setReady ();
				destroyPiece ();
			} else {
				DOVirtual.DelayedCall (a_disposeTimeOut, fly);
			}
		}

		void destroyPiece () {
			if (gameObject != null) Destroy (gameObject);
		}
		
		/// <summary>
		/// Releases the busy state before flying, so the board stops waiting for this piece.
		/// </summary>
		void fly () {
			setReady ();
			spriteRenderer.sprite = _itemSprite.selected;
			spriteRenderer.sortingOrder = 1;
			
			MonsterTarget target = BoardController.Inst.Targets [_type];

			// When the target is already complete, the piece shrinks away in place instead of
			// flying.
			if (target.IsDone) {
				spriteRenderer.transform.DOScale (Vector3.zero, 0.3f).SetEase (Ease.InBack).OnComplete (doneFlying);
				SoundController.playSound ("pop2", 1, -1, 0, 0, 1, 4);
			} else {
				Vector3 targetPos = target.transform.position;
				float destX = targetPos.x;
				float destY = targetPos.y;
				
				Vector3 c1 = new Vector3 (X, Y, -1);
				// The second control point lifts the curve 1.28 above the start, with a random
				// sideways drift of up to 0.64.
				Vector3 c2 = new Vector3 (X + (Random.value * 0.64f), Y + 1.28f, -1);
				
				Vector3 c3 = new Vector3 (destX, destY + 1.28f, -1);
				Vector3 c4 = new Vector3 (destX, destY, -1);
				
				_bezier = new Bezier (c1, c2, c3, c4);
				_t = 0;
				
				// For example, a distance of 5 gives a flight of 0.05 seconds. The scale pulse
				// below peaks halfway through.
				float duration = Vector3.Distance (targetPos, transform.position) / 100;
				
				// Tweens the property t from 0 to 1, and each step moves the piece along the
				// curve.
				DOTween.To (() => t, (x) => t = x, 1, duration).SetEase (Ease.InQuad).OnComplete (doneFlying);
				spriteRenderer.transform.DOScale (new Vector3 (0.4f, 0.4f, 0), duration / 2f).SetLoops (2, LoopType.Yoyo).SetEase (Ease.OutCubic);
				
				
				string sound;
				float sound_pitch;
				
				if (_type == BoardController.KEYPIECE) {
					sound = "chimes";
					sound_pitch = Random.Range (0.9f, 1.1f);
					SoundController.playSound (sound, 1, -1, 0, 0, sound_pitch);
				} else {
					sound = "wee";
					sound_pitch = Random.Range (0.9f, 1.1f);
					SoundController.playSound (sound, 1, -1, 0, 0, sound_pitch, 4);
				}
			}
		}

		/// <summary>
		/// The target is credited only on arrival, then the piece is destroyed.
		/// </summary>
		void doneFlying () {
			MonsterTarget target = BoardController.Inst.Targets [_type];
			if (target != null) {
				target.Add ();
			}

			destroyPiece ();
		}

		float t {
			get {
				return _t;
			}

			// Setting t also sets the world position from the curve, which is what makes the tween
			// move the piece.
			set {
				_t = value;
				transform.position = _bezier.GetPointAtTime (_t);
			}
		}

		void cancelShake () {
			if (_shakeTween != null) {
				// Killed without completing, so the sprite's offset is reset by hand below.
				_shakeTween.Kill (false);
				_shakeTween = null;
			}

			spriteRenderer.transform.localPosition = _spritePos;
		}
		internal void ChangeToBomb (int a_bombPiece) {
			// This flag makes Select and Deselect do nothing and sends Remove down the explosion
			// path.
			_isBomb = true;
			// CHANGE SPRITES
			spriteRenderer.sprite = _itemSprite.combined;
			Intro.gameObject.SetActive(true);
			Intro.Play ();
			Fuse.gameObject.SetActive(true);
			Fuse.Play ();
		}
	}
}
