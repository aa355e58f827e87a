/*
 * Controller selection: Left, Right or Both, numbered 0 to 2.
 */
namespace LoF
{
    public enum controllerType
    {
        Left,
        Right,
        Both
    }
}
