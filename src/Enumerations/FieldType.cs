/*
 * Field kinds for the map, where EMPTY is zero and is therefore the default.
 */
namespace Brimerel.Enumerations
{
    public enum FieldType
    {
        EMPTY, RED, GREEN, BLUE, BASE, MOUNTAIN, HOLE, WALL, WATER
    }
}
