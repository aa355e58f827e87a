/*
 * Special abilities, with the None_PleaseSelectOne placeholder as the zero default.
 */
namespace LoF
{
    public enum specialAbitlitiesEnum
    {
    	None_PleaseSelectOne,
    	Teleport,
    	TakeCurrentAvatarPower
    }
}
