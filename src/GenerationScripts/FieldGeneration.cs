/*
 * Builds the game board for a networked match on Unity's UNet layer, and then places each player's
 * base on it. startGame seeds Unity's random generator from the lobby seed and runs
 * GenerateGameField. That method creates one Field per cell and marks the base cells. It then
 * scatters special fields, mountains and walls in mirrored or rotated sets, adds layered dirt
 * cliff pieces around the board edges and the open cells, and merges static meshes by material.
 * Bases and spawn points are created only on the server. A client asks for its base with
 * SpawnBaseMessage, and the server's RPC lets the owning client find its base, its spawn point and
 * its camera pose. The shared Fields array is indexed [column n, row m] and is read by almost
 * every method.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Brimerel.AiScripts;
using Brimerel.BaseScripts;
using Brimerel.Enumerations;
using Brimerel.LevelScripts;
using Brimerel.NetworkScripts;
using Brimerel.Singleplayer;
using Brimerel.Skills;
using Brimerel.UI;
using Brimerel.UnitScripts;
using Brimerel.Utility;
using UnityEngine;
using UnityEngine.Networking;

namespace Brimerel.GenerationScripts
{
	public class FieldGeneration : NetworkBehaviour
	{
		/// <summary>
		/// Message type used in two places: clients send SpawnBaseMessage with it in spawnBases,
		/// and the server's Start registers OnSpawnbaseMessage for it. Both ends must use the same
		/// value.
		/// </summary>
		private const short SPAWN_BASE_MESSAGE_ID = 48;
		protected const int MountainProbability = 2;
		/// <summary>
		/// Vertex budget that batchStaticField checks before it adds a mesh to a material group.
		/// Because the check runs before the add, a group can end up larger than this by at most
		/// one mesh's vertex count.
		/// </summary>
		private const int maxVerteciesCount = 55000;
		public delegate void FieldGeneratedNotification();
		/// <summary>
		/// Static, so it outlives this component. OnDestroy sets it to null, which drops every
		/// subscriber when the generator is destroyed.
		/// </summary>
		public static FieldGeneratedNotification AfterGenerationEvent;
		protected static FieldGeneration _Main;
		/// <summary>
		/// Lazy singleton. It normally returns the instance stored by Awake. If it is read before
		/// Awake runs, or after that object was destroyed (Unity's == null is true for destroyed
		/// objects), it searches the scene once and caches the result.
		/// </summary>
		public static FieldGeneration main {
			get { 
				if (_Main == null)
				{
					_Main = FindObjectOfType<FieldGeneration>();
				}
				return _Main;
			}
		}
		/// <summary>
		/// Supplies the World used by createDirt and the Skin read by GetSkin. A null Skin falls
		/// back to the Settings default.
		/// </summary>
		public LevelScripts.Level Level;

		/// <summary>
		/// Serializable so the prefab references can be assigned in the inspector. Of these,
		/// generation here instantiates Prefab_Field, Prefab_Base and Prefab_Spawn.
		/// </summary>
		[Serializable]
		public struct GameField
		{
			public GameObject Prefab_Field;
			public GameObject Prefab_Basic_GameField;
			public GameObject Prefab_Base;
			public GameObject Prefab_ARROW;
			public GameObject Prefab_KI_ARROW;
			public GameObject Prefab_Spawn;
		}

		public GameField Gamefield;
		/// <summary>
		/// Player indices whose bases spawnBases creates as AI when generateKI is set.
		/// ArrayList.Contains compares boxed ints by value, so Contains(i) matches an int that was
		/// stored earlier.
		/// </summary>
		public ArrayList KIList = new ArrayList();
		public Camera MainCamera;
		public GameObject Knight;
		public GameObject FieldParent;
		/// <summary>
		/// Created by generateDirt as a child of FieldParent. Every dirt piece is parented under
		/// it.
		/// </summary>
		private GameObject DirtParent;
		public GameObject UnitParent;
		public GameObject WinScreenObject;
		public LoadingScreen LoadingScreen;
		/// <summary>
		/// ownPlayerSpawnPoint and ownPlayerBase are filled by configureAfterBaseSpawn for the
		/// local player only.
		/// </summary>
		public SpawnScript ownPlayerSpawnPoint;
		public Base ownPlayerBase;
		/// <summary>
		/// Indexed [n, m], where the first index is the column (world x) and the second is the row
		/// (world z, decreasing as m grows). createField fills it.
		/// </summary>
		public Field[,] Fields;
		/// <summary>
		/// Written only by GenerateTexture.
		/// </summary>
		public Texture2D texture;
		public bool running;

		// Darstellung
		public int player, player_count;
		/// <summary>
		/// over2Player switches the scatter methods from two-way point symmetry to four-way
		/// rotation, and makes calculateBaseField add the two side bases.
		/// </summary>
		public bool over2Player, generateKI;
		/// <summary>
		/// Board width and height in cells. startGame passes FieldSize for both, so the board is
		/// square. The four-way rotation formulas rely on this, because they mix n and m indices.
		/// </summary>
		public int n, m, team;
		public int[] teams;

		//Statistics
		public Statistics stats;

		/// <summary>
		/// Prefab pools copied from the skin in generateDirt. Plain, Inner and Outer hold straight
		/// faces, inner corners and outer corners. "Last" is used where a face has no continuation
		/// one layer deeper, and "First" is the extra rim piece added at layer 0.
		/// </summary>
		private GameObject[] Dirt;
		private GameObject[] DirtInner;
		private GameObject[] DirtOuter;
		private GameObject[] DirtLast;
		private GameObject[] DirtInnerLast;
		private GameObject[] DirtOuterLast;
		private GameObject[] DirtFirst;
		private GameObject[] DirtInnerFirst;
		private GameObject[] DirtOuterFirst;
		/// <summary>
		/// Vertical range fed to createVerticalUV. With the defaults, world height -60 gets V = 0
		/// and height 5 gets V = 1.
		/// </summary>
		public float DirtGradientStart = -60f;
		public float DirtGradientEnd = 5f;

		/// <summary>
		/// The call order matters. Base cells are marked while the fields are created. The scatter
		/// steps only overwrite EMPTY cells and keep base fronts clear, so they must come after
		/// that. generateDirt reads HOLE and WATER types, so it needs the final layout.
		/// batchStaticField merges whatever static meshes exist at that point, so it runs last.
		/// </summary>
		public void GenerateGameField(int n, int m, OwnLobbyManager manager)
		{
			teams = manager.PlayerInTeam;
			over2Player = manager.numPlayers > 2;
			player_count = manager.numPlayers;
			this.n = n;
			this.m = m;
			// Sizes the per-player mesh array before any base spawn calls
			// GenerateUnitMeshesForPlayer.
			Settings.main.GeneratePlayerMeshArray(player_count);
			generateFields(n, m);
			generateSpecialFields();
			generateMountains();
			generateWallFields();
			spawnNormalFields();

			generateDirt();
			batchStaticField();

			// Created and deleted messages share one handler, which branches on msgType.
			NetworkServer.RegisterHandler(Field.FieldMessageDeletedMsgTyp, OnFieldUpdated);
			NetworkServer.RegisterHandler(Field.FieldMessageCreatedMsgTyp, OnFieldUpdated);
			//client das field einfriert
			manager.client.RegisterHandler(Field.FieldMessageUpdateFreeze, OnFreezeUpdated);
			// Reports board building as finished to the loading screen. Bases are spawned later,
			// through StartBaseSpawning.
			LoadingScreen.SendFinishBuilding(1);
		}

		public void StartBaseSpawning()
		{
			spawnBases();
		}

		/// <summary>
		/// Re-applies the current type, with false as the second argument, to empty and base cells.
		/// createField had set those with true. The other types were already set with false by the
		/// scatter methods.
		/// </summary>
		protected void spawnNormalFields()
		{
			foreach(Field f in Fields)
			{
				if(f.GetFieldType() == FieldType.EMPTY)
				{
					f.changeFieldType(FieldType.EMPTY, false);
				}
				if(f.GetFieldType() == FieldType.BASE)
				{
					f.changeFieldType(FieldType.BASE, false);
				}
			}
		}

		/// <summary>
		/// Groups enabled, static child renderers of FieldParent by material name and disables the
		/// originals. It then builds one combined child object per group. A name is split into
		/// suffixed groups when a group passes maxVerteciesCount.
		/// </summary>
		public void batchStaticField()
        {
			Dictionary<string, ArrayList> fields = new Dictionary<string, ArrayList>();
			Dictionary<string, int> count = new Dictionary<string, int>();
			ArrayList renderers = new ArrayList();
			renderers.AddRange(FieldParent.GetComponentsInChildren<MeshRenderer>());
			// GetComponentsInChildren includes FieldParent itself, so its own renderer is taken
			// out and never merged into its children.
			renderers.Remove(FieldParent.GetComponent<MeshRenderer>());
			foreach (MeshRenderer meshRenderer in renderers)
			{
				// Renderers disabled at the end of this block, and the new combined objects (not
				// static), are skipped if this runs again.
				if (meshRenderer.enabled && meshRenderer.gameObject.isStatic)
				{
					string name = meshRenderer.sharedMaterial.name;
					// Overflow naming, traced: if "Grass" already holds 56000 vertices, the loop
					// tries "Grass1". If "Grass1" does not exist yet, the loop stops and a new
					// group is started. If it exists with 12000, the mesh joins it. If it also
					// exceeds the budget, "Grass2" is tried next.
					if (count.ContainsKey(name))
					{
                        int c = count[name];
                        int a = 1;
                        while (count.ContainsKey(name) && c>maxVerteciesCount)
                        {
                            name = meshRenderer.sharedMaterial.name + a;
							if (count.ContainsKey(name))
							{
								c = count[name];
							}
							a++;
						}
					}
					if (!fields.ContainsKey(name))
					{
						fields.Add(name, new ArrayList());
						count.Add(name, 0);
					}
					// The original renderer is hidden because its mesh will be drawn as part of
					// the combined object.
					meshRenderer.enabled = false;
					MeshFilter meshFilter = meshRenderer.GetComponent<MeshFilter>();
					count[name] += meshFilter.mesh.vertexCount;
					fields[name].Add(meshFilter);
				}
			}
			foreach (string f in fields.Keys)
			{
				// Each group has at least one filter, because a key is only added when a renderer
				// is about to be stored under it, so meshFilters[0] exists.
				MeshFilter[] meshFilters = (MeshFilter[])fields[f].ToArray(typeof(MeshFilter));
				GameObject combinedMesh = new GameObject(f);
				combinedMesh.transform.parent = FieldParent.transform;
				// Every filter in a group shares a material name, so the first filter's material
				// is used for the whole combined mesh.
				MeshUtility.CombineMeshes(combinedMesh, meshFilters, meshFilters[0].GetComponent<MeshRenderer>().sharedMaterial);
				combinedMesh.GetComponent<MeshRenderer>().enabled = true;
			}
		}

		/// <summary>
		/// Moves this object (which carries the camera setup) to a fixed pose. The base's right
		/// vector is turned 53.3 degrees around Y, and both it and the base's up vector are scaled
		/// by 100.
		/// </summary>
		public void Camera(int l)
		{
			Vector3 pos = Vector3.zero;
			Vector3 dirVect = ownPlayerBase.transform.right;
			pos = Quaternion.Euler(0, 53.3f, 0f) * dirVect;
			// The offset is measured from the world origin, which is the board centre, not from
			// the base. Example: right (1,0,0) and up (0,1,0) give about (59.8, 100, -80.1).
			// LookAt then aims at the base.
			pos = 100 * pos + 100 * ownPlayerBase.transform.up;
			transform.position = pos;
			transform.LookAt(ownPlayerBase.transform);
		}

		/// <summary>
		/// Reads a freeze message and ignores it if the coordinates fall outside the board.
		/// Freezing also clears every arrow on the field for the local player. Unfreezing only
		/// lifts the freeze.
		/// </summary>
		public void OnFreezeUpdated(NetworkMessage netMsg)
		{
			Field.FieldFreezeMessage msg = netMsg.ReadMessage<Field.FieldFreezeMessage>();
			if (!IsOnField(msg.N, msg.M))
			{
				return;
			}
			Field f = Fields[msg.N, msg.M].GetComponent<Field>();
			if(msg.Freeze)
			{
				f.FreezeField(msg.Duration);
				f.RemoveAllArrows(player, isServer);
			} else {
				f.UnFreezeField();
			}
		}

		//benutzt FieldMessage message und netMsg um zu wissen welche richtung gesetzt werden soll (setNewDirection()) und um das feld zu ermitteln
		public void OnFieldUpdated(NetworkMessage netMsg)
		{
			// Server side. The message is dropped unless both cells are on the board and Player
			// indexes nextFields. A Created message then adds the target cell to that player's
			// list, and a Deleted message removes it.
			Field.FieldMessage msg = netMsg.ReadMessage<Field.FieldMessage>();
			if (!IsOnField(msg.N, msg.M) || !IsOnField(msg.NNext, msg.MNext))
			{
				return;
			}
			Field field = Fields[msg.N, msg.M].GetComponent<Field>();
			if (msg.Player < 0 || msg.Player >= field.nextFields.Length)
			{
				return;
			}
			if(netMsg.msgType == Field.FieldMessageCreatedMsgTyp)
			{
				field.nextFields[msg.Player].Add(Fields[msg.NNext, msg.MNext].GetComponent<Field>());
			} else if(netMsg.msgType == Field.FieldMessageDeletedMsgTyp)
			{
				field.nextFields[msg.Player].Remove(Fields[msg.NNext, msg.MNext].GetComponent<Field>());
			}
		}

		/// <summary>
		/// Returns false while Fields has not been built yet, so messages that arrive before
		/// generation are ignored. On an 11×11 board, (10,0) passes and (11,0) fails.
		/// </summary>
		private bool IsOnField(int i, int j)
		{
			return Fields != null && i >= 0 && j >= 0 && i < Fields.GetLength(0) && j < Fields.GetLength(1);
		}

		//erstellt jedes einzelne feld
		public void generateFields(int n, int m)
		{
			// Cells are 10 units apart. Integer division centres odd sizes: with n = m = 11,
			// (11-1)/2 = 5, so x runs from -50 to 50 and z from 50 down to -50. With n = 10, x
			// runs from -40 to 50.
			Quaternion rotation = new Quaternion();
			rotation.eulerAngles = new Vector3(0, 0, 0);
			float x = (10 * -((n - 1) / 2));                   //Zeile

			float y = (10 * ((m - 1) / 2));                     //Linie
			Fields = new Field[n, m];
			// The outer loop walks rows (i < m) and the inner loop walks columns (j < n). Row 0 is
			// the one with the largest z.
			for (int i = 0; i < m; ++i)
			{
				// x is reset to the left edge at the start of each row.
				x = (10 * -((n - 1) / 2));
				for (int j = 0; j < n; ++j)
				{
					createField(i, j, x, y, rotation);
					x = x + 10;
				}
				y = y - 10;
			}
		}

		//erstellt bzw inizialisiert jedes einzelne Feld
		public void createField(int i, int j, float x, float y, Quaternion rotation)
		{
			// y from generateFields becomes world z. The small height of 0.01 lifts the cell just
			// above zero.
			GameObject field = Instantiate(Gamefield.Prefab_Field, new Vector3(x, 0.01f, y), rotation);
			Field feldScript = field.GetComponent<Field>();
			// Stored at [column, row]. The same order is used by n and m on the Field below and by
			// every lookup in this class.
			Fields[j, i] = feldScript;
			if (calculateBaseField(x, y))
			{
				feldScript.changeFieldType(FieldType.BASE, true);
			}
			else
			{
				feldScript.changeFieldType(FieldType.EMPTY, true);
			}

			feldScript.n = j;
			feldScript.m = i;
			feldScript.setScript(this);
			field.transform.parent = FieldParent.transform;
		}

		/// <summary>
		/// Takes world coordinates. With two players, bases sit in the centre column one row in
		/// from the top and bottom edges. With more than two players, they also sit in the centre
		/// row one column in from the left and right edges.
		/// </summary>
		protected bool calculateBaseField(float x, float y)
		{
			if (!over2Player)
				return (x == 0) && (y == 10 * ((m - 2) / 2) || y == -(10 * ((m - 2) / 2)));
			else
				return (x == 0) && (y == 10 * ((m - 2) / 2) || y == -(10 * ((m - 2) / 2)))
				   || (y == 0) && (x == 10 * ((n - 2) / 2) || x == -(10 * ((n - 2) / 2)));
		}

		//erstellt bzw berechnet zufallige löcher
		protected void generateSpecialFields()
		{
			// Number of placements still to make. For n = 11 this is 5 to 9, since the upper bound
			// is exclusive. Each success places two or four cells but lowers sF by one.
			int sF = UnityEngine.Random.Range(n / 2, n - 1);
			int last = sF;
			int c = 0;
			// c counts every attempt that places nothing and is never reset. The loop ends after
			// n*3 failed draws (33 on an 11-wide board) even if sF is still above zero.
			while (sF > 0 && c < n * 3)
			{
				int rndN;
				int rndM;
				if (!over2Player)
				{
					rndN = UnityEngine.Random.Range(0, n);
					rndM = UnityEngine.Random.Range(0, m);
				}
				else
				{
					// With four-way symmetry, draws are limited to a wedge: column below n/2 and
					// row between rndN and m-2-rndN. The three rotated copies then cover the rest
					// of the board.
					rndN = UnityEngine.Random.Range(0, n / 2);
					rndM = UnityEngine.Random.Range(rndN, m - 1 - rndN);
				}

				if (Fields[rndN, rndM].GetComponent<Field>().GetFieldType() == FieldType.EMPTY)
				{
					if (!over2Player)
					{
						// Point reflection through the centre cell. With n = m = 11, (2,3) maps to
						// (8,7). The centre (5,5) maps to itself, so one cell then uses up a whole
						// placement.
						int oppN = n / 2 - rndN + n / 2;
						int oppM = m / 2 - rndM + m / 2;
						if (Fields[oppN, oppM].GetComponent<Field>().GetFieldType() == FieldType.EMPTY)
						{
							int fieldtyp;
							// The last three placements use types 3, 2 and 1 in turn, so each of
							// those appears at least once when sF reaches them. Larger counts draw
							// a random type from 1 to 3.
							switch (sF)
							{
								case 1:
									fieldtyp = sF;
									break;
								case 2:
									fieldtyp = sF;
									break;
								case 3:
									fieldtyp = sF;
									break;
								default:
									fieldtyp = UnityEngine.Random.Range(1, 4);
									break;
							}
							Fields[rndN, rndM].GetComponent<Field>().changeFieldType((FieldType)fieldtyp, false);
							Fields[oppN, oppM].GetComponent<Field>().changeFieldType((FieldType)fieldtyp, false);
							sF--;
						}
					}else if (Fields[n - 1 - rndM, rndN].GetComponent<Field>().GetFieldType() == FieldType.EMPTY
							 && Fields[n - 1 - rndN, m - 1 - rndM].GetComponent<Field>().GetFieldType() == FieldType.EMPTY
							 && Fields[rndM, n - 1 - rndN].GetComponent<Field>().GetFieldType() == FieldType.EMPTY)
					{
						int fieldtyp;
						switch (sF)
						{
							case 1:
								fieldtyp = sF;
								break;
							case 2:
								fieldtyp = sF;
								break;
							case 3:
								fieldtyp = sF;
								break;
							default:
								fieldtyp = UnityEngine.Random.Range(1, 4);
								break;
						}
						Fields[rndN, rndM].GetComponent<Field>().changeFieldType((FieldType)fieldtyp, false);
						Fields[n - 1 - rndM, rndN].GetComponent<Field>().changeFieldType((FieldType)fieldtyp, false);
						Fields[n - 1 - rndN, m - 1 - rndM].GetComponent<Field>().changeFieldType((FieldType)fieldtyp, false);
						Fields[rndM, n - 1 - rndN].GetComponent<Field>().changeFieldType((FieldType)fieldtyp, false);
						sF--;
					}
				}


				// A changed sF means a placement succeeded. Otherwise this counts toward the
				// failure cap.
				if (last == sF)
				{
					c++;
				}
				else
				{
					last = sF;
				}
			}
		}

		/// <summary>
		/// Scatters mountains of a random type (5 or 6) in symmetric sets. It first blocks the cell
		/// directly in front of each base, toward the centre, and that cell's two side neighbours,
		/// so base exits stay open.
		/// </summary>
		protected void generateMountains()
        {
			ArrayList blocked = new ArrayList();
			ArrayList blocked2 = new ArrayList();
			foreach (Field f in Fields)
			{
				if (f.GetFieldType() == FieldType.BASE)
				{
					blocked2.Add(f);
				}
            }
			foreach (Field f in blocked2)
            {
				Field feld;
				// Bases in the middle row are side bases and face along n. Bases above the middle
				// (smaller m) face +m, and bases below face -m. Example: the base at (5,1) blocks
				// (5,2), (6,2) and (4,2).
				if(f.m == m / 2)
				{
					if(f.n < n / 2)
					{
						feld = Fields[f.n + 1, f.m];
						blocked.Add(Fields[f.n + 1, f.m + 1]);
						blocked.Add(Fields[f.n + 1, f.m - 1]);
					} else
					{
						feld = Fields[f.n - 1, f.m];
						blocked.Add(Fields[f.n - 1, f.m + 1]);
						blocked.Add(Fields[f.n - 1, f.m - 1]);
					}
				}else if(f.m < m / 2)
				{
					feld = Fields[f.n, f.m + 1];
					blocked.Add(Fields[f.n + 1, f.m + 1]);
					blocked.Add(Fields[f.n - 1, f.m + 1]);
				} else
				{
					feld = Fields[f.n, f.m - 1];
					blocked.Add(Fields[f.n + 1, f.m - 1]);
					blocked.Add(Fields[f.n - 1, f.m - 1]);
				}
				blocked.Add(feld);
			}
			// The count may be zero, meaning no mountains. For n = 11 it ranges 0 to 7 with two
			// players and 0 to 5 otherwise.
			int mountainChance;
			if (!over2Player)
				mountainChance = UnityEngine.Random.Range(0, n / 2 + 3);
			else
				mountainChance = UnityEngine.Random.Range(0, n / 2 + 1);
			int last = mountainChance;
			int c = 0;
			while (mountainChance > 0 && c < n * 3)
			{
				int type = UnityEngine.Random.Range(5, 7);
				//Random zahl zwischen von 0 bis zur Anzahl der Felder
				int rndN;
				int rndM;
				if (!over2Player)
				{
					rndN = UnityEngine.Random.Range(0, n);
					rndM = UnityEngine.Random.Range(0, m);
				}
				else
				{
					rndN = UnityEngine.Random.Range(0, n / 2);
					rndM = UnityEngine.Random.Range(rndN, m - 1 - rndN);
				}


				// Only the drawn cell is tested against the blocked list. The mirrored or rotated
				// cells just need to be EMPTY.
				if (Fields[rndN, rndM].GetComponent<Field>().GetFieldType() == FieldType.EMPTY && !blocked.Contains(Fields[rndN, rndM]))
				{
					if (!over2Player)
					{
						int oppN = n / 2 - rndN + n / 2;
						int oppM = m / 2 - rndM + m / 2;
						if (Fields[oppN, oppM].GetComponent<Field>().GetFieldType() == FieldType.EMPTY)
						{
							Fields[rndN, rndM].GetComponent<Field>().changeFieldType((FieldType)type, false);
							Fields[oppN, oppM].GetComponent<Field>().changeFieldType((FieldType)type, false);
							mountainChance--;
						}
					}else if (Fields[n - 1 - rndM, rndN].GetComponent<Field>().GetFieldType() == FieldType.EMPTY
							 && Fields[n - 1 - rndN, m - 1 - rndM].GetComponent<Field>().GetFieldType() == FieldType.EMPTY
							 && Fields[rndM, n - 1 - rndN].GetComponent<Field>().GetFieldType() == FieldType.EMPTY)
					{
						Fields[rndN, rndM].GetComponent<Field>().changeFieldType((FieldType)type, false);
						Fields[n - 1 - rndM, rndN].GetComponent<Field>().changeFieldType((FieldType)type, false);
						Fields[n - 1 - rndN, m - 1 - rndM].GetComponent<Field>().changeFieldType((FieldType)type, false);
						Fields[rndM, n - 1 - rndN].GetComponent<Field>().changeFieldType((FieldType)type, false);
						mountainChance--;
					}
				}


				if (last == mountainChance)
				{
					c++;
				}
				else
				{
					last = mountainChance;
				}
			}
		}

		/// <summary>
		/// Same symmetric scatter as generateMountains but with WALL cells. The centre cell is
		/// blocked as well. Each wall also gets one neighbour added with AddNotAllowedField, and
		/// that side turns with each rotated copy.
		/// </summary>
		protected void generateWallFields()
		{
			ArrayList blocked = new ArrayList();
			ArrayList blocked2 = new ArrayList();
			foreach (Field f in Fields)
			{
				if (f.GetFieldType() == FieldType.BASE)
				{
					blocked2.Add(f);
				}
			}

			// The centre cell is kept free of walls.
			blocked.Add(Fields[n/2, m/2]);
			foreach (Field f in blocked2)
			{
				Field feld;
				if (f.m == m / 2)
				{
					if (f.n < n / 2)
					{
						feld = Fields[f.n + 1, f.m];
						blocked.Add(Fields[f.n + 1, f.m + 1]);
						blocked.Add(Fields[f.n + 1, f.m - 1]);
					}
					else
					{
						feld = Fields[f.n - 1, f.m];
						blocked.Add(Fields[f.n - 1, f.m + 1]);
						blocked.Add(Fields[f.n - 1, f.m - 1]);
					}
				}
				else if (f.m < m / 2)
				{
					feld = Fields[f.n, f.m + 1];
					blocked.Add(Fields[f.n + 1, f.m + 1]);
					blocked.Add(Fields[f.n - 1, f.m + 1]);
				}
				else
				{
					feld = Fields[f.n, f.m - 1];
					blocked.Add(Fields[f.n + 1, f.m - 1]);
					blocked.Add(Fields[f.n - 1, f.m - 1]);
				}
				blocked.Add(feld);
			}
			int mountainChance;
			// Unlike mountains, the lower bound is 1, so at least one wall set is attempted.
			if (!over2Player)
				mountainChance = UnityEngine.Random.Range(1, n / 2 + 3);
			else
				mountainChance = UnityEngine.Random.Range(1, n / 2 + 1);
			int last = mountainChance;
			int c = 0;
			while (mountainChance > 0 && c < n * 3)
			{
				int type = (int)FieldType.WALL;
				//Random zahl zwischen von 0 bis zur Anzahl der Felder
				int rndN;
				int rndM;
				if (!over2Player)
				{
					rndN = UnityEngine.Random.Range(0, n);
					rndM = UnityEngine.Random.Range(0, m);
				}
				else
				{
					rndN = UnityEngine.Random.Range(0, n / 2);
					rndM = UnityEngine.Random.Range(rndN, m - 1 - rndN);
				}


				if (Fields[rndN, rndM].GetComponent<Field>().GetFieldType() == FieldType.EMPTY)
				{ 
					if (!blocked.Contains(Fields[rndN, rndM]))
					{
						int r;
						int[] rotations;
						if (!over2Player)
						{
							int oppN = n / 2 - rndN + n / 2;
							int oppM = m / 2 - rndM + m / 2;
							if (Fields[oppN, oppM].GetComponent<Field>().GetFieldType() == FieldType.EMPTY)
							{
								r = UnityEngine.Random.Range(0, 4);
								// Draws neighbour slots until a non-null one is found. This ends
								// as long as the cell has at least one neighbour.
								while (Fields[rndN, rndM].GetComponent<Field>().GetNeighbors()[r] == null)
								{
									r = UnityEngine.Random.Range(0, 4);
								}
								// rotations[k] is the image of direction r under k quarter turns.
								// The opposite copy in two-player mode therefore uses
								// rotations[2], the reverse direction.
								rotations = getAll4Rotations(r);
								Fields[rndN, rndM].GetComponent<Field>().changeFieldType((FieldType)type, false);
								Fields[rndN, rndM].GetComponent<Field>().AddNotAllowedField(Fields[rndN, rndM].GetComponent<Field>().GetNeighbors()[rotations[0]]);
								Fields[oppN, oppM].GetComponent<Field>().changeFieldType((FieldType)type, false);
								Fields[oppN, oppM].GetComponent<Field>().AddNotAllowedField(Fields[oppN, oppM].GetComponent<Field>().GetNeighbors()[rotations[2]]);
								mountainChance--;
							}
						}else if (Fields[n - 1 - rndM, rndN].GetComponent<Field>().GetFieldType() == FieldType.EMPTY
							 && Fields[n - 1 - rndN, m - 1 - rndM].GetComponent<Field>().GetFieldType() == FieldType.EMPTY
							 && Fields[rndM, n - 1 - rndN].GetComponent<Field>().GetFieldType() == FieldType.EMPTY)
						{

							r = UnityEngine.Random.Range(0, 4);
							while (Fields[rndN, rndM].GetComponent<Field>().GetNeighbors()[r] == null)
							{
								r = UnityEngine.Random.Range(0, 4);
							}
							rotations = getAll4Rotations(r);
							Fields[rndN, rndM].GetComponent<Field>().changeFieldType((FieldType)type, false);
							Fields[rndN, rndM].GetComponent<Field>().AddNotAllowedField(Fields[rndN, rndM].GetComponent<Field>().GetNeighbors()[rotations[0]]);
							Fields[n - 1 - rndM, rndN].GetComponent<Field>().changeFieldType((FieldType)type, false);
							Fields[n - 1 - rndM, rndN].GetComponent<Field>().AddNotAllowedField(Fields[n - 1 - rndM, rndN].GetComponent<Field>().GetNeighbors()[rotations[1]]);
							Fields[n - 1 - rndN, m - 1 - rndM].GetComponent<Field>().changeFieldType((FieldType)type, false);
							Fields[n - 1 - rndN, m - 1 - rndM].GetComponent<Field>().AddNotAllowedField(Fields[n - 1 - rndN, m - 1 - rndM].GetComponent<Field>().GetNeighbors()[rotations[2]]);
							Fields[rndM, n - 1 - rndN].GetComponent<Field>().changeFieldType((FieldType)type, false);
							Fields[rndM, n - 1 - rndN].GetComponent<Field>().AddNotAllowedField(Fields[rndM, n - 1 - rndN].GetComponent<Field>().GetNeighbors()[rotations[3]]);
							mountainChance--;
						}
					}
				
					if (last == mountainChance)
					{
						c++;
					}
					else
					{
						last = mountainChance;
					}
				}
			}
		}

		/// <summary>
		/// Directions follow the cycle 0 → 2 → 1 → 3 → 0 under a quarter turn, so ar[2] is always
		/// the opposite side. Example: i = 0 gives [0, 2, 1, 3]. Values outside 0 to 3 leave
		/// ar[1..3] at 0.
		/// </summary>
		private int[] getAll4Rotations (int i)
		{
			int[] ar = new int[4];
			ar[0] = i;
			if (i == 0)
			{
				ar[1] = 2;
				ar[2] = 1;
				ar[3] = 3;
			}
			if (i == 1)
			{
				ar[1] = 3;
				ar[2] = 0;
				ar[3] = 2;
			}
			if (i == 2)
			{
				ar[1] = 1;
				ar[2] = 3;
				ar[3] = 0;
			}
			if (i == 3)
			{
				ar[1] = 0;
				ar[2] = 2;
				ar[3] = 1;
			}
			return ar;
		}

		//spawnt die bases mit destioierten informationen und die Ki mit bsonderheiten
		public void spawnBases()
		{
			// i counts base cells in foreach order over the 2D array, with column index outer and
			// row inner. That count is the player index. With four players on 11×11, (1,5), (5,1),
			// (5,9) and (9,5) become players 0 to 3.
			int i = 0;
			foreach (Field f in Fields)
			{
				if (f.GetFieldType() == FieldType.BASE)
				{
					if (i == player)
					{
						Field field = f;
						// The server spawns directly. A client instead asks the server through the
						// first NetworkClient in the process.
						if (isServer)
						{
							spawnBase(player, teams[player], field.n, field.m, false);
						}
						else
						{
							SpawnBaseMessage msg = new SpawnBaseMessage();
							msg.Player = player;
							msg.Team = teams[player];
							msg.n = field.n;
							msg.m = field.m;
							msg.isKI = false;
							NetworkClient.allClients[0].Send(SPAWN_BASE_MESSAGE_ID, msg);
						}
					}
					// AI bases are requested by this peer too whenever generateKI is set and the
					// index is listed in KIList.
					if (generateKI && KIList.Contains(i))
					{
						Field field = f;
						if (isServer)
						{
							spawnBase(i, teams[i], field.n, field.m, true);
						}
						else
						{
							SpawnBaseMessage msg = new SpawnBaseMessage();
							msg.Player = i;
							msg.Team = teams[i];
							msg.n = field.n;
							msg.m = field.m;
							msg.isKI = true;
							NetworkClient.allClients[0].Send(SPAWN_BASE_MESSAGE_ID, msg);
						}
					}
					++i;
				}
			}
		}

		/// <summary>
		/// Serialize and Deserialize must keep the same field order: Player, Team, n, m, isKI. Ints
		/// travel as packed unsigned values.
		/// </summary>
		public class SpawnBaseMessage : MessageBase
		{
			public int Player;
			public int Team;
			public int n;
			public int m;
			public bool isKI;

			public override void Serialize(NetworkWriter writer)
			{
				writer.WritePackedUInt32((uint)Player);
				writer.WritePackedUInt32((uint)Team);
				writer.WritePackedUInt32((uint)n);
				writer.WritePackedUInt32((uint)m);
				writer.Write(isKI);
			}

			public override void Deserialize(NetworkReader reader)
			{
				Player = (int)reader.ReadPackedUInt32();
				Team = (int)reader.ReadPackedUInt32();
				n = (int)reader.ReadPackedUInt32();
				m = (int)reader.ReadPackedUInt32();
				isKI = reader.ReadBoolean();
			}
		}

		/// <summary>
		/// Registered only on the server, in Start. Requests for cells off the board or not of type
		/// BASE are ignored.
		/// </summary>
		private void OnSpawnbaseMessage(NetworkMessage netMsg)
		{
			SpawnBaseMessage msg = netMsg.ReadMessage<SpawnBaseMessage>();
			if (!IsOnField(msg.n, msg.m) || Fields[msg.n, msg.m].GetFieldType() != FieldType.BASE)
			{
				return;
			}
			spawnBase(msg.Player, msg.Team, msg.n, msg.m, msg.isKI);
		}

		//erstellt basen mit infos und spanwOrt
		private void spawnBase(int p, int t, int field_n, int field_m, bool isKI)
		{
			Field field = Fields[field_n, field_m];
			// Faces the base toward the board centre. For a base at z = 40 and the centre at z =
			// 0, it looks along -z.
			Quaternion rotation = Quaternion.LookRotation(-(field.transform.position - Fields[n / 2, m / 2].transform.position).normalized);

			GameObject baseObject = Instantiate(Gamefield.Prefab_Base, new Vector3
				(field.transform.position.x, 0, field.transform.position.z), rotation);
			NetworkServer.Spawn(baseObject);
			Settings.main.GenerateUnitMeshesForPlayer(p, t, Knight.GetComponent<Unit>().ownMeshRenderer.sharedMesh);
			baseObject.GetComponent<Base>().ChangePlayerAndTeam(p, t);
			baseObject.GetComponent<Base>().Prefab_Knight = Knight;
			baseObject.GetComponent<Base>().GiveField(field.n, field.m);
			baseObject.GetComponent<Base>().WinScreenScript = WinScreenObject.GetComponent<WinScreen>();

			Vector3 spwVector;
			Field spawnField;
			// Picks the spawn spot 4.5 units toward the centre, inside the base cell. ForwardField
			// is the neighbour in front, which is the cell generateMountains and
			// generateWallFields kept clear. Example: the base at m = 1 spawns at z - 4.5 with
			// ForwardField (n, 2), because rows grow toward -z.
			if (field.m == m / 2)
			{
				if (field.n < n / 2)
				{
					spwVector = new Vector3(field.transform.position.x + 4.5f, 0, field.transform.position.z);
					spawnField = Fields[field.n + 1, field.m].GetComponent<Field>();
				} else
				{
					spwVector = new Vector3(field.transform.position.x - 4.5f, 0, field.transform.position.z);
					spawnField = Fields[field.n - 1, field.m].GetComponent<Field>();
				}
			}else if(field.m < m / 2)
			{
				spwVector = new Vector3(field.transform.position.x, 0, field.transform.position.z - 4.5f);
				spawnField = Fields[field.n, field.m + 1].GetComponent<Field>();
			} else
			{
				spwVector = new Vector3(field.transform.position.x, 0, field.transform.position.z + 4.5f);
				spawnField = Fields[field.n, field.m - 1].GetComponent<Field>();
			}

			GameObject spawnObject = Instantiate(Gamefield.Prefab_Spawn, spwVector, rotation);
			NetworkServer.Spawn(spawnObject);
			baseObject.GetComponent<Base>().SpawnPoint = spawnObject;
			spawnObject.GetComponent<SpawnScript>().BaseScript = baseObject.GetComponent<Base>();
			spawnObject.GetComponent<SpawnScript>().Player = p;
			spawnObject.GetComponent<SpawnScript>().Team = t;
			spawnObject.GetComponent<SpawnScript>().Prefab_Knight = Knight;
			spawnObject.GetComponent<SpawnScript>().FeldScript = this;
			spawnObject.GetComponent<SpawnScript>().StayField = field;
			spawnObject.GetComponent<SpawnScript>().ForwardField = spawnField;
			if (!isKI)
			{
				// Sent to all clients. Only the client whose player number matches acts on it.
				CallRpcSendBaseToClient(p);
			}
			else
			{
				baseObject.GetComponent<AI>().enabled = true;
				baseObject.GetComponent<AI>().Player = p;
				baseObject.GetComponent<AI>().Team = t;
				baseObject.GetComponent<AI>().OwnBase = baseObject.GetComponent<Base>();
			}
		}

		[ClientRpc]
		void RpcSendBaseToClient(int p)
		{
			configureAfterBaseSpawn(p);
		}

		/// <summary>
		/// Camera reads ownPlayerBase, so this relies on the base with this player number already
		/// being in Base.BaseList when the call arrives. If several entries match, the last match
		/// in the list wins. The same goes for spawn points.
		/// </summary>
		private void configureAfterBaseSpawn(int p)
		{
			if (p == player)
			{
				Debug.Log(Base.BaseList.Count);
				foreach (Base b in Base.BaseList
				)
				{
					if (b.Player == p)
					{
						ownPlayerBase = b;
					}
				}

				GetComponent<PlayerController>().Player = p;
				GetComponent<PlayerController>().BaseField = ownPlayerBase;
				GetComponent<PlayerController>().fieldGeneration = null;

				foreach (GameObject sP in GameObject.FindGameObjectsWithTag("SpawnPoint"))
				{
					if (sP.GetComponent<SpawnScript>().Player == p)
					{
						ownPlayerSpawnPoint = sP.GetComponent<SpawnScript>();
					}
				}
				Camera(n);
				LoadingScreen.SendFinishAll(1);
			}
		}

		/// <summary>
		/// Returns the live array, so callers share the generator's grid.
		/// </summary>
		public Field[,] GetFields()
		{
			return Fields;
		}

		/// <summary>
		/// Builds layered cliff pieces for the underside of the board. For every cell and every
		/// depth layer h from 6 up to 0, a face is placed on each side whose neighbour is empty at
		/// that depth.
		/// </summary>
		public void generateDirt()
        {
			Dirt = GetSkin().Dirt;
			DirtInner = GetSkin().DirtInner;
			DirtOuter = GetSkin().DirtOuter;
			DirtLast = GetSkin().DirtLast;
			DirtInnerLast = GetSkin().DirtInnerLast;
			DirtOuterLast = GetSkin().DirtOuterLast;
			DirtFirst = GetSkin().DirtFirst;
			DirtInnerFirst = GetSkin().DirtInnerFirst;
			DirtOuterFirst = GetSkin().DirtOuterFirst;

			DirtParent = new GameObject("Dirt");
			DirtParent.transform.SetParent(FieldParent.transform);
			int hm = 6;
			for (int i = 0; i < m; i++)
            {
				for (int j=0;j<n;j++)
                {
					// Per-depth flags for the eight neighbours. A flag stays false for any layer
					// where this cell was skipped as empty.
					bool[] l = new bool[hm + 1];
					bool[] r = new bool[hm + 1];
					bool[] f = new bool[hm + 1];
					bool[] b = new bool[hm + 1];
					bool[] fr = new bool[hm + 1];
					bool[] fl = new bool[hm + 1];
					bool[] bl = new bool[hm + 1];
					bool[] br = new bool[hm + 1];
					for (int h = hm; h >= 0; h--)
					{
						// Layer h sits 10 units per step below the surface. With createDirt's base
						// height of -4, layer 6 ends up at -64.
						float y = -h * 10f;
						if (isEmpty(i,j,h))
						{
							continue;
						}
						// Naming as used here: l/r are i±1, f/b are j∓1, and the diagonals combine
						// both.
						l[h] = isEmpty(i + 1, j, h);
						r[h] = isEmpty(i - 1, j, h);
						f[h] = isEmpty(i, j - 1, h);
						b[h] = isEmpty(i, j + 1, h);

						fr[h] = isEmpty(i + 1, j - 1, h);
						fl[h] = isEmpty(i + 1, j + 1, h);
						bl[h] = isEmpty(i - 1, j - 1, h);
						br[h] = isEmpty(i - 1, j + 1, h);

						if (r[h])
						{
							// alternative is false when the same face is missing one layer deeper,
							// so the "Last" pool is used at the bottom of a face. Because h == hm
							// is tested first, index hm+1 is never read.
							createDirt(i,j,h,new Vector3(0,-90f,0),new Vector3(0,y,0),h==hm||r[h+1]);
						}
						if (l[h])
						{
							createDirt(i,j,h,new Vector3(0,90f,0),new Vector3(0,y,0),h==hm||l[h+1]);
						}
						if (f[h])
						{
							createDirt(i,j,h,Vector3.zero,new Vector3(0,y,0),h==hm||f[h+1]);
						}
						if (b[h])
						{
							createDirt(i,j,h,new Vector3(0,180f,0),new Vector3(0,y,0),h==hm||b[h+1]);
						}
						// Inner corner: the side is open but the diagonal beside it is solid. flip
						// selects the mirrored piece for the other end of the same side.
						if (l[h] && !fr[h])
						{
							createDirtInner(i,j,h,new Vector3(0,90f,0),true,new Vector3(0,y,0),h==hm||(l[h+1] && !fr[h+1]));
						}
						if (l[h] && !fl[h])
						{
							createDirtInner(i,j,h,new Vector3(0,90f,0),false,new Vector3(0,y,0),h==hm||(l[h+1] && !fl[h+1]));
						}
						if (r[h] && !br[h])
						{
							createDirtInner(i,j,h,new Vector3(0,-90f,0),false,new Vector3(0,y,0),h==hm||(r[h+1] && !br[h+1]));
						}
						if (r[h] && !bl[h])
						{
							createDirtInner(i,j,h,new Vector3(0,-90f,0),true,new Vector3(0,y,0),h==hm||(r[h+1] && !bl[h+1]));
						}
						// Outer corner: two adjacent sides and the diagonal between them are all
						// open.
						if (l[h] && b[h] && fl[h])
						{
							createDirtOuter(i,j,h,new Vector3(0,90f,0),true,new Vector3(0,y,0),h==hm||(l[h+1] && b[h+1] && fl[h+1]));
						}
						if (l[h] && f[h] && fr[h])
						{
							createDirtOuter(i,j,h,new Vector3(0,90f,0),false,new Vector3(0,y,0),h==hm||(l[h+1] && f[h+1] && fr[h+1]));
						}
						if (r[h] && b[h] && br[h])
						{
							createDirtOuter(i,j,h,new Vector3(0,-90f,0),false,new Vector3(0,y,0),h==hm||(r[h+1] && b[h+1] && br[h+1]));
						}
						if (r[h] && f[h] && bl[h])
						{
							createDirtOuter(i,j,h,new Vector3(0,-90f,0),true,new Vector3(0,y,0),h==hm||(r[h+1] && f[h+1] && bl[h+1]));
						}

						//ondual
						if (l[h] && fr[h] && !f[h])
						{
							createDirt(i,j,h,new Vector3(0,90f,0),new Vector3(-3.3333333f,y,0),h==hm||l[h+1]);
						}
						if (l[h] && fl[h] && !b[h])
						{
							createDirt(i,j,h,new Vector3(0,90f,0),new Vector3(3.3333333f,y,0),h==hm||l[h+1]);
						}
						if (r[h] && br[h] && !f[h])
						{
							createDirt(i,j,h,new Vector3(0,-90f,0),new Vector3(-3.3333333f,y,0),h==hm||r[h+1]);
						}
						if (r[h] && bl[h] && !b[h])
						{
							createDirt(i,j,h,new Vector3(0,-90f,0),new Vector3(3.3333333f,y,0),h==hm||r[h+1]);
						}
						if (f[h] && fr[h] && !l[h])
						{
							createDirt(i,j,h,Vector3.zero,new Vector3(0,y,3.3333333f),h==hm||f[h+1]);
						}
						if (f[h] && br[h] && !r[h])
						{
							createDirt(i,j,h,Vector3.zero,new Vector3(0,y,-3.3333333f),h==hm||f[h+1]);
						}
						if (b[h] && fl[h] && !l[h])
						{
							createDirt(i,j,h,new Vector3(0,180f,0),new Vector3(0,y,3.3333333f),h==hm||b[h+1]);
						}
						if (b[h] && bl[h] && !r[h])
						{
							createDirt(i,j,h,new Vector3(0,180f,0),new Vector3(0,y,-3.3333333f),h==hm||b[h+1]);
						}
					}

				}
			}

		}

		/// <summary>
		/// Places one face piece, weighted toward Dirt[0] when alternative is set. At the surface
		/// layer (h == 0) it adds a rim piece from DirtFirst at height 0.
		/// </summary>
		public void createDirt(int i, int j, int h, Vector3 rotation,Vector3 offset, bool alternative)
		{
			GameObject s;
			if (alternative)
			{
				// Outside World3, the random index starts at -15 and is clamped to 0. With 5
				// pieces, Range(-15, 5) yields 20 values, and 16 of them become index 0, an 80%
				// chance.
				s = Dirt[Mathf.Max(0,UnityEngine.Random.Range((Level.World==Worlds.World3?0:-15),Dirt.Length))]; 
			}
			else
			{
				s = DirtLast[UnityEngine.Random.Range(0,DirtLast.Length)]; 
			}
			// Grid to world position: column j becomes x = (j - n/2)*10 and row index i becomes z
			// = (i - m/2)*10. This matches isEmpty's row flip.
			GameObject t = Instantiate(s,new Vector3((j-n/2)*10,-4,(i-m/2)*10)+offset, Quaternion.Euler(rotation));
			t.transform.parent = DirtParent.transform;
			createVerticalUV(t,DirtGradientStart,DirtGradientEnd);
			if (h == 0)
			{
				GameObject s2 = DirtFirst[UnityEngine.Random.Range(0,DirtFirst.Length)];
				GameObject t2 = Instantiate(s2,new Vector3((j-n/2)*10,0,(i-m/2)*10)+offset, Quaternion.Euler(rotation));
				t2.transform.parent = DirtParent.transform;
				createVerticalUV(t2,DirtGradientStart,DirtGradientEnd);
			}
		}

		//DirtInner,DirtInnerFirst,DirtInnerLast
		public void createDirtInner(int i, int j,  int h,Vector3 rotation,bool flip,Vector3 offset,bool alternative)
		{
			GameObject s;
			if (alternative)
			{
				s = DirtInner[UnityEngine.Random.Range(0,DirtInner.Length)]; 
			}
			else
			{
				s = DirtInnerLast[UnityEngine.Random.Range(0,DirtInnerLast.Length)]; 
			}
			GameObject t = Instantiate(s,new Vector3((j-n/2)*10,-4,(i-m/2)*10)+offset, Quaternion.Euler(rotation));
			t.transform.parent = DirtParent.transform;
			if (flip)
			{
				t.transform.localScale = new Vector3(1,1,-1);
			}
			createVerticalUV(t,DirtGradientStart,DirtGradientEnd);
			if (h == 0)
			{
				GameObject s2 = DirtInnerFirst[UnityEngine.Random.Range(0,DirtInnerFirst.Length)];
				GameObject t2 = Instantiate(s2,new Vector3((j-n/2)*10,0,(i-m/2)*10)+offset, Quaternion.Euler(rotation));
				t2.transform.parent = DirtParent.transform;
				createVerticalUV(t2,DirtGradientStart,DirtGradientEnd);
				if (flip)
				{
					t2.transform.localScale = new Vector3(1,1,-1);
				}
			}
		}

		/// <summary>
		/// Becomes 1 once the last DirtOuter entry is chosen. After that the upper bound shrinks by
		/// one, so that entry is not picked again while this component lives.
		/// </summary>
		int usedOuterSpecial = 0;

		private int getOuterNormalDirt()
		{
			// Clamping to 0 weights index 0. With 4 entries, Range(-10, 4) gives 14 values, 11 of
			// which become 0. Drawing 3 sets usedOuterSpecial, and later draws top out at 2.
			int res = Mathf.Max(0,UnityEngine.Random.Range(-10,DirtOuter.Length-usedOuterSpecial));
			if (res == DirtOuter.Length-1)
			{
				usedOuterSpecial = 1;
			}
			return res;
		}

		public void createDirtOuter(int i, int j,  int h,Vector3 rotation,bool flip,Vector3 offset,bool alternative)
		{
			GameObject s;
			if (alternative)
			{
				s = DirtOuter[getOuterNormalDirt()]; 
			}
			else
			{
				s = DirtOuterLast[UnityEngine.Random.Range(0,DirtOuterLast.Length)]; 
			}
			GameObject t = Instantiate(s,new Vector3((j-n/2)*10,-4,(i-m/2)*10)+offset, Quaternion.Euler(rotation));
			t.transform.parent = DirtParent.transform;
			if (flip)
			{
				t.transform.localScale = new Vector3(1,1,-1);
			}
			createVerticalUV(t,DirtGradientStart,DirtGradientEnd);
			if (h == 0)
			{
				GameObject s2 = DirtOuterFirst[UnityEngine.Random.Range(0,DirtOuterFirst.Length)];
				GameObject t2 = Instantiate(s2,new Vector3((j-n/2)*10,0,(i-m/2)*10)+offset, Quaternion.Euler(rotation));
				t2.transform.parent = DirtParent.transform;
				createVerticalUV(t2,DirtGradientStart,DirtGradientEnd);
				if (flip)
				{
					t2.transform.localScale = new Vector3(1,1,-1);
				}
			}
		}

		/// <summary>
		/// Sets U to 0 and V from world height, so adjacent pieces share a continuous vertical
		/// gradient. Objects without a MeshFilter are left alone.
		/// </summary>
		public void createVerticalUV(GameObject obj, float topBorder, float bottomBorder)
        {
			if (obj.GetComponent<MeshFilter>() == null)
            {
				return;
            }
			Mesh m = obj.GetComponent<MeshFilter>().mesh;
			Vector3[] vertices = m.vertices;
			Vector2[] uvs = new Vector2[vertices.Length];
			for (int i =0; i<uvs.Length; i++)
            {
				// The pieces are only rotated about Y and scaled in z, so local vertex y plus the
				// object's height is the world height.
				float y = vertices[i].y + obj.transform.position.y;
				// Traced with the defaults (top -60, bottom 5): y = 5 gives 1, y = -60 gives 0,
				// and y = -27.5 gives 1 - (-32.5 / -65) = 0.5.
				uvs[i] = new Vector2(0, 1 - (y - bottomBorder) * (1 / (topBorder - bottomBorder)));
			}
			m.uv = uvs;
        }

		public bool isEmpty(int i, int j)
		{
			return isEmpty(i,j,0);
        }

		/// <summary>
		/// Coordinates are in dirt space: i is the row (0 at -z) and j is the column. Cells off the
		/// board count as empty, so the outer edges always get faces.
		/// </summary>
		public bool isEmpty(int i, int j,int h)
		{
			if (i >= m || j >= n || i < 0 || j < 0) {
				return true;
			}
			int d1;
			int d2;
			// d is the cell's distance to the nearest board edge. A layer deeper than that
			// distance counts as empty, so deeper layers shrink inward in steps. On an 11-wide
			// board, i = 0 gives 0 and i = 10 gives 1.
			if (i < m/2)
            {
				d1 = i;
            } else
            {
				d1 = m - i;
            }
			if (j < n/2)
			{
				d2 = j;
			}
			else
			{
				d2 = n-j;
			}
			int d = Mathf.Min(d1,d2);
			if (d < h)
            {
				return true;
            }
			// Rows are flipped (m - i - 1) because Fields row 0 lies at +z. Only HOLE and WATER
			// cells open a shaft.
			return Fields[j,m-i-1].GetComponent<Field>().GetFieldType() == FieldType.HOLE || Fields[j,m-i-1].GetComponent<Field>().GetFieldType() == FieldType.WATER;
		}


		/// <summary>
		/// Static collections in other classes survive scene loads. They are emptied here, and
		/// RectDirty is set so the rectangle data is rebuilt.
		/// </summary>
		void OnLevelWasLoaded(int level)
		{
			Debug.Log("level was reloaded");
			AbilityScript.EffectedFields.Clear();
			UnitAttack.AttackList.Clear();
			UnitBlockAndCurrentField.FieldRectLink.Clear();
			UnitBlockAndCurrentField.RectFieldLink.Clear();
			UnitBlockAndCurrentField.Bases.Clear();
			UnitBlockAndCurrentField.RectDirty = true;
		}

		private void Awake()
		{
			// Set early, so main returns this instance without searching the scene.
			_Main = this;
		}

		private void Start()
		{
			if (isServer)
			{
				// Registered before the startGame coroutine begins, so the server can take base
				// requests once clients have generated.
				NetworkServer.RegisterHandler(SPAWN_BASE_MESSAGE_ID, OnSpawnbaseMessage);
			}
			StartCoroutine(startGame());
		}

		/// <summary>
		/// After a one-second wait, finds the local NetworkPlayer object. If none is found, no
		/// board is generated.
		/// </summary>
		public IEnumerator startGame()
		{
			yield return new WaitForSeconds(1);
			//finde eigenen Spieler
			GameObject thisPlayer = null;
			OwnLobbyManager manager = OwnLobbyManager.main;
			foreach (GameObject ob in GameObject.FindGameObjectsWithTag("NetworkPlayer"))
			{
				if (ob.GetComponent<PlayerObject>().isLocalPlayer)
				{
					thisPlayer = ob;
				}
			}
			if (thisPlayer != null)
			{
				PlayerObject script = thisPlayer.gameObject.GetComponent<PlayerObject>();
				FieldGeneration gen = this;
				Debug.Log("Seed: " + manager.Seed);
				// Seeding must come right before GenerateGameField. Any extra random draw in
				// between would shift every later draw of the generation.
				UnityEngine.Random.seed = manager.Seed;
				gen.team = script.Team;
				gen.player = script.Player;
				gen.LoadingScreen.setLoadingScreenActiv(script.PlayerCount, 1);
				gen.GenerateGameField(manager.FieldSize, manager.FieldSize,manager);
				// Statistics is sized from player_count, which GenerateGameField has just set.
				gen.stats = new Statistics(gen.player_count);
			}

		}

		/// <summary>
		/// Rebuilds UVs and colours for every cell whose current object has a MeshFilter.
		/// </summary>
		protected void fixUVs()
		{
			Debug.Log("Fixing up UVs....");
			for (int i = 0; i < m; ++i)
			{
				for (int j = 0; j < n; ++j)
				{
					if (Fields[j, i].GetComponent<Field>().currentFieldObject.GetComponent<MeshFilter>() != null)
					{
						FixFieldUVs(Fields[j, i].GetComponent<Field>());
					}
				}
			}
		}

		/// <summary>
		/// Writes base positions into shader slots _BasePos0 to _BasePos3 in BaseList order. Unused
		/// slots below four get the far point (1000, 1000, 1000). The local n shadows the board
		/// width here.
		/// </summary>
		protected void ApplyBasePositionsToMaterial()
		{
			int n = 0;
			Field lastField = null;
			foreach (Base b in Base.BaseList)
			{
				SetPositionsToAllFieldMaterials(n, b.transform.position);
				lastField = b.BaseField;
				n++;
			}
			for (int j = n; j < 4; ++j)
			{
				SetPositionsToAllFieldMaterials(j, new Vector3(1000, 1000, 1000));
			}
		}

		/// <summary>
		/// Scans every renderer Resources can find, including inactive ones, on each call. Each
		/// distinct shared material using the named shader gets the vector.
		/// </summary>
		protected void SetPositionsToAllFieldMaterials(int n, Vector3 v)
		{
			List<Material> allMaterials = new List<Material>();
			Renderer[] allRenderers = (Renderer[])Resources.FindObjectsOfTypeAll(typeof(Renderer));
			foreach (Renderer renderer in allRenderers)
			{
				foreach (Material material in renderer.sharedMaterials)
				{
					if (!allMaterials.Contains(material))
					{
						allMaterials.Add(material);
					}
				}
			}
			foreach (Material m in allMaterials)
			{
				if (m != null && m.shader != null && m.shader.name != null && m.shader.name.Equals("BrimeRel/VCGradientBaseRange"))
				{
					m.SetVector("_BasePos" + n, v);
				}
			}
		}

		/// <summary>
		/// Remaps each vertex into this cell's share of one board-wide texture and colours the cell
		/// as a checkerboard.
		/// </summary>
		public void FixFieldUVs(Field field)
		{
			Mesh mesh = field.currentFieldObject.GetComponent<MeshFilter>().mesh;
			Vector3[] vertices = mesh.vertices;
			Vector2[] uvs = new Vector2[vertices.Length];
			Color[] colors = new Color[vertices.Length];

			Quaternion rotation = field.currentFieldObject.transform.rotation;

			for (int i = 0; i < uvs.Length; ++i)
			{
				// The UV is centred on 0.5 and turned by the object's rotation and then a fixed 90
				// degrees about z. Multiplying by a Vector2 converts it to a Vector3, so the z
				// part of the result is dropped on the way back.
				Vector2 offset = rotation * (mesh.uv[i] - new Vector2(0.5f, 0.5f));
				offset = Quaternion.Euler(0, 0, 90) * offset;
				offset += new Vector2(0.5f, 0.5f);
				// Example with m = n = 11, a cell at n = 3, m = 2 and offset (0.5, 0.5): u =
				// 2.5/11 ≈ 0.227 and v = 3.5/11 ≈ 0.318. GradientFactor then scales this about
				// 0.5; with 0.8, u becomes 0.227*0.8 + 0.1 ≈ 0.282.
				uvs[i] = new Vector2(1f / m * field.m + offset.x * (1f / m), 1f / n * field.n + offset.y * (1f / n));
				uvs[i] = uvs[i] * GetSkin().GradientFactor + new Vector2(0.5f - GetSkin().GradientFactor / 2, 0.5f - GetSkin().GradientFactor / 2); ;
				// Cells whose n and m have the same parity get FieldColor0, and the others get
				// FieldColor1.
				if (field.m % 2 == field.n % 2)
				{
					colors[i] = GetSkin().FieldColor0;
				}
				else
				{
					colors[i] = GetSkin().FieldColor1;
				}
				// Cells that cannot be walked get the midpoint of the two colours, darkened to 75%
				// and with saturation raised by 20%.
				if (!field.isPathable(field, field))
				{
					colors[i] = Color.Lerp(GetSkin().FieldColor0, GetSkin().FieldColor1, 0.5f) * 0.75f;
					float h, s, v;
					Color.RGBToHSV(colors[i], out h, out s, out v);
					s = s * 1.2f;
					colors[i] = Color.HSVToRGB(h, s, v);
				}
			}
			mesh.uv = uvs;
			mesh.colors = colors;
		}

		/// <summary>
		/// Builds an (n+4)×(m+4) mask with a two-pixel border. Solid or bridged cells are black,
		/// and holes and the border are white. It then runs one softening pass.
		/// </summary>
		public void GenerateTexture()
		{
			texture = new Texture2D(n + 4, m + 4, TextureFormat.ARGB32, false);
			texture.wrapMode = TextureWrapMode.Clamp;
			for (int j = 0; j < m + 4; ++j)
			{
				for (int i = 0; i < n + 4; ++i)
				{
					// Pixel (i, j) maps to Fields[i-2, j-2] only for 2 ≤ i ≤ n+1 and 2 ≤ j ≤ m+1.
					if (i > 1 && i <= n + 1 && j > 1 && j <= m + 1 && (Fields[i - 2, j - 2].GetComponent<Field>().GetFieldType() != FieldType.HOLE || Fields[i - 2, j - 2].GetComponent<Field>().Bridge))
					{
						texture.SetPixel(i, j, Color.black);
					}
					else
					{
						texture.SetPixel(i, j, Color.white);
					}
				}
			}
			for (int l = 0; l < 1; l++)
			{
				for (int i = 1; i < texture.height - 1; ++i)
				{
					for (int j = 1; j < texture.width - 1; ++j)
					{
						Color col = texture.GetPixel(j, i);
						// Non-black pixels become the average of their 3×3 block, and black pixels
						// turn green. The image is updated in place, so pixels already processed
						// to the left and below feed in with their new values. The outermost ring
						// is never written.
						if (col != Color.black)
						{
							col += texture.GetPixel(j + 1, i);
							col += texture.GetPixel(j - 1, i);
							col += texture.GetPixel(j, i + 1);
							col += texture.GetPixel(j + 1, i + 1);
							col += texture.GetPixel(j - 1, i + 1);
							col += texture.GetPixel(j, i - 1);
							col += texture.GetPixel(j + 1, i - 1);
							col += texture.GetPixel(j - 1, i - 1);
							texture.SetPixel(j, i, col / 9);
						}
						else
						{
							texture.SetPixel(j, i, Color.green);
						}
					}
				}
			}
			texture.Apply();
			texture.Apply();
		}

		/// <summary>
		/// Every skin lookup in this class goes through here, so a null Level.Skin uses
		/// Settings.main.DefaultSkin.
		/// </summary>
		public LevelSkin GetSkin()
		{
			if (Level.Skin == null)
			{
				return Settings.main.DefaultSkin;
			}
			return Level.Skin;
		}

		/// <summary>
		/// Pairs each mountain cell with an unpaired mountain neighbour to form a 2x1 mountain,
		/// with a 1-in-4 chance for each neighbour checked. Unpaired cells get a single mountain
		/// again.
		/// </summary>
		protected void generateNewMontains()
        {
			List<Field> placedfields = new List<Field>();
			foreach (Field field in GetFields())
			{
				if (!placedfields.Contains(field) && field.GetFieldType() == FieldType.MOUNTAIN)
				{
					bool placed = false;
					foreach (Field neighbor in field.GetNeighbors())
					{
						// The random draw comes first in the condition, so one number is consumed
						// for every neighbour slot tried, even null ones. This affects the seeded
						// sequence.
						if (UnityEngine.Random.Range(0, 4) == 0 && neighbor != null && neighbor.GetFieldType() == FieldType.MOUNTAIN && !placedfields.Contains(neighbor) && GetSkin().Field_Objects.Mountain2x1.Length > 0)
						{
							placedfields.Add(field);
							placedfields.Add(neighbor);
							field.Spawn2x1Mountain(neighbor);
							placed = true;
							break;
						}
					}
					if (!placed)
					{
						field.changeFieldType(FieldType.MOUNTAIN, false);
						placedfields.Add(field);
					}
				}
			}
		}

		/// <summary>
		/// Builds one mesh for all water cells: flat 9-vertex fans per cell, followed by hanging
		/// waterfall strips at open edges. It uses the skin's water material with shadows off.
		/// </summary>
		protected void generateWater()
		{
			GameObject container = new GameObject("Water");
			container.transform.SetParent(FieldParent.transform);
			// The whole water surface sits 2 units below the field centres.
			container.transform.position = (container.transform.position - container.transform.up * 2);
			Mesh m = new Mesh();
			List<Vector3> vertices = new List<Vector3>();
			List<Vector3> normals = new List<Vector3>();
			List<Vector2> uvs = new List<Vector2>();
			List<Color32> colors = new List<Color32>();
			List<int> triangles = new List<int>();
			int currentloop = 0;
			foreach (Field field in GetFields())
			{
				if (field.GetFieldType() == FieldType.WATER)
				{
					// For each waterfall edge, checks neighbouring water cells with a fall in the
					// same direction. The neighbour's start point is nearer the +90 or -90 degree
					// side, which records Left or Right, and both can accumulate.
					bool hasWaterfall = FieldHasWaterfall(field);
					Dictionary<int, WaterfallDirections> fallingDirections = new Dictionary<int, WaterfallDirections>();
					if (hasWaterfall)
					{
						List<Vector3> startPoints = new List<Vector3>();
						List<int> direction = new List<int>();
						GetWaterfallStartPointsAndDirections(field, out startPoints, out direction);
						foreach (int currentdir in direction)
						{
							foreach (Field neighbor in field.GetNeighbors())
							{
								if (neighbor != null && neighbor.GetFieldType() == FieldType.WATER && FieldHasWaterfall(neighbor))
								{
									List<Vector3> neighborStartPoints = new List<Vector3>();
									List<int> neighborDirections = new List<int>();
									GetWaterfallStartPointsAndDirections(neighbor, out neighborStartPoints, out neighborDirections);
									if (neighborDirections.Contains(currentdir))
									{
										Vector3 dir = startPoints[direction.IndexOf(currentdir)] - field.transform.position;
										if (Vector3.Distance(neighborStartPoints[neighborDirections.IndexOf(currentdir)], (startPoints[direction.IndexOf(currentdir)] + (Quaternion.AngleAxis(90f, Vector3.up) * dir).normalized * 5f))
											< Vector3.Distance(neighborStartPoints[neighborDirections.IndexOf(currentdir)], (startPoints[direction.IndexOf(currentdir)] + (Quaternion.AngleAxis(-90f, Vector3.up) * dir).normalized * 5f)))
										{
											if (!fallingDirections.ContainsKey(currentdir))
											{
												fallingDirections.Add(currentdir, WaterfallDirections.Left);
											}
											else
											{
												fallingDirections[currentdir] |= (WaterfallDirections.Left);
											}
										}
										else
										{
											if (!fallingDirections.ContainsKey(currentdir))
											{
												fallingDirections.Add(currentdir, WaterfallDirections.Right);
											}
											else
											{
												fallingDirections[currentdir] |= (WaterfallDirections.Right);
											}
										}
									}
								}
							}
						}
					}
					// Vertex 0 is the centre. Vertices 1 to 8 go around the 10×10 square: 1 (+x),
					// 2 (+x,-z), 3 (-z), 4 (-x,-z), 5 (-x), 6 (-x,+z), 7 (+z), 8 (+x,+z).
					Vector3[] newVertices = new Vector3[9];
					newVertices[0] = new Vector3(field.transform.position.x, field.transform.position.y, field.transform.position.z);
					newVertices[1] = new Vector3(field.transform.position.x + 5, field.transform.position.y, field.transform.position.z);
					newVertices[2] = new Vector3(field.transform.position.x + 5, field.transform.position.y, field.transform.position.z - 5);
					newVertices[3] = new Vector3(field.transform.position.x, field.transform.position.y, field.transform.position.z - 5);
					newVertices[4] = new Vector3(field.transform.position.x - 5, field.transform.position.y, field.transform.position.z - 5);
					newVertices[5] = new Vector3(field.transform.position.x - 5, field.transform.position.y, field.transform.position.z);
					newVertices[6] = new Vector3(field.transform.position.x - 5, field.transform.position.y, field.transform.position.z + 5);
					newVertices[7] = new Vector3(field.transform.position.x, field.transform.position.y, field.transform.position.z + 5);
					newVertices[8] = new Vector3(field.transform.position.x + 5, field.transform.position.y, field.transform.position.z + 5);

					Vector3[] newNormals = new Vector3[9];
					for (int i = 0; i < 9; i++)
					{
						newNormals[i] = Vector3.up;
					}
					Vector2[] newUv = new Vector2[9];
					for (int i = 0; i < 9; i++)
					{
						newUv[i] = new Vector2(0, 0);
					}
					Color32[] newColors = new Color32[9];
					for (int i = 0; i < 9; i++)
					{
						newColors[i] = new Color(1, 1, 0, 1);
					}
					// The centre is always black. Edge midpoints and corners turn black in the
					// steps below.
					newColors[0] = Color.black;
					if (hasWaterfall)
					{
						foreach (int d in fallingDirections.Keys)
						{
							Debug.Log(d);
							Debug.Log(fallingDirections[d]);
							switch (d)
							{
								case 0:
									if ((fallingDirections[d] & WaterfallDirections.Right) == WaterfallDirections.Right)
									{
										newColors[6] = Color.black;
									}
									if ((fallingDirections[d] & WaterfallDirections.Left) == WaterfallDirections.Left)
									{
										newColors[8] = Color.black;
									}
									break;
								case 1:
									if ((fallingDirections[d] & WaterfallDirections.Right) == WaterfallDirections.Right)
									{
										newColors[2] = Color.black;
									}
									if ((fallingDirections[d] & WaterfallDirections.Left) == WaterfallDirections.Left)
									{
										newColors[4] = Color.black;
									}
									break;
								case 2:
									if ((fallingDirections[d] & WaterfallDirections.Right) == WaterfallDirections.Right)
									{
										newColors[8] = Color.black;
									}
									if ((fallingDirections[d] & WaterfallDirections.Left) == WaterfallDirections.Left)
									{
										newColors[2] = Color.black;
									}
									break;
								case 3:
									if ((fallingDirections[d] & WaterfallDirections.Right) == WaterfallDirections.Right)
									{
										newColors[4] = Color.black;
									}
									if ((fallingDirections[d] & WaterfallDirections.Left) == WaterfallDirections.Left)
									{
										newColors[6] = Color.black;
									}
									break;
							}
						}
					}
					// An edge midpoint turns black when that neighbour is missing, water or a
					// hole. Slot 0 maps to vertex 1, slot 1 to 5, slot 2 to 3 and slot 3 to 7.
					for (int i = 0; i < 4; ++i)
					{
						if (field.GetNeighbors()[i] == null || field.GetNeighbors()[i].GetFieldType() == FieldType.WATER || field.GetNeighbors()[i].GetFieldType() == FieldType.HOLE)
						{
							switch (i)
							{
								case 0:
									newColors[1] = Color.black;
									break;
								case 1:
									newColors[5] = Color.black;
									break;
								case 2:
									newColors[3] = Color.black;
									break;
								case 3:
									newColors[7] = Color.black;
									break;
							}
						}
					}
					// Eight triangles fan around vertex 0: (0,1,2), (0,2,3) and so on up to
					// (0,8,1). currentloop*9 is this cell's first vertex, which holds because only
					// cell fans have been added to vertices so far.
					int[] newTriangles = new int[24];
					newTriangles[0] = currentloop * 9 + 0;
					newTriangles[2] = currentloop * 9 + 2;
					newTriangles[1] = currentloop * 9 + 1;
					newTriangles[3] = currentloop * 9 + 0;
					newTriangles[4] = currentloop * 9 + 2;
					newTriangles[5] = currentloop * 9 + 3;
					newTriangles[6] = currentloop * 9 + 0;
					newTriangles[7] = currentloop * 9 + 3;
					newTriangles[8] = currentloop * 9 + 4;
					newTriangles[9] = currentloop * 9 + 0;
					newTriangles[10] = currentloop * 9 + 4;
					newTriangles[11] = currentloop * 9 + 5;
					newTriangles[12] = currentloop * 9 + 0;
					newTriangles[13] = currentloop * 9 + 5;
					newTriangles[14] = currentloop * 9 + 6;
					newTriangles[15] = currentloop * 9 + 0;
					newTriangles[16] = currentloop * 9 + 6;
					newTriangles[17] = currentloop * 9 + 7;
					newTriangles[18] = currentloop * 9 + 0;
					newTriangles[19] = currentloop * 9 + 7;
					newTriangles[20] = currentloop * 9 + 8;
					newTriangles[21] = currentloop * 9 + 0;
					newTriangles[22] = currentloop * 9 + 8;
					newTriangles[23] = currentloop * 9 + 1;
					vertices.AddRange(newVertices);
					normals.AddRange(newNormals);
					uvs.AddRange(newUv);
					colors.AddRange(newColors);
					triangles.AddRange(newTriangles);
					GameObject waterParticles = Instantiate(GetSkin().WaterParticles, new Vector3(field.transform.position.x, container.transform.position.y + 0.1f, field.transform.position.z), Quaternion.Euler(90, 0, 0));
					waterParticles.transform.SetParent(container.transform, true);
					currentloop++;
				}
			}
			// The second pass appends the waterfall strips after all fans, so their indices are
			// offset by vertices.Count instead of currentloop.
			Field[,] fields = GetFields();
			for (int i = 0; i < fields.GetLength(0); ++i)
			{
				for (int j = 0; j < fields.GetLength(1); ++j)
				{
					Field field = fields[i, j];
					if (field.GetFieldType() == FieldType.WATER && FieldHasWaterfall(field))
					{
						List<Vector3> startPoints = new List<Vector3>();
						List<int> direction = new List<int>();
						GetWaterfallStartPointsAndDirections(field, out startPoints, out direction);

						foreach (Vector3 startPoint in startPoints)
						{
							// Start points and directions were filled in the same order, so taking
							// direction[0] and removing it keeps them paired.
							int currentdir = direction[0];
							direction.RemoveAt(0);
							bool hasWaterFall = false;
							bool goesRight = false;
							bool goesLeft = false;
							foreach (Field neighbor in field.GetNeighbors())
							{
								if (neighbor != null && neighbor.GetFieldType() == FieldType.WATER && FieldHasWaterfall(neighbor))
								{
									List<Vector3> neighborStartPoints = new List<Vector3>();
									List<int> neighborDirections = new List<int>();
									GetWaterfallStartPointsAndDirections(neighbor, out neighborStartPoints, out neighborDirections);
									if (neighborDirections.Contains(currentdir))
									{
										hasWaterFall = true;
										Vector3 dir = startPoint - field.transform.position;
										if (Vector3.Distance(neighborStartPoints[neighborDirections.IndexOf(currentdir)], (startPoint + (Quaternion.AngleAxis(90f, Vector3.up) * dir).normalized * 5f))
											< Vector3.Distance(neighborStartPoints[neighborDirections.IndexOf(currentdir)], (startPoint + (Quaternion.AngleAxis(-90f, Vector3.up) * dir).normalized * 5f)))
										{
											goesLeft = true;
										}
										if (Vector3.Distance(neighborStartPoints[neighborDirections.IndexOf(currentdir)], (startPoint + (Quaternion.AngleAxis(90f, Vector3.up) * dir).normalized * 5f))
											< Vector3.Distance(neighborStartPoints[neighborDirections.IndexOf(currentdir)], (startPoint + (Quaternion.AngleAxis(-90f, Vector3.up) * dir).normalized * 5f)))
										{ }
										else
										{
											goesRight = true;
										}
									}
								}
							}

							List<Vector3> wVertices = new List<Vector3>();
							List<Vector3> wNormals = new List<Vector3>();
							List<Vector2> wUvs = new List<Vector2>();
							List<Color32> wColors = new List<Color32>();
							List<int> wTriangles = new List<int>();
							// The strip leans 1.25 units out and 1.25 down to bot. Its two upper
							// rows lie on a slerp around a point 1 unit below the midpoint, at k =
							// 0 and k = 0.5. Each row has a centre vertex and two side vertices 5
							// units to either side.
							Vector3 dif = (startPoint - field.transform.position).normalized;
							Vector3 bot = (startPoint + dif * 1.25f + Vector3.up * -1.25f);
							Vector3 middle = (startPoint + bot) * 0.5f;
							middle -= new Vector3(0, 1, 0);
							Vector3 topA = startPoint - middle;
							Vector3 botA = bot - middle;
							for (int i2 = 0; i2 < 2; ++i2)
							{
								float k = (float)i2 / 2;
								Vector3 middle2 = Vector3.Slerp(topA, botA, k);
								middle2 += middle;
								wVertices.Add(middle2);
								wVertices.Add(middle2 + Quaternion.AngleAxis(90f, Vector3.up) * dif * 5f);
								wVertices.Add(middle2 - Quaternion.AngleAxis(90f, Vector3.up) * dif * 5f);
								for (int j2 = 0; j2 < 3; ++j2)
								{
									wNormals.Add(Vector3.up);
								}
								for (int j2 = 0; j2 < 3; ++j2)
								{
									wUvs.Add(new Vector2(0, 0));
								}


								// Side vertices carry red 1, and the centre carries red 0. A side
								// shared with a neighbouring fall gets the centre colour, so the
								// two strips join without an edge.
								wColors.Add(new Color(0, 0, Mathf.Lerp(0f, 1f, k * k), 1));
								for (int j2 = 0; j2 < 2; ++j2)
								{
									wColors.Add(new Color(1, Mathf.Lerp(0.7f, 0.62f, Mathf.Pow(k, 0.5f)), Mathf.Lerp(0f, 1f, k * k), 1));
								}
								if (hasWaterFall)
								{
									if (goesLeft)
									{
										wColors[wColors.Count - 2] = new Color(0, 0, Mathf.Lerp(0f, 1f, k * k), 1);
									}
									if (goesRight)
									{
										wColors[wColors.Count - 1] = new Color(0, 0, Mathf.Lerp(0f, 1f, k * k), 1);
									}
								}
								// From the second row on, four triangles fan around the new row's
								// centre vertex (index -3) and join it to the previous row
								// (indices -6 to -4).
								if (i2 > 0)
								{
									wTriangles.Add(vertices.Count + wVertices.Count - 3);
									wTriangles.Add(vertices.Count + wVertices.Count - 2);
									wTriangles.Add(vertices.Count + wVertices.Count - 5);
									wTriangles.Add(vertices.Count + wVertices.Count - 3);
									wTriangles.Add(vertices.Count + wVertices.Count - 5);
									wTriangles.Add(vertices.Count + wVertices.Count - 6);
									wTriangles.Add(vertices.Count + wVertices.Count - 3);
									wTriangles.Add(vertices.Count + wVertices.Count - 6);
									wTriangles.Add(vertices.Count + wVertices.Count - 4);
									wTriangles.Add(vertices.Count + wVertices.Count - 3);
									wTriangles.Add(vertices.Count + wVertices.Count - 4);
									wTriangles.Add(vertices.Count + wVertices.Count - 1);
								}
							}
							// The bottom row hangs 40 to 70 units below bot and has alpha 0
							// throughout.
							float randomY = UnityEngine.Random.Range(40f, 70f);
							wVertices.Add(bot - Vector3.up * randomY);
							wVertices.Add(bot - Vector3.up * randomY + Quaternion.AngleAxis(90f, Vector3.up) * dif * 5f);
							wVertices.Add(bot - Vector3.up * randomY - Quaternion.AngleAxis(90f, Vector3.up) * dif * 5f);
							for (int j2 = 0; j2 < 3; ++j2)
							{
								wNormals.Add(Vector3.up);
							}
							for (int j2 = 0; j2 < 3; ++j2)
							{
								wUvs.Add(new Vector2(0, 0));
							}
							wColors.Add(new Color(0, 0, 0, 0));
							for (int j2 = 0; j2 < 2; ++j2)
							{
								wColors.Add(new Color(1, 0.4f, 1, 0f));
							}
							if (hasWaterFall)
							{
								if (goesLeft)
								{
									wColors[wColors.Count - 2] = new Color(0, 0, 0, 0);
								}
								if (goesRight)
								{
									wColors[wColors.Count - 1] = new Color(0, 0, 0, 0);
								}
							}
							wTriangles.Add(vertices.Count + wVertices.Count - 3);
							wTriangles.Add(vertices.Count + wVertices.Count - 2);
							wTriangles.Add(vertices.Count + wVertices.Count - 5);
							wTriangles.Add(vertices.Count + wVertices.Count - 3);
							wTriangles.Add(vertices.Count + wVertices.Count - 5);
							wTriangles.Add(vertices.Count + wVertices.Count - 6);
							wTriangles.Add(vertices.Count + wVertices.Count - 3);
							wTriangles.Add(vertices.Count + wVertices.Count - 6);
							wTriangles.Add(vertices.Count + wVertices.Count - 4);
							wTriangles.Add(vertices.Count + wVertices.Count - 3);
							wTriangles.Add(vertices.Count + wVertices.Count - 4);
							wTriangles.Add(vertices.Count + wVertices.Count - 1);

							vertices.AddRange(wVertices.ToArray());
							normals.AddRange(wNormals.ToArray());
							uvs.AddRange(wUvs.ToArray());
							colors.AddRange(wColors.ToArray());
							triangles.AddRange(wTriangles.ToArray());
						}
					}
				}
			}
			m.vertices = vertices.ToArray();
			m.normals = normals.ToArray();
			m.uv = uvs.ToArray();
			m.colors32 = colors.ToArray();
			m.triangles = triangles.ToArray();
			container.AddComponent<MeshFilter>().mesh = m;
			MeshRenderer meshRenderer = container.AddComponent<MeshRenderer>();
			meshRenderer.sharedMaterial = GetSkin().WaterMaterial;
			meshRenderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
			meshRenderer.receiveShadows = false;
		}

		/// <summary>
		/// Left and Right are separate bits, so generateWater can store both for one direction with
		/// |=.
		/// </summary>
		[Flags]
		private enum WaterfallDirections
		{
			None = 1,
			Left = 2,
			Right = 4
		}

		/// <summary>
		/// True when any of the four neighbour slots is empty (board edge) or a hole.
		/// </summary>
		protected bool FieldHasWaterfall(Field f)
		{
			for (int i = 0; i < 4; ++i)
			{
				if (f.GetNeighbors()[i] == null || f.GetNeighbors()[i].GetFieldType() == FieldType.HOLE)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Tests the four edge midpoints in the field's local frame: 0 is +forward, 1 is -forward,
		/// 2 is +right, 3 is -right. Both output lists stay parallel.
		/// </summary>
		protected void GetWaterfallStartPointsAndDirections(Field f, out List<Vector3> startPoints, out List<int> directions)
		{
			startPoints = new List<Vector3>();
			directions = new List<int>();
			Vector3 forwardVector = f.transform.position + f.transform.forward * 5;
			if (checkWaterFallStartPoint(f, forwardVector))
			{
				startPoints.Add(forwardVector);
				directions.Add(0);
			}
			forwardVector = f.transform.position + f.transform.forward * -5;
			if (checkWaterFallStartPoint(f, forwardVector))
			{
				startPoints.Add(forwardVector);
				directions.Add(1);
			}
			forwardVector = f.transform.position + f.transform.right * 5;
			if (checkWaterFallStartPoint(f, forwardVector))
			{
				startPoints.Add(forwardVector);
				directions.Add(2);
			}
			forwardVector = f.transform.position + f.transform.right * -5;
			if (checkWaterFallStartPoint(f, forwardVector))
			{
				startPoints.Add(forwardVector);
				directions.Add(3);
			}
		}

		/// <summary>
		/// Neighbour centres lie 10 from the cell centre. The edge midpoint facing a neighbour is
		/// exactly 5 from it, and the others are about 11.2 or 15 away. So this is true only when
		/// the neighbour across that edge is missing or a hole; a water neighbour blocks the fall.
		/// </summary>
		protected bool checkWaterFallStartPoint(Field field, Vector3 point)
		{
			//Emty field neighbour true
			bool neighbourEmpty = false;
			foreach (Field n in field.GetNeighbors())
			{
				if (n != null && n.GetFieldType() != FieldType.HOLE)
				{
					if ((n.transform.position - point).magnitude <= 5)
					{
						neighbourEmpty = true;
					}
				}
			}
			return !neighbourEmpty;
		}

		/// <summary>
		/// Decorates bridge cells. Three or four walkable neighbours get an intersection piece.
		/// Otherwise the whole straight run is collected once and given start, middle and end
		/// pieces, all parented to the first field met.
		/// </summary>
		protected void generateBridges()
		{
			List<Field> checkedFields = new List<Field>();
			foreach (Field field in GetFields())
			{
				if (field.Bridge)
				{
					// Remove BoxColliders inside
					foreach (Collider allC in field.GetComponentsInChildren<Collider>())
					{
						if (allC != field.GetComponent<Collider>())
						{
							GameObject.Destroy(allC);
						}
					}

					// Colliders are stripped first, so fields already covered by an earlier run
					// still lose their inner colliders.
					if (checkedFields.Contains(field))
					{
						continue;
					}
					List<Field> neighbours = new List<Field>();
					foreach (Field n in field.GetNeighbors())
					{
						if (n != null && n.isPathable(n, field))
						{
							neighbours.Add(n);
						}
					}
					if (neighbours.Count < 1)
					{
						continue;
					}
					if (neighbours.Count > 2)
					{
						//create intersection
						GameObject o = null;
						switch (neighbours.Count)
						{
							case 3:
								o = GetSkin().Bridge3Ends;
								break;
							case 4:
								o = GetSkin().Bridge4Ends;
								break;
						}
						Quaternion rotation = Quaternion.identity;

						Field target = neighbours[0];
						if (neighbours.Count == 3)
						{
							int index = 0;
							bool foundEnd = false;
							// For a T, the stem is the one neighbour that shares neither row nor
							// column with another. Its counter only counts itself, giving 1.
							// Example: neighbours (n-1,m), (n+1,m) and (n,m-1) give counts 2, 2
							// and 1, so the junction faces (n,m-1).
							while (!foundEnd)
							{
								Field candidate = neighbours[index];
								int counter = 0;
								foreach (Field otherField in neighbours)
								{
									if (candidate.m == otherField.m || candidate.n == otherField.n)
									{
										counter++;
									}
								}
								if (counter == 1)
								{
									target = candidate;
									foundEnd = true;
								}
								index++;
							}
							rotation = Quaternion.LookRotation(target.transform.position - field.transform.position);
						}
						else
						{
							rotation = Quaternion.LookRotation(neighbours[0].transform.position - field.transform.position);
						}
						GameObject intersection = Instantiate(o, field.transform.position, rotation);
						intersection.transform.SetParent(field.transform);
					}
					else
					{
						List<Field> connected = new List<Field>();
						// Every field in the run goes into checkedFields, so later fields of the
						// same run are skipped.
						connected = (CheckForBridgeNeighbors(field, connected));
						checkedFields.AddRange(connected);

						Quaternion rotation = new Quaternion();
						GameObject o = null;

						for (int i = 0; i < connected.Count; ++i)
						{
							// Rotations are measured from this field. The first piece faces the
							// first walkable neighbour, and later pieces face connected[1].
							if (connected.Count > 1)
							{
								if (i == 0)
								{
									o = GetSkin().Bridge2Ends.BridgesStartField[UnityEngine.Random.Range(0, GetSkin().Bridge2Ends.BridgesStartField.Count)];
									rotation = Quaternion.LookRotation(neighbours[0].transform.position - field.transform.position);
								}
								else if (i == connected.Count - 1)
								{
									o = GetSkin().Bridge2Ends.BridgesEndField[UnityEngine.Random.Range(0, GetSkin().Bridge2Ends.BridgesEndField.Count)];
									rotation = Quaternion.LookRotation(connected[1].transform.position - field.transform.position);
								}
								else
								{
									o = GetSkin().Bridge2Ends.BridgesSpaceField[UnityEngine.Random.Range(0, GetSkin().Bridge2Ends.BridgesSpaceField.Count)];
									rotation = Quaternion.LookRotation(connected[1].transform.position - field.transform.position);
								}
							}
							else
							{
								//neighbours is count is more than one
								if (neighbours.Count > 1)
								{
									o = GetSkin().Bridge2Ends.BridgesSoloField[UnityEngine.Random.Range(0, GetSkin().Bridge2Ends.BridgesSoloField.Count)];
									rotation = Quaternion.LookRotation(neighbours[0].transform.position - field.transform.position);
								}
								else
								{
									o = GetSkin().Bridge2Ends.BridgesStartField[UnityEngine.Random.Range(0, GetSkin().Bridge2Ends.BridgesStartField.Count)];
									rotation = Quaternion.LookRotation(field.transform.position - neighbours[0].transform.position);
								}
							}
							GameObject part = Instantiate(o, connected[i].transform.position, rotation);
							part.transform.SetParent(field.transform);
						}
					}
				}
			}
		}

		/// <summary>
		/// Depth-first walk over Bridge cells. The first cell explores every neighbour. After that,
		/// a neighbour is followed only if it shares n or m with the previous cell, which keeps the
		/// walk going straight and blocks turns. Non-bridge cells return the list unchanged.
		/// </summary>
		private List<Field> CheckForBridgeNeighbors(Field field, List<Field> bridgeConnection, Field previous = null)
        {
			if (field.Bridge)
			{
				bridgeConnection.Add(field);
				foreach (Field n in field.GetNeighbors())
				{
					if (bridgeConnection.Contains(n))
					{
						continue;
					}
					if (n == null)
					{
						continue;
					}
					if (previous == null || n.n == previous.n || n.m == previous.m)
					{
						bridgeConnection = (CheckForBridgeNeighbors(n, bridgeConnection, field));
					}
				}
			}
			return bridgeConnection;
		}

        private void OnDestroy()
        {
			AfterGenerationEvent = null;
        }

        private void UNetVersion()
		{
		}


		/// <summary>
		/// Client-side handler registered in the static constructor. It reads the packed player
		/// number and forwards it to RpcSendBaseToClient, logging an error if no client is active.
		/// </summary>
		protected static void InvokeRpcRpcSendBaseToClient(NetworkBehaviour obj, NetworkReader reader)
		{
			if (!NetworkClient.active)
			{
				Debug.LogError("RPC RpcSendBaseToClient called on server.");
				return;
			}
			((FieldGeneration)obj).RpcSendBaseToClient((int)reader.ReadPackedUInt32());
		}

		/// <summary>
		/// Server only. Writes the header values, the RPC id, this object's netId and the player
		/// number. InvokeRpcRpcSendBaseToClient reads the player number back as a packed uint.
		/// </summary>
		public void CallRpcSendBaseToClient(int p)
		{
			if (!NetworkServer.active)
			{
				Debug.LogError("RPC Function RpcSendBaseToClient called on client.");
				return;
			}

			NetworkWriter networkWriter = new NetworkWriter();
			networkWriter.Write((short)0);
			networkWriter.Write((short)2);
			networkWriter.WritePackedUInt32((uint)kRpcRpcSendBaseToClient);
			networkWriter.Write(GetComponent<NetworkIdentity>().netId);
			networkWriter.WritePackedUInt32((uint)p);
			SendRPCInternal(networkWriter, 0, "RpcSendBaseToClient");
		}

		/// <summary>
		/// Must match on sender and receiver. It is the key that RegisterRpcDelegate maps to the
		/// invoke handler.
		/// </summary>
		static int kRpcRpcSendBaseToClient = 2028886151;

		/// <summary>
		/// Runs once, before the type is first used, so the RPC handler is registered before any
		/// client can receive the call.
		/// </summary>
		static FieldGeneration()
		{
			NetworkBehaviour.RegisterRpcDelegate(typeof(FieldGeneration), kRpcRpcSendBaseToClient, InvokeRpcRpcSendBaseToClient);
			NetworkCRC.RegisterBehaviour("FieldGeneration", 0);
		}

		/// <summary>
		/// Writes nothing and reports no change, so this behaviour syncs no state. OnDeserialize
		/// reads nothing in turn.
		/// </summary>
		public override bool OnSerialize(NetworkWriter writer, bool forceAll)
		{
			bool result = default(bool);
			return result;
		}

		public override void OnDeserialize(NetworkReader reader, bool initialState)
		{
		}
	}
}
