/*
 * Names two directions as enum values: Down is 0 and Up is 1.
 */
namespace Esnek.BLL
{
    public enum BoundIDDirection
    {
        Down, Up
    }
}
