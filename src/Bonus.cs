/*
 * Runs a draining bonus meter. Update lowers the bar fill while Running is true, and each
 * itemFound call raises it and checks four thresholds, so finding items quickly reveals higher
 * coin prizes. collectBonus only moves forward: it shrinks the previous prize and pops in the new
 * one. CoinsWon is the coin amount of the highest tier reached so far. Start must run first to
 * write the coin amounts into the prize labels and hide the prizes.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using TMPro;

public class Bonus: MonoBehaviour
{
	public Image bar;
	public TextMeshProUGUI label;
	public GameObject[] prizes;

    public int CoinsWon
    {
        get { return _coinsWon; }
    }

    public bool Running
    {
        get { return _running; }
        set { _running = value; }
    }

    private Vector3 _labelPos;
    private RectTransform _labelRectTransform;
    private float _barWidth;
    private int _lastPos = -1;
    /// <summary>
    /// Coin amount for each prize tier, indexed like prizes; Start reads _coins[i] for each prize.
    /// </summary>
    private int[] _coins = new int[] { 5, 10, 15, 20 };
    private int _coinsWon;
    /// <summary>
    /// Highest prize index collected so far; -1 means none yet.
    /// </summary>
    private int _winIndex = -1;
    private bool _running = true;

    [HideInInspector]
    public int multiplier = 1;

	void Start()
	{
		_barWidth = GetComponent<RectTransform>().rect.width;
		for (int i = 0; i < prizes.Length; i++)
        {
            prizes[i].transform.Find("coinlabel").GetComponent<TextMeshProUGUI>().text = string.Empty + _coins[i];
            prizes[i].SetActive(false);
        }
	}

    void Update()
    {
        if (_running)
        {
            // At 0.05 per second, a full bar empties in 20 seconds of unpaused time.
            bar.fillAmount -= Time.deltaTime * 0.05f;
        }
    }

	public void itemFound()
	{
		// Each find adds a fifth of the bar; e.g. a fill of 0.35 becomes 0.55, which passes only
		// the 0.4 check, so prize 0 is collected.
		bar.fillAmount += 0.2f;

		if (bar.fillAmount >= 0.4f) {
			collectBonus(0);
		}

		if (bar.fillAmount >= 0.6f) {
			collectBonus(1);
		}

		if (bar.fillAmount >= 0.8f) {
			collectBonus(2);
		}

        if (bar.fillAmount >= 1.0f)
        {
            collectBonus(3);
        }
	}

	/// <summary>
	/// Calls for an index at or below _winIndex are ignored, so crossing a threshold again after
	/// the bar drains never lowers the prize. Because itemFound calls every lower threshold first,
	/// the prize being replaced is the one at a_bonusIndex-1.
	/// </summary>
	private void collectBonus(int a_bonusIndex) {
		if(prizes[a_bonusIndex]!= null && a_bonusIndex > _winIndex) {
			if(_winIndex != -1) {
                GameObject oldPrize = prizes[a_bonusIndex-1];
                oldPrize.transform.DOScale(0.0f, 0.3f).SetEase(Ease.InQuad).OnComplete(() => {
                        oldPrize.SetActive(false);
                });
			}
			_winIndex = a_bonusIndex;
            // Scale is set to zero instantly so the elastic grow starts from nothing.
            prizes[a_bonusIndex].transform.DOScale(0.0f, 0.0f);
			prizes[a_bonusIndex].SetActive(true);
            prizes[a_bonusIndex].transform.DOScale(1.0f, 0.8f).SetEase(Ease.OutElastic);
            _coinsWon = _coins[a_bonusIndex];

            // Higher tiers play louder: index 0 gives 0.9 and index 3 gives 1.05.
            float volume = 0.9f + a_bonusIndex * 0.05f;
            SoundController.playSound("money", 1, -1.0f, 0.0f, 0.0f, volume);
		}
	}
	
}
