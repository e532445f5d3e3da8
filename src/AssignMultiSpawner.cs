/*
 * Fills the MultiSpawner component on the same GameObject with level data. It draws on three
 * sources: tagged scene objects under zoneToAssign, prefabs loaded from Resources, and rows of
 * Constant tables matched by the spawner's id and an NPC tier. In the editor, ticking assignNow
 * makes Update call UpdateHelper(0, true), which also rebuilds the scene-derived references. When
 * the game runs, the GameController.onPreLoaded event calls UpdateHelper(0, false), which
 * refreshes only the table-driven values and keeps the scene references already stored on the
 * spawner. AssignArray and the two sort helpers produce Transform arrays in a stable order, so
 * per-path arrays share indexes with spawnLocations.
 */
using UnityEngine;



//  Update Level data
[UnityEngine.ExecuteInEditMode]
public class AssignMultiSpawner : GameObjectPro
{
    /// <summary>
    /// Root of the search: only tagged objects under this transform are collected. The trap Switch
    /// and the cutscenes are also taken from here. Update does nothing while it is null.
    /// </summary>
    public Transform zoneToAssign;
    public bool assignForPlayerTier = false;
    /// <summary>
    /// Editor trigger. UpdateHelper resets it at its start, so one tick in the Inspector runs one
    /// assignment.
    /// </summary>
    public bool assignNow = false;
    public bool assignEnemyPrefab = true;
    /// <summary>
    /// When false, the attackDirections array is left exactly as it was.
    /// </summary>
    public bool assignAttackDirection = true;
    /// <summary>
    /// Looked up again at the start of every UpdateHelper call.
    /// </summary>
    private MultiSpawner multiSpawner;
    

	/// <summary>
	/// Subscribed only while enabled, so a disabled component is not refreshed by the preload
	/// event.
	/// </summary>
	void OnEnable()
    {
        GameController.onPreLoaded += OnPreLoad;
    }
	void OnDisable()
    {
        GameController.onPreLoaded -= OnPreLoad;
    }

	/// <summary>
	/// Clears a true value saved with the scene, so loading it does not rerun the assignment in
	/// edit mode.
	/// </summary>
	void Awake()
    {
        assignNow = false;
    }

    //  Update Multi Spawner
    public void UpdateHelper(int _npcTier, bool assignFixedSettings)
    {
        assignNow = false;
        multiSpawner = GetComponent<MultiSpawner>();

        if (assignFixedSettings)
        {
            // FindGameObjectsWithTag gives no useful order, so each tagged array is sorted by name
            // right after collection to keep indexes stable between runs.
            AssignArray(ref multiSpawner.dummyForNpc, "DummyForNpc");
            SortByName(ref multiSpawner.dummyForNpc);

            AssignArray(ref multiSpawner.dummyP2ForNpc, "DummyP2ForNpc");
            SortByName(ref multiSpawner.dummyP2ForNpc);

            AssignArray(ref multiSpawner.spawnLocations, "PathForNpc");
            SortByName(ref multiSpawner.spawnLocations);
            // The path count drives the length of pathSetting, spawnStartPoints and
            // attackDirections below.
            multiSpawner.totalSpawnPoints = multiSpawner.spawnLocations.Length;

            // pathSetting[i] belongs to spawnLocations[i]. An entry is null when that path has no
            // PathSetting.
            multiSpawner.pathSetting = new PathSetting[multiSpawner.spawnLocations.Length];
            for (int i = 0; i < multiSpawner.pathSetting.Length; i++)
            {
                multiSpawner.pathSetting[i] = multiSpawner.spawnLocations[i].GetComponent<PathSetting>();
            }


            AssignArray(ref multiSpawner.treasurePosition, "TreasureSpawnPoint");
            SortByName(ref multiSpawner.treasurePosition);

            // Treasure directions are fixed: index 0 is left, index 1 is right.
            multiSpawner.treasureDirection = new MoveDirection[2];
            multiSpawner.treasureDirection[0] = MoveDirection.left;
            multiSpawner.treasureDirection[1] = MoveDirection.right;

            AssignArray(ref multiSpawner.prespawnNpcs, "Enemy");
            SortByName(ref multiSpawner.prespawnNpcs);
            multiSpawner.prespawnPrefabs = new Transform[multiSpawner.prespawnNpcs.Length];

            // These four arrays are only grown: one already long enough keeps its values. A null
            // or shorter one is replaced by zeros, losing what it held.
            if (multiSpawner.prespawnNpcI == null || multiSpawner.prespawnNpcI.Length < multiSpawner.prespawnNpcs.Length)
            {
                multiSpawner.prespawnNpcI = new int[multiSpawner.prespawnNpcs.Length];
            }
            if (multiSpawner.prespawnBubbles == null || multiSpawner.prespawnBubbles.Length < multiSpawner.prespawnNpcs.Length)
            {
                multiSpawner.prespawnBubbles = new int[multiSpawner.prespawnNpcs.Length];
            }
            if (multiSpawner.prespawnBubbleIcons == null || multiSpawner.prespawnBubbleIcons.Length < multiSpawner.prespawnNpcs.Length)
            {
                multiSpawner.prespawnBubbleIcons = new int[multiSpawner.prespawnNpcs.Length];
            }
            if (multiSpawner.prespawnNpcIds == null || multiSpawner.prespawnNpcIds.Length < multiSpawner.prespawnNpcs.Length)
            {
                multiSpawner.prespawnNpcIds = new int[multiSpawner.prespawnNpcs.Length];
            }

            // For each prespawn NPC, the prefab is loaded by the scene object's name, and its id
            // is the index of the matching Constant.enemyPaths entry. With no match, the id keeps
            // its previous value, which is 0 for a fresh array.
            for (int i = 0; i < multiSpawner.prespawnNpcs.Length; i++)
            {
                // The editor loads by asset path; Constant.enemyPaths holds the Resources-relative form.
                string path = "Assets/Resources/02_NPCs/" + multiSpawner.prespawnNpcs[i].name + ".prefab";
                // At runtime the Resources-relative path without extension is used.
                if (Application.isPlaying)
                {
                    path = "02_NPCs/" + multiSpawner.prespawnNpcs[i].name;
                    multiSpawner.prespawnPrefabs[i] = Load(path).transform;
                }
                else
                {
                    multiSpawner.prespawnPrefabs[i] = (Transform)Resources.LoadAssetAtPath(path, typeof(Transform));
                }

                for (int j = 0; j < Constant.enemyPaths.Length; j++)
                {
                    if (Constant.enemyPaths[j] == "02_NPCs/" + multiSpawner.prespawnNpcs[i].name)
                    {
                        multiSpawner.prespawnNpcIds[i] = j;
                        break;
                    }
                }
            }

            AssignArray(ref multiSpawner.playerPositions, "AttackPosition");
            // Sorted by descending x, so the position with the largest x comes first. For example,
            // x values 1, 5, 3 end as 5, 3, 1.
            SortByPositionX(ref multiSpawner.playerPositions);



            // A showTimes row is the spawner id followed by times. For example, row {7, 2, 5} for
            // id 7 gives showUpTime {2, 5}. Only the first matching row is used, and with no match
            // showUpTime is left unchanged.
            for (int i = 0; i < Constant.showTimes.Length; i++)
            {
                if (Constant.showTimes[i][0] == multiSpawner.id)
                {
                    multiSpawner.showUpTime = new float[Constant.showTimes[i].Length - 1];
                    for (int j = 0; j < multiSpawner.showUpTime.Length; j++)
                        multiSpawner.showUpTime[j] = Constant.showTimes[i][j + 1];
                    break;
                }
            }

            // Same layout as showTimes: id first, then hiding times.
            for (int i = 0; i < Constant.hideTimes.Length; i++)
            {
                if (Constant.hideTimes[i][0] == multiSpawner.id)
                {
                    multiSpawner.hidingTime = new float[Constant.hideTimes[i].Length - 1];
                    for (int j = 0; j < multiSpawner.hidingTime.Length; j++)
                        multiSpawner.hidingTime[j] = Constant.hideTimes[i][j + 1];
                    break;
                }
            }

            Constant.Recalculate();

            // The entry for this id is read as id followed by flags, and each flag above 0 becomes
            // true. For example, {3, 1, 0, 2} gives choosen {true, false, true}. A null lookup
            // leaves choosen unchanged.
            int[] pathchosen = (int[])Constant.pathChosen[multiSpawner.id];
            if (pathchosen != null)
            {
                multiSpawner.choosen = new bool[pathchosen.Length - 1];
                for (int i = 0; i < multiSpawner.choosen.Length; i++)
                    multiSpawner.choosen[i] = (pathchosen[i + 1] > 0);
            }

            // The start point of each path is its child at "en_curve/Point1". It is null where
            // that child is missing.
            multiSpawner.spawnStartPoints = new Transform[multiSpawner.spawnLocations.Length];
            for (int i = 0; i < multiSpawner.spawnStartPoints.Length; i++)
            {
                multiSpawner.spawnStartPoints[i] = multiSpawner.spawnLocations[i].FindChild("en_curve/Point1");
            }

            // Takes the first Switch found among the zone's children.
            multiSpawner.trapSwitch = zoneToAssign.GetComponentInChildren<Switch>();


            if (assignAttackDirection)
            {
                // One direction per path; earlier values keep their index.
                System.Array.Resize(ref multiSpawner.attackDirections, multiSpawner.spawnLocations.Length);
                // The tests run in a fixed order and the first match wins. S is checked 4
                // characters from the end, L/M 3 from the end, R/T 2 from the end, and U/V on the
                // last character. For example, "Path3_L00" has 'L' third from the end and gets
                // Left. Names need at least four characters. A name with no match keeps its
                // earlier direction.
                for (int i = 0; i < multiSpawner.spawnLocations.Length; i++)
                {
                    string name = multiSpawner.spawnLocations[i].name;
                    // S, L, M, R, T, U
                    if (name[name.Length-4] == 'S' || name[name.Length-4] == 's')
                    {
                        multiSpawner.attackDirections[i] = AttackDirection.StandStill;
                    }
                    else if (name[name.Length-3] == 'L' || name[name.Length-3] == 'l')
                    {
                        multiSpawner.attackDirections[i] = AttackDirection.Left;
                    }
                    else if (name[name.Length-3] == 'M' || name[name.Length-3] == 'm')
                    {
                        multiSpawner.attackDirections[i] = AttackDirection.StepLeft;
                    }
                    else if (name[name.Length-2] == 'R' || name[name.Length-2] == 'r')
                    {
                        multiSpawner.attackDirections[i] = AttackDirection.Right;
                    }
                    else if (name[name.Length-2] == 'T' || name[name.Length-2] == 't')
                    {
                        multiSpawner.attackDirections[i] = AttackDirection.StepRight;
                    }
                    else if (name[name.Length-1] == 'U' || name[name.Length-1] == 'u')
                    {
                        multiSpawner.attackDirections[i] = AttackDirection.Up;
                    }
                    else if (name[name.Length-1] == 'V' || name[name.Length-1] == 'v')
                    {
                        multiSpawner.attackDirections[i] = AttackDirection.StepUp;
                    }
                }
            }
            
            // Every cutscene in the zone gets its first curve set to activeCalculateOnly. Each
            // cutscene must therefore have at least one curve.
            Cutscene[] cuts = zoneToAssign.GetComponentsInChildren<Cutscene>();
            for (int i = 0; i < cuts.Length; i++)
            {
                cuts[i].curves[0].activeCalculateOnly = true;
            }   
        }

        
        // A row is {id, tier, mission type, lower count, upper count}, and the first row matching
        // both id and tier is used. missionCountBound is written, not allocated, so it must
        // already hold at least two entries.
        for (int i = 0; i < Constant.spawnerMissions.Length; i++)
        {
            if (Constant.spawnerMissions[i][0] == multiSpawner.id)
            {
                if (Constant.spawnerMissions[i][1] == _npcTier)
                {
                    multiSpawner.missionType = (PlayerData)Constant.spawnerMissions[i][2];

                    // Boss fights are Spirit, enemy54 and every PlayerData value from Boss1 to
                    // Boss20 inclusive. The range test relies on the enum order of those members.
                    if (multiSpawner.missionType == PlayerData.Spirit
                        || (multiSpawner.missionType >= PlayerData.Boss1 && multiSpawner.missionType <= PlayerData.Boss20)
                        || multiSpawner.missionType == PlayerData.enemy54)
                    {
                        multiSpawner.bossBattle = true;
                    }
                    else
                    {
                        multiSpawner.bossBattle = false;
                    }

                    multiSpawner.missionCount = Constant.spawnerMissions[i][3];

                    multiSpawner.missionCountBound[0] = Constant.spawnerMissions[i][3];
                    multiSpawner.missionCountBound[1] = Constant.spawnerMissions[i][4];

                    break;
                }
            }
        }

        bool haveParticularStructure = false;
        // A row is {id, tier, player position index, then triples of delay, path and enemy index}.
        // For example, a row of length 9 gives (9 - 3) / 3 = 2 entries. A later row for the same
        // position index overwrites an earlier one.
        for (int i = 0; i < Constant.apearSequences.Length; i++)
        {
            if (Constant.apearSequences[i][1] == _npcTier)
            {
                if (multiSpawner.id == (int)Constant.apearSequences[i][0])
                {
                    haveParticularStructure = true;

                    // The five position slots are created only when delaySequences is null. The
                    // other three arrays are created with it and assumed present whenever it is
                    // not null. Position indexes must stay within 0 to 4.
                    if (multiSpawner.delaySequences == null)
                    {
						Debug.Log(multiSpawner.id);
                        multiSpawner.delaySequences = new float[5][];
                        multiSpawner.pathSequences = new int[5][];
                        multiSpawner.enemySequences = new int[5][];
                        multiSpawner.enemyPrefabs = new Transform[5][];
                    }

                    int playerPositionIndex = (int)Constant.apearSequences[i][2];

                    int sequenceCount = (Constant.apearSequences[i].Length - 3) / 3;
                    multiSpawner.delaySequences[playerPositionIndex] = new float[sequenceCount];
                    multiSpawner.pathSequences[playerPositionIndex] = new int[sequenceCount];
                    multiSpawner.enemySequences[playerPositionIndex] = new int[sequenceCount];
                    multiSpawner.enemyPrefabs[playerPositionIndex] = new Transform[sequenceCount];

                    for (int j = 0; j < sequenceCount; j++)
                    {
                        multiSpawner.delaySequences[playerPositionIndex][j] = Constant.apearSequences[i][j * 3 + 3];
                        multiSpawner.pathSequences[playerPositionIndex][j] = (int)Constant.apearSequences[i][j * 3 + 4];
                        multiSpawner.enemySequences[playerPositionIndex][j] = (int)Constant.apearSequences[i][j * 3 + 5];

                        // The enemy index picks the prefab path from Constant.enemyPaths. In the
                        // editor it is widened to a full asset path.
                        string path = Constant.enemyPaths[multiSpawner.enemySequences[playerPositionIndex][j]];
                        if (Application.isPlaying)
                        {
                            multiSpawner.enemyPrefabs[playerPositionIndex][j] = Load(path).transform;
                        }
                        else
                        {
                            path = "Assets/Resources/" + path + ".prefab";
                            multiSpawner.enemyPrefabs[playerPositionIndex][j] =
                                (Transform)Resources.LoadAssetAtPath(path, typeof(Transform));
                        }
                    }
                }
            }
        }







        // A row is {id, camera row, max spawns, max spawns in trap, switch time, and optionally
        // two hostage kill counts}. There is no break, so the last matching row wins.
        for (int i = 0; i < Constant.spawnerSettings.Length; i++)
        {
            if (multiSpawner.id == Constant.spawnerSettings[i][0])
            {
                // The camera row supplies five adjustments in order: horizontal angle, vertical
                // angle, z, y, x.
                int cameraRow = Constant.spawnerSettings[i][1];
                multiSpawner.angleAdjustmentHori = Constant.cameraAdjust[cameraRow][0];
                multiSpawner.angleAdjustmentVert = Constant.cameraAdjust[cameraRow][1];
                multiSpawner.zAdjustment = Constant.cameraAdjust[cameraRow][2];
                multiSpawner.yAdjustment = Constant.cameraAdjust[cameraRow][3];
                multiSpawner.xAdjustment = Constant.cameraAdjust[cameraRow][4];

                multiSpawner.maxSpawnAllowed = Constant.spawnerSettings[i][2];
                multiSpawner.maxSpawnAllowedInTrap = new int[1];
                multiSpawner.maxSpawnAllowedInTrap[0] = Constant.spawnerSettings[i][3];
                
                multiSpawner.turnOnSwitchafterTime = Constant.spawnerSettings[i][4];

                // The hostage counts are read only from rows of length 7 or more. Shorter rows
                // leave the previous values.
                if (Constant.spawnerSettings[i].Length >= 7)
                {
                    multiSpawner.enemyKilledToTriggerHostage = Constant.spawnerSettings[i][5];
                    multiSpawner.enemyKilledToFreeHostage = Constant.spawnerSettings[i][6];
                }
            }
        }

        // A row is {id, coin drop rate, kills before a treasure box, treasure chance}, and the
        // last matching row wins.
        for (int i = 0; i < Constant.spawnerCoinDropRate.Length; i++)
        {
            if (multiSpawner.id == (int)Constant.spawnerCoinDropRate[i][0])
            {
                multiSpawner.coinDropRate = Constant.spawnerCoinDropRate[i][1];
                multiSpawner.treasureBoxAppearAfterNKilled = (int)Constant.spawnerCoinDropRate[i][2];
                multiSpawner.treasureCreateChance = Constant.spawnerCoinDropRate[i][3];
            }
        }

        for (int i = 0; i < Constant.hitSequences.Length; i++)
        {
            // The id sits at [i][0][0]. Entries 1 to 16 fill hitRandomSequence0 to
            // hitRandomSequence15 as flags, so a matching row needs 17 entries.
            if (multiSpawner.id == Constant.hitSequences[i][0][0])
            {
                AssignArray(ref multiSpawner.hitRandomSequence0, Constant.hitSequences[i][1]);
                AssignArray(ref multiSpawner.hitRandomSequence1, Constant.hitSequences[i][2]);
                AssignArray(ref multiSpawner.hitRandomSequence2, Constant.hitSequences[i][3]);
                AssignArray(ref multiSpawner.hitRandomSequence3, Constant.hitSequences[i][4]);
                AssignArray(ref multiSpawner.hitRandomSequence4, Constant.hitSequences[i][5]);
                AssignArray(ref multiSpawner.hitRandomSequence5, Constant.hitSequences[i][6]);
                AssignArray(ref multiSpawner.hitRandomSequence6, Constant.hitSequences[i][7]);
                AssignArray(ref multiSpawner.hitRandomSequence7, Constant.hitSequences[i][8]);
                AssignArray(ref multiSpawner.hitRandomSequence8, Constant.hitSequences[i][9]);
                AssignArray(ref multiSpawner.hitRandomSequence9, Constant.hitSequences[i][10]);
                AssignArray(ref multiSpawner.hitRandomSequence10, Constant.hitSequences[i][11]);
                AssignArray(ref multiSpawner.hitRandomSequence11, Constant.hitSequences[i][12]);
                AssignArray(ref multiSpawner.hitRandomSequence12, Constant.hitSequences[i][13]);
                AssignArray(ref multiSpawner.hitRandomSequence13, Constant.hitSequences[i][14]);
                AssignArray(ref multiSpawner.hitRandomSequence14, Constant.hitSequences[i][15]);
                AssignArray(ref multiSpawner.hitRandomSequence15, Constant.hitSequences[i][16]);
                break;
            }
        }

        Debug.Log("Finding Hostage Point");
        // These three arrays are collected on every call, even without assignFixedSettings. They
        // are not sorted, so their order is the order in which the tag search returns them.
        AssignArray(ref multiSpawner.hostagePoints, "HostagePoint");

        AssignArray(ref multiSpawner.bulletPath, "bulletPath1");
        AssignArray(ref multiSpawner.bulletPathPlayer2, "bulletPath2");


        if (Application.isPlaying)
        {
            // Runtime only. A row is {id, tier, one enemy index per prespawn slot}. For example,
            // row {4, 0, 10, 12} with three prespawn NPCs replaces slots 0 and 1 with
            // enemyPaths[10] and [12], and slot 2 keeps its earlier prefab and id.
            for (int j = 0; j < Constant.preSpawnSequence.Length; j++)
            {
                if (multiSpawner.id == Constant.preSpawnSequence[j][0]
                    && Constant.preSpawnSequence[j][1] == _npcTier)
                {
                    for (int k = 0; k < multiSpawner.prespawnNpcs.Length; k++)
                    {
                        if (k + 2 < Constant.preSpawnSequence[j].Length)
                        {
                            string path = Constant.enemyPaths[Constant.preSpawnSequence[j][k + 2]];
                            Debug.Log(path);
                            multiSpawner.prespawnPrefabs[k] = Load(path).transform;
                            multiSpawner.prespawnNpcIds[k] = Constant.preSpawnSequence[j][k + 2];
                        }
                    }
                }
            }
        }

        // A row is {id, tier, player position index, then pairs of trigger and count}. For
        // example, length 7 gives (7 - 3) / 2 = 2 pairs. The five slots are created only when
        // spawnTriggers is null.
        for (int j = 0; j < Constant.spawnSequences.Length; j++)
        {
            if (Constant.spawnSequences[j][1] == _npcTier)
            {
                if (multiSpawner.id == Constant.spawnSequences[j][0])
                {
                    int length = (Constant.spawnSequences[j].Length - 3)/2;
                    int playerPositionIndex = Constant.spawnSequences[j][2];

                    if (multiSpawner.spawnTriggers == null)
                    {
                        multiSpawner.spawnTriggers = new int[5][];
                        multiSpawner.spawnCounts = new int[5][];
                    }

                    multiSpawner.spawnTriggers[playerPositionIndex] = new int[length];
                    multiSpawner.spawnCounts[playerPositionIndex] = new int[length];

                    for (int k = 0; k < length; k++)
                    {
                        multiSpawner.spawnTriggers[playerPositionIndex][k] = Constant.spawnSequences[j][3 + k*2];
                        multiSpawner.spawnCounts[playerPositionIndex][k] = Constant.spawnSequences[j][4+k*2];
                    }
                }
            }
        }
        
    }

    /// <summary>
    /// Edit-mode only. It runs the full assignment with tier 0 once assignNow is ticked and a zone
    /// is set.
    /// </summary>
    void Update()
    {
        if (Application.isPlaying)
            return;

        if (zoneToAssign == null)
            return;

        if (!assignNow)
            return;

        UpdateHelper(0, true);
    }

    /// <summary>
    /// Replaces _out with a new array of the same length as _in. Each value above 0 becomes true,
    /// and zero or negative becomes false.
    /// </summary>
    void AssignArray(ref bool[] _out, int[] _in)
    {
        _out = new bool[_in.Length];
        for (int i = 0; i < _out.Length; i++)
        {
            _out[i] = (_in[i] > 0) ? true : false;
        }
    }

    void AssignerSpawnerPrefabHelper(ref Transform[] _out, int _pathIndex, int[][] spawnerPrefabs)
    {
        _out = new Transform[spawnerPrefabs[_pathIndex].Length];
        for (int j = 0; j < _out.Length; j++)
        {
            int sequenceIndex = spawnerPrefabs[_pathIndex][j];
            string path = Constant.enemyPaths[sequenceIndex];
            if (Application.isPlaying)
            {
                _out[j] = Load(path).transform;
            }
            else
            {
                path = "Assets/Resources/" + path + ".prefab";
                _out[j] = (Transform)Resources.LoadAssetAtPath(path, typeof(Transform));
            }
        }
    }

    /// <summary>
    /// Two passes: the first counts the matches so the array has exact size, and the second fills
    /// it in search order. FindGameObjectsWithTag sees only active objects. IsChildOf also accepts
    /// zoneToAssign itself.
    /// </summary>
    void AssignArray(ref Transform[] _out, string _tag)
    {
        GameObject[] gos = GameObject.FindGameObjectsWithTag(_tag);
        bool[] child = new bool[gos.Length];
        int counter = 0;
        for (int i = 0;i < gos.Length;i++)
        {
            if (gos[i].transform.IsChildOf(zoneToAssign))
            {
                counter++;
                child[i] = true;
            }
            else
            {
                child[i] = false;
            }
        }
        _out = new Transform[counter];
        counter = 0;
        for (int i = 0;i < gos.Length;i++)
        {
            if (child[i])
            {
                _out[counter] = gos[i].transform;
                counter++;
            }
        }
    }
    
    /// <summary>
    /// Exchange sort, ascending by string.Compare on names. The comparison is character by
    /// character, so "Path10" sorts before "Path2".
    /// </summary>
    void SortByName(ref Transform[] _out)
    {
        for (int i = 0; i < _out.Length; i++)
        {
            for (int j = i + 1; j < _out.Length; j++)
            {
                if (string.Compare(_out[i].name, _out[j].name) > 0)
                {
                    Transform temp = _out[i];
                    _out[i] = _out[j];
                    _out[j] = temp;
                }
            }
        }
    }

    /// <summary>
    /// Same exchange sort, but descending by world x.
    /// </summary>
    void SortByPositionX(ref Transform[] _out)
    {
        for (int i = 0; i < _out.Length; i++)
        {
            for (int j = i + 1;j < _out.Length;j++)
            {
                if (_out[i].position.x < _out[j].position.x)
                {
                    Transform temp = _out[i];
                    _out[i] = _out[j];
                    _out[j] = temp;
                }
            }
        }
    }

    /// <summary>
    /// Preload refresh: tier 0 without the scene scan, relying on references already stored on the
    /// spawner.
    /// </summary>
    void OnPreLoad()
    {
        UpdateHelper(0, false);
    }
}
