/*
 * Shuffle modes; Off is zero, so a default value means no shuffling.
 */
namespace WelsaRio
{
    public enum ShuffleType
    {
        Off = 0,
        FromSelected
    }
}
