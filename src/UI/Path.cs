/*
 * Draws a player's network of paths on the field grid from arrow flags stored for each cell. Each
 * cell of fieldArray carries Blocked for impassable terrain plus one bit per arrow leaving it.
 * updatePaths casts a ray from every arrow until it meets the grid edge, another arrow or a
 * blocking cell, and records in directionArray which sides of each cell the path touches.
 * createPath turns each cell's set of sides into a straight, curve, T-cross, cross or short
 * prefab, rotated about Y. UpdateFieldList commits a list of field pairs, while CreatePathPreview
 * only draws what such a list would add and remove. Initialize must run first, because every other
 * method reads the arrays it allocates.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;
using Brimerel.GenerationScripts;
using Brimerel.BaseScripts;
using Brimerel.Enumerations;
using Brimerel.Skills;
using UnityEngine.UI;

namespace Brimerel.UI
{
    /// <summary>
    /// Keeps the committed state (fieldArray, directionArray) apart from the preview state, so a
    /// preview can be redrawn on every call without changing what is committed.
    /// </summary>
    public class Path : MonoBehaviour
    {
        /// <summary>
        /// Name of the scene object created to hold every spawned path piece.
        /// </summary>
        private const string PathParentName = "Paths";
        /// <summary>
        /// Created on demand in Initialize and kept across later calls; every piece spawned by
        /// createPath is parented under it.
        /// </summary>
        private GameObject parent;

        /// <summary>
        /// Source of the grid. Its n and m size the arrays, its Fields give terrain and world
        /// positions, and its player selects which bases seed arrows.
        /// </summary>
        public FieldGeneration FieldGeneration;

        /// <summary>
        /// Committed flags for each cell, indexed [n, m]: Blocked from terrain plus every arrow
        /// placed so far, including the arrows seeded at the bases.
        /// </summary>
        private FieldPathType[,] fieldArray;
        /// <summary>
        /// Copy of fieldArray taken before any arrow is added, so it holds only Blocked bits;
        /// previews start from it and therefore show only the arrows being previewed.
        /// </summary>
        private FieldPathType[,] fieldArrayDefault;
        /// <summary>
        /// Sides of each cell that the committed network connects to, rebuilt from fieldArray by
        /// updatePaths; it is also the baseline for deciding which cells changed.
        /// </summary>
        private FieldDirections[,] directionArray;

        /// <summary>
        /// Replaced in Initialize by the path material of the current skin, so a value assigned in
        /// the inspector is overwritten there.
        /// </summary>
        public Material PathMaterial;

        /// <summary>
        /// Prefabs that are picked by the number and arrangement of connected sides; each one must
        /// carry a FadeInOut component, because createPath calls it on every spawned piece.
        /// </summary>
        public GameObject pathStraight;
        public GameObject pathCurve;
        public GameObject pathTCross;
        public GameObject pathCross;
        public GameObject pathShort;

        /// <summary>
        /// Materials for the two preview layers: the first for pieces the previewed path would
        /// draw, the second for pieces it would remove.
        /// </summary>
        public Material PathPreviewMaterial;
        public Material PathRemoveMaterial;

        /// <summary>
        /// Spawned pieces for the committed network, the preview and the removal preview;
        /// createPath destroys a list's old pieces before refilling it.
        /// </summary>
        private List<GameObject> pathObjectList = new List<GameObject>();
        private List<GameObject> pathPreviewObjectList = new List<GameObject>();
        private List<GameObject> pathPreviewRemovedObjectList = new List<GameObject>();

        /// <summary>
        /// Preview side sets from the previous CreatePathPreview call, all zero at first, so on the
        /// next call only cells whose preview changed play the full fade-in.
        /// </summary>
        private FieldDirections[,] previousPreviewDirections;
        private FieldDirections[,] previousPreviewRemovedDirections;

        /// <summary>
        /// Bits for each cell. An arrow bit means a path leaves the cell in that direction: Right
        /// is +n, Left is -n, Up is +m and Down is -m. A ray that reaches a cell with Blocked or
        /// Base stops there.
        /// </summary>
        [Flags]
        private enum FieldPathType
        {
            Blocked = 1,
            HorizontalPath = 2,
            VerticalPath = 4,
            UpArrow = 8,
            DownArrow = 16,
            LeftArrow = 32,
            RightArrow = 64,
            Base = 128
        };

        /// <summary>
        /// Sides of a cell where a drawn piece connects, on the same axes as the arrows. New marks
        /// a cell whose set of sides differs from the last drawing, so its piece plays the full
        /// spawn instead of the fast one.
        /// </summary>
        [Flags]
        private enum FieldDirections
        {
            Up = 1,
            Down = 2,
            Left = 4,
            Right = 8,
            New = 16
        };

        /// <summary>
        /// Builds the committed state: it marks terrain, takes the terrain-only snapshot, then
        /// seeds one arrow for each base the player owns. Calling it again allocates fresh arrays,
        /// so all arrows placed earlier are dropped.
        /// </summary>
        public void Initialize()
        {
            if (parent == null)
            {
                parent = new GameObject(PathParentName);
            }

            PathMaterial = FieldGeneration.GetSkin().PathMaterial;

            // The arrays are sized from FieldGeneration.n and m, while the loop below walks the
            // dimensions of Fields; the two must agree or the indexing fails.
            fieldArray = new FieldPathType[FieldGeneration.n, FieldGeneration.m];
            directionArray = new FieldDirections[FieldGeneration.n, FieldGeneration.m];
            previousPreviewDirections = new FieldDirections[FieldGeneration.n, FieldGeneration.m];
            previousPreviewRemovedDirections = new FieldDirections[FieldGeneration.n, FieldGeneration.m];

            Field field;
            Field[,] fields = FieldGeneration.Fields;
            int lengthn = fields.GetLength(0);
            int lengthm = fields.GetLength(1);
            for (int n = 0; n < lengthn; n++)
            {
                for (int m = 0; m < lengthm; m++)
                {
                    field = fields[n, m];
                    // Hole, mountain and water cells block paths unless they carry a bridge; every
                    // other cell stays 0.
                    if (field.GetFieldType() == FieldType.HOLE || field.GetFieldType() == FieldType.MOUNTAIN || field.GetFieldType() == FieldType.WATER)
                    {
                        if (!field.Bridge)
                        {
                            fieldArray[field.n, field.m] = FieldPathType.Blocked;
                        }
                    }
                }
            }

            // Taken before the base arrows are added, so the default holds terrain only.
            fieldArrayDefault = (FieldPathType[,])fieldArray.Clone();

            // Each base of this player gets an arrow from its field toward its spawn point's
            // forward field, so a path leaves every owned base.
            foreach (Base b in Base.BaseList.Where(b => b.Player == FieldGeneration.player))
            {
                testFieldDirection(fieldArray, b.BaseField, b.SpawnPoint.GetComponent<SpawnScript>().ForwardField);
            }
        }

        /// <summary>
        /// Commits path and redraws the network. path is read as consecutive pairs (field, next
        /// field) and needs an even count, because index i + 1 is read for every even i. With
        /// removeArrow false each pair adds an arrow from the first field toward the second; with
        /// true it clears that arrow.
        /// </summary>
        public void UpdateFieldList(List<Field> path, bool removeArrow)
        {
            // Committing ends any preview, so both sets of preview pieces are destroyed first.
            clearPath(pathPreviewObjectList);
            clearPath(pathPreviewRemovedObjectList);

            fillFieldArray(ref fieldArray, path, removeArrow);

            // Snapshot of the sides drawn last time. After the rebuild, cells whose sides differ
            // from it get New and fade in, and all other cells reappear with the fast spawn.
            FieldDirections[,] oldDirectionArray = (FieldDirections[,])directionArray.Clone();
            updatePaths(ref fieldArray, ref directionArray);
            getNewDirections(oldDirectionArray, ref directionArray);
            
            createPath(pathObjectList, directionArray, PathMaterial);
        }

        /// <summary>
        /// Redraws the committed network without changing any arrow, because an empty list leaves
        /// fieldArray untouched.
        /// </summary>
        public void UpdateFieldList()
        {
            UpdateFieldList(new List<Field>(), false);
        }

        /// <summary>
        /// Shows what committing path would do, as two layers, without writing to fieldArray or
        /// directionArray; the same pair and removeArrow rules as UpdateFieldList apply.
        /// </summary>
        public void CreatePathPreview(List<Field> path, bool removeArrow)
        {
            //Preview paths
            FieldPathType[,] previewFieldArray = (FieldPathType[,])fieldArrayDefault.Clone();
            // Only the arrows in path start rays here, since the default has no arrows;
            // updatePreviewPaths still lets committed arrows end those rays.
            fillFieldArray(ref previewFieldArray, path, removeArrow);
            FieldDirections[,] previewDirectionArray = updatePreviewPaths(previewFieldArray);
            getNewDirections(previousPreviewDirections, ref previewDirectionArray);
            createPath(pathPreviewObjectList, previewDirectionArray, PathPreviewMaterial);

            //Removing old paths
            FieldPathType[,] newFieldArray = (FieldPathType[,])fieldArray.Clone();
            // Second layer: path is applied to a copy of the committed flags and the sides are
            // rebuilt, exactly as UpdateFieldList would do.
            fillFieldArray(ref newFieldArray, path, removeArrow);
            FieldDirections[,] newDirectionArray = new FieldDirections[newFieldArray.GetLength(0), newFieldArray.GetLength(1)];
            updatePaths(ref newFieldArray, ref newDirectionArray);
            // Sides present now but gone after the commit. Adding an arrow can remove segments as
            // well: an existing ray that passed through the new arrow's cell now stops there, so
            // the cells beyond it lose their straight pieces.
            FieldDirections[,] previewRemovedDirectionArray = compareDirections(directionArray, newDirectionArray);
            getNewDirections(previousPreviewRemovedDirections, ref previewRemovedDirectionArray);
            createPath(pathPreviewRemovedObjectList, previewRemovedDirectionArray, PathRemoveMaterial);

            // Saved after createPath has stripped New from these arrays, so the next call compares
            // only real sides.
            previousPreviewDirections = (FieldDirections[,])previewDirectionArray.Clone();
            previousPreviewRemovedDirections = (FieldDirections[,])previewRemovedDirectionArray.Clone();
        }

        /// <summary>
        /// Applies the pairs in path to the array passed in. The ref parameter hides the class
        /// field of the same name, so only the caller's array is written.
        /// </summary>
        private void fillFieldArray(ref FieldPathType[,] fieldArray, List<Field> path, bool removeArrow)
        {
            if (removeArrow)
            {
                // Each pair's direction is found with the same n-before-m order as
                // testFieldDirection, and only the matching arrow bit is cleared; other bits on
                // the cell stay. Example: the pair (4,7)->(4,6) has equal n and falling m, so
                // DownArrow is cleared on (4,7).
                for (int i = 0; i < path.Count; i += 2)
                {
                    if (path[i].n < path[i + 1].n)
                    {
                        fieldArray[path[i].n, path[i].m] &= ~FieldPathType.RightArrow;
                    }
                    else if (path[i].n > path[i + 1].n)
                    {
                        fieldArray[path[i].n, path[i].m] &= ~FieldPathType.LeftArrow;
                    }
                    else if (path[i].m < path[i + 1].m)
                    {
                        fieldArray[path[i].n, path[i].m] &= ~FieldPathType.UpArrow;
                    }
                    else
                    {
                        fieldArray[path[i].n, path[i].m] &= ~FieldPathType.DownArrow;
                    }
                }
            }
            else
            {
                // Adding arrows ORs bits, so one cell can hold several arrows and send rays in
                // several directions.
                for (int i = 0; i < path.Count; i += 2)
                {
                    testFieldDirection(fieldArray, path[i], path[i + 1]);
                }
            }
        }

        /// <summary>
        /// Clears all four arrows on one committed cell and redraws. directionArray is rebuilt
        /// without any New bits, so every piece reappears with the fast spawn and none fades in.
        /// </summary>
        public void RemoveAllArrowsOfField(Field field)
        {
            fieldArray[field.n, field.m] &= ~FieldPathType.DownArrow;
            fieldArray[field.n, field.m] &= ~FieldPathType.UpArrow;
            fieldArray[field.n, field.m] &= ~FieldPathType.LeftArrow;
            fieldArray[field.n, field.m] &= ~FieldPathType.RightArrow;
            
            updatePaths(ref fieldArray, ref directionArray);
            
            createPath(pathObjectList, directionArray, PathMaterial);
        }

        /// <summary>
        /// A destroyed base leaves an empty field, so the arrow that led out of it is removed and
        /// the paths are redrawn.
        /// </summary>
        public void RemoveBase(Base destroyedBase)
        {
            RemoveAllArrowsOfField(destroyedBase.BaseField);
        }

        /// <summary>
        /// Sets the arrow from field toward nextField. n is compared before m, so for a pair that
        /// is not adjacent the horizontal step wins: (2,3)-&gt;(5,9) gives RightArrow. Identical
        /// coordinates fall through to DownArrow.
        /// </summary>
        private void testFieldDirection(FieldPathType[,] fieldArray, Field field, Field nextField)
        {
            if (field.n < nextField.n)
            {
                fieldArray[field.n, field.m] |= FieldPathType.RightArrow;
            }
            else if (field.n > nextField.n)
            {
                fieldArray[field.n, field.m] |= FieldPathType.LeftArrow;
            }
            else if (field.m < nextField.m)
            {
                fieldArray[field.n, field.m] |= FieldPathType.UpArrow;
            }
            else
            {
                fieldArray[field.n, field.m] |= FieldPathType.DownArrow;
            }
        }

        /// <summary>
        /// Rebuilds the sides of every cell from the arrow bits. Through the ref, the newly
        /// allocated array replaces the caller's variable, so nothing from the previous run
        /// survives.
        /// </summary>
        private void updatePaths(ref FieldPathType[,] fieldArray, ref FieldDirections[,] directionArray)
        {
            directionArray = new FieldDirections[fieldArray.GetLength(0), fieldArray.GetLength(1)];

            for (int n = 0; n < fieldArray.GetLength(0); n++)
            {
                for (int m = 0; m < fieldArray.GetLength(1); m++)
                {
                    //test down
                    if ((fieldArray[n, m] & FieldPathType.DownArrow) == FieldPathType.DownArrow)
                    {
                        // Ray toward -m. The arrow cell gets Down, each cell passed gets Down and
                        // Up, and an arrow cell reached gets Up and ends the ray. Example in
                        // column 2 with a Down arrow at m = 5 and another arrow at m = 2: [2,5]
                        // Down, [2,4] and [2,3] Down|Up, [2,2] Up.
                        int o = m;
                        directionArray[n, o] |= FieldDirections.Down;
                        FieldPathType p;
                        do
                        {
                            // The starting cell is skipped here so it keeps a single side from
                            // this ray and is drawn as an end or a corner rather than a straight.
                            if (o != m)
                            {
                                directionArray[n, o] |= FieldDirections.Down;
                                directionArray[n, o] |= FieldDirections.Up;
                            }

                            o--;
                            // At the grid edge the ray ends; the edge cell was already marked as a
                            // straight on this pass.
                            if (o < 0)
                            {
                                break;
                            }

                            // A Blocked or Base cell read here ends the do-while before the next
                            // pass marks it, so the straight stops on the cell in front of it.
                            p = fieldArray[n, o];

                            // Meeting another arrow ends the ray on that cell; that cell's own
                            // arrows add more sides when the outer loops reach it.
                            if (isFieldArrow(p))
                            {
                                directionArray[n, o] |= FieldDirections.Up;
                                break;
                            }
                        } while ((p & FieldPathType.Blocked) != FieldPathType.Blocked && (p & FieldPathType.Base) != FieldPathType.Base);
                    }
                    //test up
                    if ((fieldArray[n, m] & FieldPathType.UpArrow) == FieldPathType.UpArrow)
                    {
                        // Same ray toward +m; the edge test uses the length of dimension 1.
                        int o = m;
                        directionArray[n, o] |= FieldDirections.Up;
                        FieldPathType p;
                        do
                        {
                            if (o != m)
                            {
                                directionArray[n, o] |= FieldDirections.Down;
                                directionArray[n, o] |= FieldDirections.Up;
                            }

                            o++;
                            if (o >= fieldArray.GetLength(1))
                            {
                                break;
                            }

                            p = fieldArray[n, o];
                            
                            if (isFieldArrow(p))
                            {
                                directionArray[n, o] |= FieldDirections.Down;
                                break;
                            }
                        } while ((p & FieldPathType.Blocked) != FieldPathType.Blocked && (p & FieldPathType.Base) != FieldPathType.Base);
                    }
                    //test right
                    if ((fieldArray[n, m] & FieldPathType.RightArrow) == FieldPathType.RightArrow)
                    {
                        // Horizontal rays walk n instead of m and mark Right and Left; this one
                        // goes toward +n and stops at the length of dimension 0.
                        int o = n;
                        directionArray[o, m] |= FieldDirections.Right;
                        FieldPathType p;
                        do
                        {
                            if (o != n)
                            {
                                directionArray[o, m] |= FieldDirections.Right;
                                directionArray[o, m] |= FieldDirections.Left;
                            }

                            o++;
                            if (o >= fieldArray.GetLength(0))
                            {
                                break;
                            }
                            p = fieldArray[o, m];
                            if (isFieldArrow(p))
                            {
                                directionArray[o, m] |= FieldDirections.Left;
                                break;
                            }
                        } while ((p & FieldPathType.Blocked) != FieldPathType.Blocked && (p & FieldPathType.Base) != FieldPathType.Base);
                    }
                    //test left
                    if ((fieldArray[n, m] & FieldPathType.LeftArrow) == FieldPathType.LeftArrow)
                    {
                        // Ray toward -n; an arrow cell reached gets Right.
                        int o = n;
                        directionArray[o, m] |= FieldDirections.Left;
                        FieldPathType p;
                        do
                        {
                            if (o != n)
                            {
                                directionArray[o, m] |= FieldDirections.Right;
                                directionArray[o, m] |= FieldDirections.Left;
                            }

                            o--;
                            if (o < 0)
                            {
                                break;
                            }
                            p = fieldArray[o, m];
                            if (isFieldArrow(p))
                            {
                                directionArray[o, m] |= FieldDirections.Right;
                                break;
                            }
                        } while ((p & FieldPathType.Blocked) != FieldPathType.Blocked && (p & FieldPathType.Base) != FieldPathType.Base);
                    }
                }
            }
        }

        /// <summary>
        /// Same ray walk as updatePaths, except that only arrows in previewArray start rays, while
        /// a ray ends on an arrow found in either previewArray or the committed fieldArray. Blocked
        /// and Base are read from the committed array only. The result is a new array, and no class
        /// state is written.
        /// </summary>
        private FieldDirections[,] updatePreviewPaths(FieldPathType[,] previewArray)
        {
            FieldDirections[,] returnArray = new FieldDirections[previewArray.GetLength(0), previewArray.GetLength(1)];

            for (int n = 0; n < previewArray.GetLength(0); n++)
            {
                for (int m = 0; m < previewArray.GetLength(1); m++)
                {
                    FieldPathType p, q;
                    //test down
                    if ((previewArray[n, m] & FieldPathType.DownArrow) == FieldPathType.DownArrow)
                    {
                        int o = m;
                        returnArray[n, o] |= FieldDirections.Down;
                        do
                        {
                            if (o != m)
                            {
                                returnArray[n, o] |= FieldDirections.Down;
                                returnArray[n, o] |= FieldDirections.Up;
                            }
                            o--;
                            if (o < 0)
                            {
                                break;
                            }
                            // fieldArray here is the class field, since this method has no
                            // parameter of that name, so committed arrows end preview rays.
                            p = fieldArray[n, o];
                            q = previewArray[n, o];
                            if (isFieldArrow(p) || isFieldArrow(q))
                            {
                                returnArray[n, o] |= FieldDirections.Up;
                                break;
                            }
                        } while ((p & FieldPathType.Blocked) != FieldPathType.Blocked && (p & FieldPathType.Base) != FieldPathType.Base);
                    }
                    //test up
                    if ((previewArray[n, m] & FieldPathType.UpArrow) == FieldPathType.UpArrow)
                    {
                        int o = m;
                        returnArray[n, o] |= FieldDirections.Up;
                        do
                        {
                            if (o != m)
                            {
                                returnArray[n, o] |= FieldDirections.Down;
                                returnArray[n, o] |= FieldDirections.Up;
                            }
                            o++;
                            if (o >= previewArray.GetLength(1))
                            {
                                break;
                            }
                            p = fieldArray[n, o];
                            q = previewArray[n, o];
                            if (isFieldArrow(p) || isFieldArrow(q))
                            {
                                returnArray[n, o] |= FieldDirections.Down;
                                break;
                            }
                        } while ((p & FieldPathType.Blocked) != FieldPathType.Blocked && (p & FieldPathType.Base) != FieldPathType.Base);
                    }
                    //test right
                    if ((previewArray[n, m] & FieldPathType.RightArrow) == FieldPathType.RightArrow)
                    {
                        int o = n;
                        returnArray[o, m] |= FieldDirections.Right;
                        do
                        {
                            if (o != n)
                            {
                                returnArray[o, m] |= FieldDirections.Right;
                                returnArray[o, m] |= FieldDirections.Left;
                            }
                            o++;
                            if (o >= previewArray.GetLength(0))
                            {
                                break;
                            }
                            p = fieldArray[o, m];
                            q = previewArray[o, m];
                            if (isFieldArrow(p) || isFieldArrow(q))
                            {
                                returnArray[o, m] |= FieldDirections.Left;
                                break;
                            }
                        } while ((p & FieldPathType.Blocked) != FieldPathType.Blocked && (p & FieldPathType.Base) != FieldPathType.Base);
                    }
                    //test left
                    if ((previewArray[n, m] & FieldPathType.LeftArrow) == FieldPathType.LeftArrow)
                    {
                        int o = n;
                        returnArray[o, m] |= FieldDirections.Left;
                        do
                        {
                            if (o != n)
                            {
                                returnArray[o, m] |= FieldDirections.Right;
                                returnArray[o, m] |= FieldDirections.Left;
                            }
                            o--;
                            if (o < 0)
                            {
                                break;
                            }
                            p = fieldArray[o, m];
                            q = previewArray[o, m];
                            if (isFieldArrow(p) || isFieldArrow(q))
                            {
                                returnArray[o, m] |= FieldDirections.Right;
                                break;
                            }
                        } while ((p & FieldPathType.Blocked) != FieldPathType.Blocked && (p & FieldPathType.Base) != FieldPathType.Base);
                    }
                }
            }

            return returnArray;
        }

        /// <summary>
        /// True when any of the four arrow bits is set; a cell with only Blocked or Base returns
        /// false.
        /// </summary>
        private bool isFieldArrow(FieldPathType field)
        {
            if ((field & FieldPathType.UpArrow) == FieldPathType.UpArrow ||
                (field & FieldPathType.DownArrow) == FieldPathType.DownArrow ||
                (field & FieldPathType.LeftArrow) == FieldPathType.LeftArrow ||
                (field & FieldPathType.RightArrow) == FieldPathType.RightArrow)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Destroys the list's previous pieces, then spawns one piece for each cell with at least
        /// one side, places it on that field's position, parents it under the Paths object and
        /// gives every renderer the given material. Cells with no sides get no piece.
        /// </summary>
        private void createPath(List<GameObject> pathObjectList, FieldDirections[,] directionArray, Material material)
        {
            clearPath(pathObjectList);
            for (int n = 0; n < directionArray.GetLength(0); n++)
            {
                for (int m = 0; m < directionArray.GetLength(1); m++)
                {
                    // The tests go from four sides down to one. The order matters, because a cell
                    // with all four sides also passes every three-side test below. Rotations are
                    // about Y in steps of 90.
                    GameObject path = null;
                    //test cross
                    if ((directionArray[n, m] & FieldDirections.Up) == FieldDirections.Up &&
                        (directionArray[n, m] & FieldDirections.Down) == FieldDirections.Down &&
                        (directionArray[n, m] & FieldDirections.Left) == FieldDirections.Left &&
                        (directionArray[n, m] & FieldDirections.Right) == FieldDirections.Right)
                    {
                        path = Instantiate(pathCross, FieldGeneration.Fields[n, m].transform.position, Quaternion.identity);
                    }
                    //test t-cross right
                    else if ((directionArray[n, m] & FieldDirections.Down) == FieldDirections.Down &&
                        (directionArray[n, m] & FieldDirections.Left) == FieldDirections.Left &&
                        (directionArray[n, m] & FieldDirections.Right) == FieldDirections.Right)
                    {
                        // The unrotated T joins Down, Left and Right; the 270, 180 and 90 turns
                        // below leave out Right, Down and Left in that order.
                        path = Instantiate(pathTCross, FieldGeneration.Fields[n, m].transform.position, Quaternion.identity);
                    }
                    //test t-cross left
                    else if ((directionArray[n, m] & FieldDirections.Up) == FieldDirections.Up &&
                        (directionArray[n, m] & FieldDirections.Down) == FieldDirections.Down &&
                        (directionArray[n, m] & FieldDirections.Left) == FieldDirections.Left)
                    {
                        path = Instantiate(pathTCross, FieldGeneration.Fields[n, m].transform.position, Quaternion.Euler(0, 270, 0));
                    }
                    //test t-cross down
                    else if ((directionArray[n, m] & FieldDirections.Up) == FieldDirections.Up &&
                        (directionArray[n, m] & FieldDirections.Left) == FieldDirections.Left &&
                        (directionArray[n, m] & FieldDirections.Right) == FieldDirections.Right)
                    {
                        path = Instantiate(pathTCross, FieldGeneration.Fields[n, m].transform.position, Quaternion.Euler(0, 180, 0));
                    }
                    //test t-cross up
                    else if ((directionArray[n, m] & FieldDirections.Up) == FieldDirections.Up &&
                        (directionArray[n, m] & FieldDirections.Down) == FieldDirections.Down &&
                        (directionArray[n, m] & FieldDirections.Right) == FieldDirections.Right)
                    {
                        path = Instantiate(pathTCross, FieldGeneration.Fields[n, m].transform.position, Quaternion.Euler(0, 90, 0));
                    }
                    //test straight vertical
                    else if ((directionArray[n, m] & FieldDirections.Down) == FieldDirections.Down &&
                        (directionArray[n, m] & FieldDirections.Up) == FieldDirections.Up)
                    {
                        // Opposite sides give a straight: unrotated for vertical, turned 90 for
                        // horizontal.
                        path = Instantiate(pathStraight, FieldGeneration.Fields[n, m].transform.position, Quaternion.identity);
                    }
                    //test straight horizontal
                    else if ((directionArray[n, m] & FieldDirections.Right) == FieldDirections.Right &&
                        (directionArray[n, m] & FieldDirections.Left) == FieldDirections.Left)
                    {
                        path = Instantiate(pathStraight, FieldGeneration.Fields[n, m].transform.position, Quaternion.Euler(0, 90, 0));
                    }
                    //test curve down right
                    else if ((directionArray[n, m] & FieldDirections.Down) == FieldDirections.Down &&
                        (directionArray[n, m] & FieldDirections.Right) == FieldDirections.Right)
                    {
                        // The unrotated curve joins Down and Right; the 270, 180 and 90 turns give
                        // Down-Left, Up-Left and Up-Right.
                        path = Instantiate(pathCurve, FieldGeneration.Fields[n, m].transform.position, Quaternion.identity);
                    }
                    //test curve down left
                    else if ((directionArray[n, m] & FieldDirections.Down) == FieldDirections.Down &&
                        (directionArray[n, m] & FieldDirections.Left) == FieldDirections.Left)
                    {
                        path = Instantiate(pathCurve, FieldGeneration.Fields[n, m].transform.position, Quaternion.Euler(0, 270, 0));
                    }
                    //test curve left up
                    else if ((directionArray[n, m] & FieldDirections.Up) == FieldDirections.Up &&
                        (directionArray[n, m] & FieldDirections.Left) == FieldDirections.Left)
                    {
                        path = Instantiate(pathCurve, FieldGeneration.Fields[n, m].transform.position, Quaternion.Euler(0, 180, 0));
                    }
                    //test curve up right
                    else if ((directionArray[n, m] & FieldDirections.Up) == FieldDirections.Up &&
                        (directionArray[n, m] & FieldDirections.Right) == FieldDirections.Right)
                    {
                        path = Instantiate(pathCurve, FieldGeneration.Fields[n, m].transform.position, Quaternion.Euler(0, 90, 0));
                    }
                    //test short black down
                    else if ((directionArray[n, m] & FieldDirections.Down) == FieldDirections.Down)
                    {
                        // A single side gives the short end piece, unrotated for Down, then 270
                        // for Left, 180 for Up and 90 for Right.
                        path = Instantiate(pathShort, FieldGeneration.Fields[n, m].transform.position, Quaternion.identity);
                    }
                    //test short black left
                    else if ((directionArray[n, m] & FieldDirections.Left) == FieldDirections.Left)
                    {
                        path = Instantiate(pathShort, FieldGeneration.Fields[n, m].transform.position, Quaternion.Euler(0, 270, 0));
                    }
                    //test short black up
                    else if ((directionArray[n, m] & FieldDirections.Up) == FieldDirections.Up)
                    {
                        path = Instantiate(pathShort, FieldGeneration.Fields[n, m].transform.position, Quaternion.Euler(0, 180, 0));
                    }
                    //test short black right
                    else if ((directionArray[n, m] & FieldDirections.Right) == FieldDirections.Right)
                    {
                        path = Instantiate(pathShort, FieldGeneration.Fields[n, m].transform.position, Quaternion.Euler(0, 90, 0));
                    }

                    if (path != null)
                    {
                        pathObjectList.Add(path);
                        path.transform.SetParent(parent.transform);

                        foreach (Renderer r in path.GetComponentsInChildren<Renderer>())
                        {
                            r.material = material;
                        }

                        // A cell marked New plays the full spawn, and the bit is cleared in the
                        // caller's array itself, since arrays are passed by reference, so a stored
                        // copy of that array does not carry it into the next comparison.
                        if ((directionArray[n, m] & FieldDirections.New) == FieldDirections.New)
                        {
                            path.GetComponent<FadeInOut>().Spawn();
                            directionArray[n, m] &= ~FieldDirections.New;
                        }
                        else
                        {
                            path.GetComponent<FadeInOut>().SpawnFast();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Destroys every piece in the list and empties it, so the list never keeps references to
        /// destroyed objects.
        /// </summary>
        private void clearPath(List<GameObject> pathObjectList)
        {
            foreach(GameObject path in pathObjectList)
            {
                Destroy(path);
            }
            pathObjectList.Clear();
        }

        /// <summary>
        /// Returns, for each cell, the sides in the old array that the new one lacks: (old | new) ^
        /// new equals old &amp; ~new. Example: old Up|Down (3) and new Up (1) give 3 | 1 = 3, then
        /// 3 ^ 1 = 2, so Down is reported as removed. Sides found only in the new array yield
        /// nothing.
        /// </summary>
        private FieldDirections[,] compareDirections(FieldDirections[,] oldDirectionArray, FieldDirections[,] newDirectionArray)
        {
            FieldDirections[,] remove = new FieldDirections[oldDirectionArray.GetLength(0), oldDirectionArray.GetLength(1)];
            FieldDirections[,] copy = new FieldDirections[oldDirectionArray.GetLength(0), oldDirectionArray.GetLength(1)];
            for(int n = 0; n < copy.GetLength(0); n++)
            {
                for (int m = 0; m < copy.GetLength(1); m++)
                {
                    copy[n, m] = oldDirectionArray[n, m] | newDirectionArray[n, m];
                    remove[n, m] = copy[n, m] ^ newDirectionArray[n, m];
                }
            }
            return remove;
        }

        /// <summary>
        /// Adds New to each cell whose whole value differs from the old array. This includes cells
        /// that lost every side, and createPath spawns nothing for those.
        /// </summary>
        private void getNewDirections(FieldDirections[,] oldDirectionArray, ref FieldDirections[,] newDirectionArray)
        {
            for (int n = 0; n < newDirectionArray.GetLength(0); n++)
            {
                for (int m = 0; m < newDirectionArray.GetLength(1); m++)
                {
                    if (oldDirectionArray[n, m] != newDirectionArray[n, m])
                    {
                        newDirectionArray[n, m] |= FieldDirections.New;   
                    }
                }
            }
        }
    }
}
