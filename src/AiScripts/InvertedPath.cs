/*
 * Holds the given path, reversed by InvertPath, then built by CreateInvertedPath for the player.
 */
using System.Collections.Generic;
using Brimerel.GenerationScripts;

namespace Brimerel.AiScripts
{
    public class InvertedPath
    {
        public List<Field> Path;

        public InvertedPath(List<Field> p, int player)
        {
            Path = AIHelpers.CreateInvertedPath(AIHelpers.InvertPath(p), player);
        }
    }
}
