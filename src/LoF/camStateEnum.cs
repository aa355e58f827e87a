/*
 * Camera states, from inRoom at 0 through onCutScene at 3.
 */
namespace LoF
{
    public enum camStateEnum
    {
        inRoom,
        inShell,
        onTable,
        onCutScene
    }
}
