/*
 * Sound categories, from Music at 0 through BossSFX at 5.
 */
namespace LoF
{
    public enum soundTypeEnum
    {
		Music,
		SFX2D,
		SFX3D,
		SpecialRoomAmbiance,
		AvatarSFX,
        BossSFX
    }
}
