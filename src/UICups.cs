/*
 * Shows each player's item progress in a two-player view: a counter, a fill bar and a row of cup
 * sprites per player. PlayerController.onItemObtained drives Increase, while spawns and restarts
 * clear one or both displays. Increase takes a zero-based player index. Remove takes player ids,
 * where 2 means the second player and any other value the first.
 */
using UnityEngine;

public class UICups : MonoBehaviour {
    public UIAnimatedText[] counts;
	public UISprite item;
    public UISprite[] progress;
    public UISprite[] cupsPlayer1;
    public UISprite[] cupsPlayer2;

	void OnEnable()
    {
        PlayerController.onItemObtained += Increase;        
        GameController.onRestart += RemoveAll;
        MultiSpawner.onSpawn += OnSpawn;
        MultiSpawner.onAIPlayerReached += OnSpawnerReached;
    }

    void OnDisable()
    {
        PlayerController.onItemObtained -= Increase;        
        GameController.onRestart -= RemoveAll;
        MultiSpawner.onSpawn -= OnSpawn;
        MultiSpawner.onAIPlayerReached -= OnSpawnerReached;
    }
	
    void Start () 
    {
        RemoveAll();
	}
	
	void Update () 
    {
	}

    void Increase(int _playerIndex, int _value, int _max)
    {
        // The arrays may hold fewer entries than players; the length checks skip the missing ones.
        if (counts.Length > _playerIndex)
        {
            counts[_playerIndex].SetValue(_value, "{0}", 0.0f, Animated.False);
        }

        if (progress.Length > _playerIndex)
        {
            // A _max of 0 or less is treated as 1, so there is no division by zero; e.g. 3 of 5
            // fills 0.6.
            progress[_playerIndex].fillAmount = (float)_value / (_max > 0 ? _max : 1);
        }

        // Any index other than 0 drives the second player's cups.
        if (_playerIndex == 0)
        {
            for (int i = 0; i < cupsPlayer1.Length; i++)
            {
                // Cup i shows once the value exceeds i, e.g. a value of 2 lights cups 0 and 1.
                cupsPlayer1[i].enabled = (_value > i);
            }
        }
        else
        {
            for (int i = 0; i < cupsPlayer2.Length; i++)
            {
                cupsPlayer2[i].enabled = (_value > i);
            }
        }
    }

    void OnSpawn(int _spawnerId, int _playerId, PlayerData _missionType, int _missionCount)
    {
        // Clears only the spawned player's display; the spawner and mission arguments are not
        // used.
        Remove(_playerId);
    }

    void OnSpawnerReached(int _spawnerId, PlayerData _missionType, int _missionCount)
    {
        RemoveAll();
    }

    void RemoveAll()
    {
        // Ids 1 and 2 clear the first and second player's displays.
        Remove(1);
        Remove(2);
    }

    void Remove(int _playerId)
    {
        if (_playerId == 2)
        {
            if (counts.Length > 1)
            {
                counts[1].SetValue(0, "{0}", 0.0f, Animated.False);
            }

            if (progress.Length > 1)
            {
                progress[1].fillAmount = 0;
            }

            for (int i = 0; i < cupsPlayer2.Length; i++)
            {
                cupsPlayer2[i].enabled = false;
            }
        }
        else
        {
            if (counts.Length > 0)
            {
                counts[0].SetValue(0, "{0}", 0.0f, Animated.False);
            }

            if (progress.Length > 0)
            {
                progress[0].fillAmount = 0;
            }

            for (int i = 0; i < cupsPlayer1.Length; i++)
            {
                cupsPlayer1[i].enabled = false;
            }
        }
    }
}
