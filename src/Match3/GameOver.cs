/*
 * Shows the end-of-match results panel. Init activates the panel and fills each entry of Items
 * from the board's monster sprite, coin value and done state at the same index. It sums the coin
 * values of completed targets, logs the total and sends a "match3_gameover" tracking event with
 * the reason, chest, coins and retries. The close button hides the panel through PopupEffect and
 * hands it the callback saved by Init.
 */
using UnityEngine;
using TMPro;
using System;
using Assets.SimpleLocalization.Scripts;
using System.Collections.Generic;

namespace Match3
{
    /// <summary>
    /// Script for controlling the endgame UI showing the results of a match-3 game 
    /// </summary>
    public class GameOver : MonoBehaviour
    {
        public GameOverItemsController[] Items;

        private Action _callback;

        public void Init(bool a_hasTreasure, Action a_callback, string a_reason, int a_retriesUsed)
        {
            _callback = a_callback;
            int coinsWon = 0;
            gameObject.SetActive(true);

            // BoardController.Inst must hold at least Items.Length monster sprites and targets,
            // because the same index reads all three.
            for (int i = 0; i < Items.Length; i++)
            {
                Items[i].Init(BoardController.Inst.MonsterSprites[i].normal, BoardController.Inst.Targets[i]._coinValue, BoardController.Inst.Targets[i].IsDone);

                if (BoardController.Inst.Targets[i].IsDone)
                {
                    coinsWon += BoardController.Inst.Targets[i]._coinValue;
                }
            }

            Debug.Log("Coins won: " + coinsWon);

            string event_key = "match3_gameover";
            Dictionary<string, object> event_params = new Dictionary<string, object>();
            event_params.Add("reason", a_reason);
            event_params.Add("chest", a_hasTreasure);
            event_params.Add("coins", coinsWon);
            event_params.Add("retries", a_retriesUsed);
            Track.Event(event_key, event_params);
        }

        public void OnCloseButton()
        {
            GetComponent<PopupEffect>().disableWithCallback(_callback, true);
        }
    }
}
