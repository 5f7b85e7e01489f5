/*
 * Builds a singleplayer game field from a Level description and places the human base, AI bases or
 * a boss on it. Start resets static lookups, fixes or records the random state, then calls
 * SP_GenerateGameField. That method sizes the grid, copies every cell's data from the level, and
 * then runs the terrain, texture, base, background and audio steps in a fixed order.
 * generateTypesOutOfFile sets player_count and KIList, which later steps read: the mesh array, the
 * statistics and the AI branch in SP_spawnBases.
 */
using System.Collections.Generic;
using Brimerel.BaseScripts;
using Brimerel.Enumerations;
using Brimerel.GenerationScripts;
using Brimerel.LevelScripts;
using Brimerel.Singleplayer;
using UnityEngine;
using UnityEngine.Networking;
using Brimerel.Skills;
using Brimerel.UnitScripts;

namespace Brimerel
{
    public class SP_FieldGeneration : GenerationScripts.FieldGeneration
    {
        // Level related stuff
        Level LevelModel = null;

        public GameObject[] OnStartDeactivatedObjects;
        public GameObject[] OnStartActivatedObjects;

        public GameObject audioControllerPref;
        public GameObject bossAudioControllerPref;

        public SP_FieldGeneration() { }

        public void SP_GenerateGameField(Level levelFile)
        {
            // Reset because generateTypesOutOfFile adds one for each distinct base owner; without
            // it a second generation would add to the old count.
            player_count = 0;
            LevelModel = levelFile;   //getting the level description class 

            //get dimensions
            n = LevelModel.N;
            m = LevelModel.M;
            // Creates the Fields grid that every later pass loops over, so it must come before
            // generateTypesOutOfFile.
            generateFields(n, m);

            //filling up the arrays with instances
            generateTypesOutOfFile();

            // These terrain passes run after generateTypesOutOfFile because they need every cell's
            // type from the level.
            generateNewMontains();
            generateWater();
            generateBridges();

            // player_count is final at this point, so the mesh array is sized to the number of
            // distinct base owners in the level.
            Settings.main.GeneratePlayerMeshArray(player_count);

            generateDirt();
            batchStaticField();
            GenerateTexture();
            //Set bases and spawnpoints
            SP_spawnBases();
            ApplyBasePositionsToMaterial();
            SP_Camera(n);

            // Reads ownPlayerBase, which SP_spawnBases sets only when it finds the human player's
            // base, so it has to run after SP_spawnBases.
            SpawnBackground();
            RenderSettings.skybox = Instantiate(RenderSettings.skybox); //instantiate the skysphere, because it is destroyed after a world change
            SkillActivation.main.AktivateSkillButtons(LevelModel.Skills);
            // Activation runs before deactivation, so an object listed in both arrays ends up
            // inactive.
            foreach (var go in OnStartActivatedObjects)
            {
                go.SetActive(true);
            }

            foreach (var go in OnStartDeactivatedObjects)
            {
                go.SetActive(false);
            }

            if (LoadingScreen)
            {
                LoadingScreen.SingelPlayerStartGame();
            }

            SpawnAudio();

            // Statistics are sized with the final player count from generateTypesOutOfFile.
            stats = new Utility.Statistics(player_count);

            // Fires last, after the bases, audio and statistics exist; it is skipped when no
            // handler is attached.
            if (AfterGenerationEvent != null)
                AfterGenerationEvent();
        }

        private void SpawnBackground()
        {
            // The background prefab goes at the world origin with the same rotation as the human
            // player's base.
            var rot = ownPlayerBase.transform.rotation;
            UnityEngine.Camera.main.backgroundColor = GetSkin().BackgroundColor;

            Instantiate(GetSkin().Background, Vector3.zero, rot);
        }

        public Level getLevelModel()
        {
            return LevelModel;
        }

        private void SpawnAudio()
        {
            if (LevelModel.IsBossLevel)
            {
                Instantiate(bossAudioControllerPref);
            }
            else
                Instantiate(audioControllerPref);
        }

        /// <summary>
        /// Every type except MOUNTAIN is built at once; mountains only get their type here and
        /// the true flag, because generateNewMontains builds them later.
        /// </summary>
        private bool IsLaterGeneratedFields(int type)
        {
            return (FieldType) type != FieldType.MOUNTAIN;
        }


        /// <summary>
        /// Copies each level cell onto the Field at the same (n, m): its type, bridge and optional
        /// star. It also counts distinct base owners. The first owner found is counted as the human
        /// player, and each later owner adds player_count - 1 to KIList. Example: if bases owned by
        /// players 0, 2, 2, 1 appear in that order, player_count becomes 1, then 2 (KIList gets 1),
        /// the duplicate 2 is skipped, then 3 (KIList gets 2). over2Player turns true once a third
        /// owner is found.
        /// </summary>
        public void generateTypesOutOfFile()
        {
            var PlayerAdded = new List<int>();

            foreach (Field field in Fields)
            {
                var f = LevelModel.GetField();
                if (IsLaterGeneratedFields(f[field.n, field.m].Type))
                {
                    field.changeFieldType((FieldType)f[field.n, field.m].Type);
                }
                else
                {
                    field.changeFieldType((FieldType)f[field.n, field.m].Type, true);
                }

                field.Bridge = f[field.n, field.m].Bridge;

                if (f[field.n, field.m].HasCollectAbleStar)
                {
                    SP_SpawnStar(field);
                }

                // Checks the type just assigned to the field, so a cell marked BASE in the level
                // is counted here.
                if (field.GetFieldType() == FieldType.BASE)
                {
                    // A second base cell of the same player only skips counting, because this
                    // check is the last step of the loop body.
                    if(PlayerAdded.Contains(f[field.n, field.m].Player))
                        continue;
                    PlayerAdded.Add(f[field.n, field.m].Player);

                    player_count++;
                    
                    //player 0 is base of human player, every player except player 0 is a ai and gets added to the ki list.
                    if (player_count != 1)
                    {
                        KIList.Add(player_count - 1);
                    }
                    over2Player = (player_count > 2);
                }
            }
        }

        public void SP_SpawnStar(Field f)
        {
            // The star sits at the field's position and rotation and keeps a reference back to
            // that field through myField.
            var starObj = Instantiate(Settings.main.CollectAbleStarPrefab, f.transform.position, f.transform.rotation);
            starObj.GetComponent<CollectAbleStar>().myField = f;
        }

        /// <summary>
        /// Makes two passes over Fields. The first maps each base owner to the team of the first
        /// base cell found for that owner. The second pass spawns objects for every base cell.
        /// teams is sized by the number of distinct owners but indexed by player id, so the ids
        /// must run from 0 to count - 1; for example, players {0, 1} give a teams array of length
        /// 2.
        /// </summary>
        public void SP_spawnBases()
        {
            Dictionary<int, int> d = new Dictionary<int, int>();
            int player = 0;
            int team = 0;
            var f = LevelModel.GetField();
            foreach (Field field in Fields)
            {
                if (field.GetFieldType() == FieldType.BASE)
                {
                    player = f[field.n, field.m].Player;
                    team = f[field.n, field.m].Team;
                    if (!d.ContainsKey(player))
                    {
                        d.Add(player, team);
                    }
                }
            }

            teams = new int[d.Count];
            foreach (int i in d.Keys)
            {
                teams[i] = d[i];
            }

            foreach (Field field in Fields)
            {
                if (field.GetFieldType() == FieldType.BASE)
                {
                    player = f[field.n, field.m].Player;
                    team = f[field.n, field.m].Team;
                    
                    // Unit meshes for each base cell are built from the mesh of the unit prefab
                    // chosen by that cell's UnitType.
                    Settings.main.GenerateUnitMeshesForPlayer(player, team,
                        Settings.main.UnitPrefabs[f[field.n, field.m].UnitType].GetComponent<Unit>().ownMeshRenderer
                            .sharedMesh);

                    // Only the base whose owner equals the player field becomes the human base,
                    // which sets team, ownPlayerBase, ownPlayerSpawnPoint and
                    // PlayerController.Player.
                    if (player == this.player)
                    {
                        this.team = team;
                        this.player = player;

                        //implementation of player base

                        //calculate the forward orientation of the base
                        //and give the base the forward field to spawn the first unit on.


                        Field forward;
                        // Direction indexes getNeighbors' array: 0 is n+1, 1 is n-1, 2 is m+1 and
                        // 3 is m-1. A direction that points off the grid gives null.
                        var direction = f[field.n, field.m].Direction;
                        forward = (getNeighbors(field))[direction];

                        // -(field - forward) equals forward - field, so the base looks toward its
                        // forward field.
                        Quaternion Rotation = Quaternion.LookRotation(-(field.transform.position - forward.transform.position).normalized);

                        GameObject baseObject = Instantiate(Settings.main.BasePrefabs[f[field.n, field.m].BaseType],
                            new Vector3(field.transform.position.x, 0, field.transform.position.z), Rotation);
                        NetworkServer.Spawn(baseObject);

                        baseObject.GetComponent<Base>().ChangePlayerAndTeam(player, team);
                        baseObject.GetComponent<Base>().Prefab_Knight = Settings.main.UnitPrefabs[f[field.n, field.m].UnitType];
                        baseObject.GetComponent<Base>().GiveField(field.n, field.m);
                        baseObject.GetComponent<Base>().WinScreenScript = WinScreenObject.GetComponent<WinScreen>();
                        ownPlayerBase = baseObject.GetComponent<Base>();

                        // Places the spawn point four world units from the base toward the forward
                        // field; for example, a base at (0,0,0) with forward at (10,0,0) gives
                        // (4,0,0).
                        Vector3 targetPosition = baseObject.transform.position + (forward.transform.position - baseObject.transform.position).normalized * 4;
                        GameObject spawn = Instantiate(Gamefield.Prefab_Spawn, targetPosition, Rotation);
                        NetworkServer.Spawn(spawn);
                        baseObject.GetComponent<Base>().SpawnPoint = spawn;

                        SpawnScript spawnScript = spawn.GetComponent<SpawnScript>();
                        spawnScript.BaseScript = baseObject.GetComponent<Base>();
                        spawnScript.Player = player;
                        spawnScript.Team = team;
                        spawnScript.Prefab_Knight = Settings.main.UnitPrefabs[f[field.n, field.m].UnitType];
                        spawnScript.FeldScript = this;
                        spawnScript.StayField = field;
                        spawnScript.ForwardField = forward;
                        // A MaxUnitCount of -1 in the level means the Settings default is used
                        // instead.
                        var maxCount = f[field.n, field.m].MaxUnitCount;
                        if (maxCount == -1)
                            spawnScript.max_enemy = Settings.main.DefaultMaxUnitCount;
                        else
                            spawnScript.max_enemy = f[field.n, field.m].MaxUnitCount;
                        ownPlayerSpawnPoint = spawnScript;
                        
                        
                        gameObject.GetComponent<PlayerController>().Player = player;
                    }

                    // Runs only when generateKI is set (Start sets it true) and this owner id
                    // appears among the KIList values built in generateTypesOutOfFile.
                    if (generateKI && KIList.Contains(player))
                    {
                        Field forward;
                        var direction = f[field.n, field.m].Direction;
                        forward = (getNeighbors(field))[direction];

                        //start boss
                        Quaternion Rotation =
                            Quaternion.LookRotation(-(field.transform.position - forward.transform.position).normalized);

                        // On boss levels the prefab chosen by LevelModel.BossType takes the place
                        // of the base, and the base cell is turned into EMPTY.
                        if (LevelModel.IsBossLevel)
                        {
                            GameObject boss;
                            boss = Instantiate(Settings.main.BossPrefabs[LevelModel.BossType],
                                new Vector3(field.transform.position.x, 0, field.transform.position.z), Rotation);


                            field.changeFieldType(FieldType.EMPTY, true);
                            NetworkServer.Spawn(boss);
                            boss.transform
                                .SetParent(UnitParent
                                    .transform);

                            // Each boss component is looked up separately: a Unit, a World2Boss or
                            // a BossWorld3. Every one that is present gets configured, and any
                            // that is absent is skipped.
                            var bossUnit = boss.GetComponent<Unit>();

                            if (bossUnit != null)
                            {
                                Settings.main.GenerateUnitMeshesForPlayer(player, team,
                                    boss.GetComponent<Bosses.World1.BossUnit>().ownMeshRenderer.sharedMesh);
                                bossUnit.lastArrowField = field;
                                bossUnit.currentField = field;
                                // Starts the boss on its base cell, heading toward the forward
                                // field.
                                bossUnit.SendUpdateNextField(forward.n, forward.m);
                                bossUnit.InitialKnight(player, team);
                                boss.GetComponent<AiScripts.BossAI>().Player = player;
                                boss.GetComponent<AiScripts.BossAI>().Team = team;
                                boss.GetComponent<AiScripts.BossAI>().WinScreenScript =
                                    WinScreenObject.GetComponent<WinScreen>();
                            }

                            var w2boss = boss.GetComponent<Bosses.World2.World2Boss>();
                            if (w2boss != null)
                            {
                                w2boss.Player = player;
                                w2boss.Team = team;
                                w2boss.GetComponent<Bosses.World2.BossSpawnPart>().Prefab_Knight = Settings.main.UnitPrefabs[f[field.n, field.m].UnitType];

                                // The World2 boss is moved to a fixed world position, whatever
                                // cell its base was on.
                                w2boss.transform.position = new Vector3(0, 30, -330);
                            }

                            var w3boss = boss.GetComponent<Bosses.World3.BossWorld3>();
                            if (w3boss != null)
                            {
                                w3boss.CurrentField = field;
                            }
                        }
                        else
                        {
                            // Non-boss AI bases get the same base and spawn-point setup as the
                            // human base but do not set ownPlayerBase.
                            GameObject baseObject = Instantiate(Settings.main.BasePrefabs[f[field.n, field.m].BaseType],
                                new Vector3(field.transform.position.x, 0, field.transform.position.z), Rotation);
                            NetworkServer.Spawn(baseObject);

                            baseObject.GetComponent<Base>().ChangePlayerAndTeam(player, team);
                            baseObject.GetComponent<Base>().Prefab_Knight = Settings.main.UnitPrefabs[f[field.n, field.m].UnitType];
                            baseObject.GetComponent<Base>().GiveField(field.n, field.m);
                            baseObject.GetComponent<Base>().WinScreenScript = WinScreenObject.GetComponent<WinScreen>();

                            Vector3 targetPosition = baseObject.transform.position +
                                                     (forward.transform.position - baseObject.transform.position).normalized * 4;
                            GameObject spawn = Instantiate(Gamefield.Prefab_Spawn, targetPosition, Rotation);
                            NetworkServer.Spawn(spawn);


                            SpawnScript spawnScript = spawn.GetComponent<SpawnScript>();
                            spawnScript.BaseScript = baseObject.GetComponent<Base>();
                            spawnScript.Player = player;
                            spawnScript.Team = team;
                            spawnScript.Prefab_Knight = Settings.main.UnitPrefabs[f[field.n, field.m].UnitType];
                            spawnScript.FeldScript = this;
                            spawnScript.StayField = field;
                            spawnScript.ForwardField = forward;
                            var maxCount = f[field.n, field.m].MaxUnitCount;
                            if (maxCount == -1)
                                spawnScript.max_enemy = Settings.main.DefaultMaxUnitCount;
                            else
                                spawnScript.max_enemy = f[field.n, field.m].MaxUnitCount;

                            baseObject.GetComponent<Base>().SpawnPoint = spawn;

                            // Enables the AI and links it to the owner, team and base it controls.
                            baseObject.GetComponent<AiScripts.AI>().enabled = true;
                            baseObject.GetComponent<AiScripts.AI>().Player = player;
                            baseObject.GetComponent<AiScripts.AI>().Team = team;
                            baseObject.GetComponent<AiScripts.AI>().OwnBase = baseObject.GetComponent<Base>();
                        }
                    }

                    player++;
                }
            }
        }

        /// <summary>
        /// Returns four slots in the order +n, -n, +m, -m. A slot is null where the neighbor would
        /// fall outside the n by m grid; for example, a field at n = 0 has a null slot 1.
        /// </summary>
        private Field[] getNeighbors(Field field)
        {
            Field[] neighbors = new Field[4];
            if (field.n + 1 < n)
            {
                neighbors[0] = Fields[field.n + 1, field.m].GetComponent<Field>();
            }
            if (field.n - 1 >= 0)
            {
                neighbors[1] = Fields[field.n - 1, field.m].GetComponent<Field>();
            }
            if (field.m + 1 < m)
            {
                neighbors[2] = Fields[field.n, field.m + 1].GetComponent<Field>();
            }
            if (field.m - 1 >= 0)
            {
                neighbors[3] = Fields[field.n, field.m - 1].GetComponent<Field>();
            }

            return neighbors;
        }


        /// <summary>
        /// Copies the skybox material and sets the TimeOfDay gradient from the skin's two
        /// background colors. The result of FindObjectOfType is used directly, so a TimeOfDay must
        /// exist in the scene.
        /// </summary>
        public void SP_Camera(int l)
        {
            RenderSettings.skybox = Instantiate(RenderSettings.skybox);

            var dayNightCycle = FindObjectOfType<TimeOfDay>();

            dayNightCycle.colorTop = GetSkin().BackgroundColor;
            dayNightCycle.colorBottom = GetSkin().BackgroundColorTwo;

        }

        /// <summary>
        /// Static collections are cleared first because they live outside any scene and would
        /// otherwise keep entries from the last field.
        /// </summary>
        void Start()
        {
            _Main = this;
            AbilityScript.EffectedFields.Clear();
            UnitAttack.AttackList.Clear();
            UnitBlockAndCurrentField.FieldRectLink.Clear();
            UnitBlockAndCurrentField.RectFieldLink.Clear();
            UnitBlockAndCurrentField.Bases.Clear();
            UnitBlockAndCurrentField.RectDirty = true;
            
            
            var sm = Singleplayer.SinglePlayerNetworkManager.main;
            
            generateKI = true;
            
            LoadingScreen.setLoadingScreenActiv(1, 1);

            Level = sm.Level;

            // With UseSeed the stored random state is restored so generation repeats; otherwise
            // the current state is stored in the level so this run can be reproduced.
            if (Level.UseSeed)
                Random.state = Level.SeedState;
            else
                Level.SeedState = Random.state;
            
            SP_GenerateGameField(Level);
        }

        private void UNetVersion()
        {

        }

        /// <summary>
        /// Adds no data of its own and returns whatever the base class reports it wrote.
        /// </summary>
        public override bool OnSerialize(NetworkWriter writer, bool forceAll) //NetworkWriter is the empty pot and bool forceAll is to decide if all variabels must be send
        {
            bool retVal = false;
            retVal |= base.OnSerialize(writer, forceAll);
            return retVal;
        }

        public override void OnDeserialize(NetworkReader reader, bool initialState)
        {
            base.OnDeserialize(reader, initialState);
        }
    }
}
