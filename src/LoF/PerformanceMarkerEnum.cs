/*
 * Six performance levels, ordered from Low at 0 to Ultra at 5.
 */
namespace LoF
{
    public enum performanceMarkerEnum
    {
        Low,
        MidLow,
        Mid,
        MidHigh,
        High,
        Ultra
    }
}
