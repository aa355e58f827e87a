/*
 * Controller states; default(controllerState) is Active, not Default, because Default is 3.
 */
namespace LoF
{
    public enum controllerState
    {
        Active,
        InLimbo,
        Invisible,
        Default
    }
}
