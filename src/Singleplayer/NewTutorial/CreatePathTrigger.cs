using Brimerel.GenerationScripts;
using System.Collections.Generic;
using UnityEngine;

namespace Brimerel.Singleplayer.NewTutorial
{
    /// <summary>
    /// Class for checking if a specific path was created
    /// </summary>
    public class CreatePathTrigger : Trigger
    {
        // Data struct for saving a set of nodes
        [System.Serializable]
        public struct SavedPath
        {
            // List of all simulated path fields as targetlist for the send path
            public List<Vector2> Path;
        }

        // List of paths that should be created for progress
        public List<SavedPath> PathList = new List<SavedPath>();
        /// <summary>
        /// Found paths are kept by value. Two entries that share the same list reference count as
        /// equal, so only one of them can be found.
        /// </summary>
        private List<SavedPath> finishedPaths;
        // Playernumber
        private int player;

        public override bool checkTrigger()
        {
            return finished;
        }

        /// <summary>
        /// Get own player and activate tutorials path creation functionality
        /// </summary>
        /// <param name="controller"></param>
        public override void Initialize(TutorialController controller)
        {
            base.Initialize(controller);

            // This turns on path creation for the tutorial. Nothing shown turns it off again.
            controller.PathCreationActivation = true;

            // Get own player
            player = PlayerController.main.Player;

            // Created again on each Initialize, so already found paths are forgotten when the step
            // repeats.
            finishedPaths = new List<SavedPath>();
        }

        /// <summary>
        /// Check for every defined path if the simulated one is correct. Paths that were already found are skipped
        /// </summary>
        /// <param name="path">Simulated path</param>
        /// <returns>Path accepted?</returns>
        public override bool PathAllowed(List<Field> path)
        {
            // Convert path into correct natice path
            path = PlayerController.PathList2ListOfArrowFields(path, player);

            // Check for all defined trigger paths
            foreach (SavedPath p in PathList)
            {
                List<Vector2> targetList = p.Path;

                // Skip paths that were already found
                if (finishedPaths.Contains(p))
                {
                    // A path that matches one already found is not accepted again; the loop goes
                    // on to the next saved path.
                    continue;
                }

                // Do the path length have the same length
                if (path.Count == targetList.Count)
                {
                    // Are the same fields declared as target
                    bool correct = true;
                    // Fields are matched by grid index, n against x and m against y, in order.
                    for (int i = 0; i < path.Count; i++)
                    {
                        // Does the fields match
                        if (path[i].n == targetList[i].x && path[i].m == targetList[i].y)
                            continue;

                        // Quit path check on failure
                        correct = false;
                        // Because of break, the first field that differs rejects the whole path.
                        break;
                    }

                    // Check for the correct path and continue if it fits
                    if (correct == true)
                    {
                        // Save the used path, to make sure that the same path is not counted twice
                        finishedPaths.Add(p);

                        // Is every path found?
                        if (finishedPaths.Count >= PathList.Count)
                        {
                            finished = true;
                        }

                        // A matching path is accepted even before all paths are found, so the
                        // player can build them one at a time in any order.
                        return true;
                    }
                }
            }

            // Path not accepted
            return false;
        }
    }
}
