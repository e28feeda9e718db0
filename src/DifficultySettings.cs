/*
 * Derives the settings for one round from the player's progress. Daily quests and egg hunts get a
 * fixed mid difficulty, image search and a set item count: 10 for egg hunts, and 10, 12 or 15 for
 * daily quests depending on mission progress. Normal portals scale difficulty, mirror chance,
 * shadow search and item count with how often the scene has been played. The constructor does all
 * the work, and HiddenObjectGame reads the public fields right after building it.
 */
using UnityEngine;

public class DifficultySettings
{
    // difficulty 0 - 1 easy/fast to hard slow to find

    public int playedTimes;
    public float difficulty;
    public PlayMode playMode;
    public SearchMode searchMode;
    public int ItemsToSearch;

    /// <summary>
    /// a_scene and a_land are only used on the normal-portal path.
    /// </summary>
    public DifficultySettings(int a_scene, int a_land, bool a_isDailyQuest, bool a_isEggHunt)
    {
        if (a_isDailyQuest || a_isEggHunt)
        {
            difficulty = 0.5f;
            playMode = PlayMode.normal;
            searchMode = SearchMode.images;
            if (a_isEggHunt)
            {
                ItemsToSearch = 10;
            }
            else if (a_isDailyQuest)
            {
                switch (Storage.GetMissionProgress(-2))
                {
                    case 0:
                        ItemsToSearch = 10;
                        break;
                    case 1:
                        ItemsToSearch = 12;
                        break;
                    default:
                        ItemsToSearch = 15;
                        break;
                }
            }
        }
        else
        {
            playedTimes = Storage.getScenePlays(a_scene);
            // Difficulty rises 0.1 per play up to 1, but it never falls below a floor of 0.1 per
            // land, capped at 0.5; e.g. 2 plays in land 4 gives 0.2, which is raised to the 0.4
            // floor.
            difficulty = Mathf.Min(1.0f, playedTimes * 0.1f);
            float minDifficulty = Mathf.Min(0.5f, a_land * 0.1f);
            if (difficulty < minDifficulty)
            {
                difficulty = minDifficulty;
            }

            playMode = PlayMode.normal;

            // From 11 recorded plays on, about one round in three is mirrored.
            if (playedTimes >= 11 && Random.value < 0.33f)
            {
                playMode = PlayMode.mirror;
            }
            searchMode = getSearchModeForPlays(playedTimes);
            // One extra item every three plays, capped at 15; e.g. 7 plays gives 10 + 2 = 12.
            ItemsToSearch = Mathf.Min(10 + (playedTimes / 3), 15);
        }
    }

    /// <summary>
    /// Shadow search appears from 9 plays on whenever plays + 3 is a multiple of 4, that is at 9,
    /// 13, 17 and so on; every other count uses images.
    /// </summary>
    private SearchMode getSearchModeForPlays(int a_playedTimes)
    {
        SearchMode mode = SearchMode.images;
        if (playedTimes >= 9)
        {
            if ((a_playedTimes + 3) % 4 == 0)
            {
                mode = SearchMode.shadows;
            }
        }

        return mode;
    }
}
